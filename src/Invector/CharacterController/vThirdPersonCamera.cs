using System;
using System.Collections;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace Invector.CharacterController
{
    /// <summary>
    /// The gameplay camera. It follows one target: a soldier is viewed over the shoulder (third
    /// person) or from the eyes (first person), turned by the mouse; any other transform (a spawn
    /// point's camera pivot) is a mount whose position and rotation the camera takes. Stance and aim
    /// set the view height, distance and field of view, which the camera eases toward. It also holds
    /// the view settings from the menus (field of view, mouse, 3D crosshair, post-processing).
    /// </summary>
    public class vThirdPersonCamera : MonoBehaviour
    {
        #region Shared state

        /// <summary>The followed soldier or camera mount.</summary>
        public Transform target;
        [HideInInspector]
        public bool isFirstPerson;
        /// <summary>The view of the player's last life, restored when the next one deploys.</summary>
        [HideInInspector]
        public bool wasPlayerUsingFirstPerson;
        /// <summary>The normal (not aiming) field of view.</summary>
        [HideInInspector]
        public float cameraFovOriginal = 60f;

        #endregion

        #region Tuning (inspector only)

        [SerializeField] private float standingHeight = 1.6f;
        [SerializeField] private float crouchingHeight = 1.1f;
        [SerializeField] private float proningHeight = 0.5f;
        [SerializeField] private float defaultDistance = 2.5f;
        [SerializeField] private float aimingDistance = 1.3f;
        [SerializeField] private float rightOffset = 0.4f;
        [SerializeField] private float firstPersonForwardOffset = 0.15f;
        [SerializeField] private float minPitch = -60f;
        [SerializeField] private float maxPitch = 70f;
        [SerializeField] private float defaultPitch = 10f;
        [SerializeField] private float modeChangeSpeed = 8f;
        [SerializeField] private float targetTransitionTime = 1f;
        [SerializeField] private float viewTransitionTime = 0.25f;
        [SerializeField] private float clipMargin = 0.2f;

        #endregion

        #region Private state

        [NonSerialized] private Camera cam;
        [NonSerialized] private bool followsCharacter;

        // Mouse angles (wanted) and the angles shown, which trail them when smoothing is on.
        [NonSerialized] private float yaw;
        [NonSerialized] private float pitch;
        [NonSerialized] private float shownYaw;
        [NonSerialized] private float shownPitch;

        // The mode's values and the current, eased ones.
        [NonSerialized] private bool aimingMode;
        [NonSerialized] private bool scopedMode;
        [NonSerialized] private float wantedHeight = 1.6f;
        [NonSerialized] private float wantedDistance = 2.5f;
        [NonSerialized] private float wantedFov = 60f;
        [NonSerialized] private float height = 1.6f;
        [NonSerialized] private float distance = 2.5f;
        [NonSerialized] private float fov = 60f;

        // A smooth move from the pose at the start of a change of target or view.
        [NonSerialized] private bool transitioning;
        [NonSerialized] private Vector3 transitionFromPosition;
        [NonSerialized] private Quaternion transitionFromRotation;
        [NonSerialized] private float transitionStart;
        [NonSerialized] private float transitionDuration;
        [NonSerialized] private bool snapNext = true;

        // Settings from the menus.
        [NonSerialized] private float normalFov = 60f;
        [NonSerialized] private float aimedFov = 30f;
        [NonSerialized] private float xMouseSensitivity = 3f;
        [NonSerialized] private float yMouseSensitivity = 3f;
        [NonSerialized] private float mouseSmoothing = 40f;
        [NonSerialized] private bool mouseSmoothingEnabled;
        [NonSerialized] private float scopeSensitivityMultiplier = 0.5f;
        [NonSerialized] private bool use3DCrosshair;
        [NonSerialized] private int viewBlockMask;

        #endregion

        #region Set-up

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Reads the settings, resets the view to standing and not aiming, and places the camera on
        /// its target at once (behind a soldier, facing the way it faces).
        /// </summary>
        public void Init()
        {
            cam = GetComponent<Camera>();
            if (cam == null)
            {
                cam = GetComponentInChildren<Camera>();
            }
            viewBlockMask = ~LayerMask.GetMask("Player");

            LoadFOVSettings();
            LoadMouseAllSettings();
            Load3DCrosshairSettings();
            LoadPostProcessingSettings();

            SetMode(false, false, false, false);
            height = wantedHeight;
            distance = wantedDistance;
            fov = wantedFov;
            ApplyFieldOfView();

            if (target != null)
            {
                followsCharacter = target.GetComponent<vThirdPersonController>() != null;
                FaceTargetHeading();
            }
            transitioning = false;
            snapNext = true;
        }

        public void LoadFOVSettings()
        {
            normalFov = PlayerPrefs.GetInt("normalFov", 60);
            aimedFov = PlayerPrefs.GetInt("aimedFov", 30);
            cameraFovOriginal = normalFov;
            wantedFov = aimingMode ? aimedFov : normalFov;
        }

        public void LoadMouseAllSettings()
        {
            xMouseSensitivity = PlayerPrefs.GetFloat("MouseXSensitivity", 3f);
            yMouseSensitivity = PlayerPrefs.GetFloat("MouseYSensitivity", 3f);
            mouseSmoothing = PlayerPrefs.GetFloat("MouseSmoothing", 40f);
            mouseSmoothingEnabled = PlayerPrefs.GetInt("EnableMouseSmoothing", 0) == 1;
            scopeSensitivityMultiplier = PlayerPrefs.GetFloat("ScopeSensitivityMultiplier", 0.5f);
        }

        /// <summary>The 3D crosshair is the camera's mesh child, shown only when the setting is on.</summary>
        public void Load3DCrosshairSettings()
        {
            use3DCrosshair = PlayerPrefs.GetInt("crosshair3DToggle", 0) == 1;
            MeshRenderer crosshair = GetComponentInChildren<MeshRenderer>(true);
            if (crosshair != null)
            {
                crosshair.enabled = use3DCrosshair;
            }
        }

        /// <summary>The saved effect toggles switch the effects of the camera's post-processing profile.</summary>
        public void LoadPostProcessingSettings()
        {
            PostProcessingBehaviour postProcessing = GetComponent<PostProcessingBehaviour>();
            if (postProcessing == null || postProcessing.profile == null)
            {
                return;
            }
            PostProcessingProfile profile = postProcessing.profile;
            profile.motionBlur.enabled = PlayerPrefs.GetInt("motionBlur", 0) == 1;
            profile.ambientOcclusion.enabled = PlayerPrefs.GetInt("ambientOcclusion", 1) == 1;
            profile.antialiasing.enabled = PlayerPrefs.GetInt("antiAliasing", 1) == 1;
            profile.depthOfField.enabled = PlayerPrefs.GetInt("depthOfField", 0) == 1;
        }

        #endregion

        #region Target and view

        /// <summary>
        /// Follows a new target: with slerp the camera glides there from where it is, otherwise it
        /// jumps. A soldier is then viewed from behind, facing the way it faces.
        /// </summary>
        public void SetMainTarget(Transform newTarget, bool slerp)
        {
            if (newTarget == null)
            {
                target = null;
                transitioning = false;
                return;
            }

            bool changed = newTarget != target;
            target = newTarget;
            followsCharacter = newTarget.GetComponent<vThirdPersonController>() != null;
            if (!changed)
            {
                if (!slerp)
                {
                    transitioning = false;
                    snapNext = true;
                }
                return;
            }

            if (followsCharacter)
            {
                FaceTargetHeading();
            }
            if (slerp && !snapNext)
            {
                StartTransition(targetTransitionTime);
            }
            else
            {
                transitioning = false;
                snapNext = true;
            }
        }

        /// <summary>
        /// Switches between first and third person. With a soldier the camera follows that soldier,
        /// and its head (hidden in first person) and its weapons' first-person flag follow the view;
        /// without one the followed soldier's are used. smooth glides between the two views,
        /// otherwise the switch is instant (scoping in).
        /// </summary>
        public void SetFPS(bool firstPerson, vThirdPersonController cc = null, bool smooth = true)
        {
            vThirdPersonController owner = cc;
            if (owner == null && target != null)
            {
                owner = target.GetComponent<vThirdPersonController>();
            }
            bool targetChanged = cc != null && target != cc.transform;
            if (targetChanged)
            {
                SetMainTarget(cc.transform, smooth);
            }

            bool viewChanged = isFirstPerson != firstPerson;
            isFirstPerson = firstPerson;
            if (owner != null)
            {
                owner.SetHeadNubVisibility(!firstPerson, 0f);
                if (owner.basicWeaponContainer != null)
                {
                    owner.basicWeaponContainer.SetIsWeaponBeingUsedInFirstPerson(firstPerson);
                }
            }

            if (!smooth)
            {
                transitioning = false;
                snapNext = true;
            }
            else if (viewChanged && !targetChanged && !snapNext)
            {
                StartTransition(viewTransitionTime);
            }
        }

        /// <summary>Mouse look: turns the view of a followed soldier; the pitch is kept within limits.</summary>
        public void RotateCamera(float x, float y)
        {
            float multiplier = scopedMode ? scopeSensitivityMultiplier : 1f;
            yaw = Mathf.DeltaAngle(0f, yaw + x * xMouseSensitivity * multiplier);
            pitch = Mathf.Clamp(pitch - y * yMouseSensitivity * multiplier, minPitch, maxPitch);
        }

        /// <summary>
        /// The view for a stance and aim: height from the stance, a closer shoulder view and the
        /// aimed field of view while aiming or scoped. It runs when started as a coroutine (the
        /// player's input does so every frame); the camera then eases toward these values.
        /// </summary>
        public IEnumerator ChangeCameraMode(bool crouching, bool proning, bool aiming, bool scoped)
        {
            SetMode(crouching, proning, aiming, scoped);
            yield break;
        }

        /// <summary>Starts ChangeCameraMode on the camera itself (for callers that are not running it).</summary>
        public void ChangeCameraModeIndependentCoroutine(bool crouching, bool proning, bool aiming, bool scoped)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ChangeCameraMode(crouching, proning, aiming, scoped));
            }
            else
            {
                SetMode(crouching, proning, aiming, scoped);
            }
        }

        /// <summary>Back to the standing, not aiming view; ends when the normal field of view is reached.</summary>
        public IEnumerator ResetCameraFOV()
        {
            SetMode(false, false, false, false);
            float giveUpAt = Time.time + 2f;
            while (Math.Abs(fov - wantedFov) > 0.05f && Time.time < giveUpAt)
            {
                yield return null;
            }
            fov = wantedFov;
            ApplyFieldOfView();
        }

        private void SetMode(bool crouching, bool proning, bool aiming, bool scoped)
        {
            aimingMode = aiming || scoped;
            scopedMode = scoped;
            wantedHeight = proning ? proningHeight : crouching ? crouchingHeight : standingHeight;
            wantedDistance = aimingMode ? aimingDistance : defaultDistance;
            wantedFov = aimingMode ? aimedFov : normalFov;
        }

        #endregion

        #region Placing the camera

        private void LateUpdate()
        {
            float dt = Time.deltaTime;
            EaseModeValues(dt);
            ApplyFieldOfView();

            if (target == null)
            {
                return;
            }

            EaseAngles(dt);
            Vector3 position;
            Quaternion rotation;
            DesiredPose(out position, out rotation);

            if (snapNext)
            {
                snapNext = false;
                transitioning = false;
            }
            else if (transitioning)
            {
                float u = transitionDuration > 0f ? Mathf.Clamp((Time.time - transitionStart) / transitionDuration, 0f, 1f) : 1f;
                float s = u * u * (3f - 2f * u);
                position = Vector3.Lerp(transitionFromPosition, position, s);
                rotation = Quaternion.Lerp(transitionFromRotation, rotation, s);
                if (u >= 1f)
                {
                    transitioning = false;
                }
            }

            transform.SetPositionAndRotation(position, rotation);
        }

        private void DesiredPose(out Vector3 position, out Quaternion rotation)
        {
            if (!followsCharacter)
            {
                position = target.position;
                rotation = target.rotation;
                return;
            }

            rotation = Quaternion.Euler(shownPitch, shownYaw, 0f);
            Vector3 forward = rotation * new Vector3(0f, 0f, 1f);
            if (isFirstPerson)
            {
                Vector3 flatForward = Quaternion.Euler(0f, shownYaw, 0f) * new Vector3(0f, 0f, 1f);
                position = target.position + Vector3.up * height + flatForward * firstPersonForwardOffset;
                return;
            }

            // Over the shoulder, pulled in where a wall or the ground is in the way.
            Vector3 pivot = target.position + Vector3.up * height;
            Vector3 right = rotation * new Vector3(1f, 0f, 0f);
            Vector3 wanted = pivot + right * rightOffset - forward * distance;
            RaycastHit hit;
            if (Physics.Linecast(pivot, wanted, out hit, viewBlockMask))
            {
                Vector3 back = pivot - hit.point;
                wanted = back.sqrMagnitude > clipMargin * clipMargin ? hit.point + back.normalized * clipMargin : pivot;
            }
            position = wanted;
        }

        private void EaseModeValues(float dt)
        {
            if (snapNext)
            {
                height = wantedHeight;
                distance = wantedDistance;
                fov = wantedFov;
                return;
            }
            float k = Mathf.Clamp(modeChangeSpeed * dt, 0f, 1f);
            height = Mathf.Lerp(height, wantedHeight, k);
            distance = Mathf.Lerp(distance, wantedDistance, k);
            fov = Mathf.Lerp(fov, wantedFov, k);
            if (Math.Abs(fov - wantedFov) < 0.01f)
            {
                fov = wantedFov;
            }
        }

        /// <summary>
        /// With smoothing on, the view trails the mouse: the smoothing setting (0 to 100) is the lag
        /// in units of 2 ms, so the default 40 lags about 0.08 s and 0 does not smooth.
        /// </summary>
        private void EaseAngles(float dt)
        {
            if (!mouseSmoothingEnabled || mouseSmoothing <= 0f || snapNext)
            {
                shownYaw = yaw;
                shownPitch = pitch;
                return;
            }
            float lag = mouseSmoothing / 500f;
            float k = 1f - (float)Math.Exp(-dt / lag);
            shownYaw = Mathf.LerpAngle(shownYaw, yaw, k);
            shownPitch = Mathf.Lerp(shownPitch, pitch, k);
        }

        private void FaceTargetHeading()
        {
            yaw = Mathf.DeltaAngle(0f, target.eulerAngles.y);
            pitch = defaultPitch;
            shownYaw = yaw;
            shownPitch = pitch;
        }

        private void StartTransition(float duration)
        {
            transitionFromPosition = transform.position;
            transitionFromRotation = transform.rotation;
            transitionStart = Time.time;
            transitionDuration = duration;
            transitioning = true;
        }

        private void ApplyFieldOfView()
        {
            if (cam != null)
            {
                cam.fieldOfView = fov;
            }
        }

        #endregion
    }
}
