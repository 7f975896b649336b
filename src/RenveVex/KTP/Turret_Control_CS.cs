using UnityEngine;
using UnityEngine.UI;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// Turns the turret. The player's turret follows the tank camera: it turns towards the point
    /// in the middle of the camera's view, and the gun sight key switches to the gun camera while
    /// held. The AI's turret follows the target locked by AI_Control_CS, leading a moving target.
    /// </summary>
    public class Turret_Control_CS : MonoBehaviour
    {
        [Header("Turret movement settings")]
        [Tooltip("Maximum rotation speed. (Degree per Second)")]
        public float rotationSpeed = 15f;
        [Tooltip("Distance of the aiming point when the camera looks at nothing. (Meter)")]
        public float aimingDistance = 500f;
        [Tooltip("Name of the Image used as the aiming marker.")]
        public string markerName = "Marker";
        [Tooltip("Assign the 'Gun_Camera'. It is searched in the tank when not assigned.")]
        public GunCamera_Control_CS gunCameraScript;

        [HideInInspector]
        public bool isAI;
        // The player aims with the camera.
        [HideInInspector]
        public bool isFreeAiming;
        // The turret turns to the aiming point; otherwise it goes back to the front.
        [HideInInspector]
        public bool isTracking;
        [HideInInspector]
        public Image markerImage;
        [HideInInspector]
        public vThirdPersonInput playerInput;

        // The point the turret and the cannon turn to.
        internal Vector3 targetPos;
        // Set while the turret faces the AI's target, within 1 degree.
        internal bool aiFireFlag;

        private Transform thisTransform;
        private Transform tankTransform;
        private Vector3 currentAngles;
        private Transform targetTransform;
        private Vector3 targetOffset;
        private bool isAimingAtTank;
        private BasicVehicle vehicle;
        private Fire_Control_CS fireScript;
        private AI_Control_CS aiScript;

        void Awake()
        {
            thisTransform = transform;
            currentAngles = thisTransform.localEulerAngles;
            ID_Control_CS tankIdScript = GetComponentInParent<ID_Control_CS>();
            tankTransform = tankIdScript ? tankIdScript.transform : thisTransform.root;
            vehicle = GetComponentInParent<BasicVehicle>();
            fireScript = tankTransform.GetComponentInChildren<Fire_Control_CS>();
            if (gunCameraScript == null)
            {
                gunCameraScript = tankTransform.GetComponentInChildren<GunCamera_Control_CS>();
            }
            targetPos = thisTransform.position + thisTransform.forward * aimingDistance;
        }

        /// <summary>
        /// Looks up an Image by name among the tank canvas images (they may be inactive when the
        /// player gets in), then in the scene. Null when there is none.
        /// </summary>
        internal static Image Find_Canvas_Image(string imageName)
        {
            if (string.IsNullOrEmpty(imageName))
            {
                return null;
            }
            UIRoot uiRoot = FindObjectOfType<UIRoot>();
            if (uiRoot && uiRoot.getTankCanvasImages())
            {
                foreach (Image image in uiRoot.getTankCanvasImages().GetComponentsInChildren<Image>(true))
                {
                    if (image.name == imageName)
                    {
                        return image;
                    }
                }
            }
            GameObject imageObject = GameObject.Find(imageName);
            return imageObject ? imageObject.GetComponent<Image>() : null;
        }

        public void Find_Image()
        {
            markerImage = Find_Canvas_Image(markerName);
            if (markerImage)
            {
                markerImage.enabled = false;
            }
            else if (!string.IsNullOrEmpty(markerName))
            {
                Debug.LogWarning(markerName + " Image for Marker cannot be found in the scene.");
            }
        }

        void Update()
        {
            if (isAI)
            {
                AI_Aiming();
            }
            else if (playerInput != null)
            {
                Sight_Input();
                if (isTracking && isFreeAiming)
                {
                    Player_Aiming();
                }
            }
        }

        void Sight_Input()
        {
            if (gunCameraScript == null)
            {
                return;
            }
            // The gun camera is on while the gun sight key is held.
            bool sightKey = Input.GetKey(playerInput.tankSightInput);
            if (sightKey && !gunCameraScript.isGunCamOn)
            {
                gunCameraScript.GunCam_On();
            }
            else if (!sightKey && gunCameraScript.isGunCamOn)
            {
                gunCameraScript.GunCam_Off();
            }
        }

        void Player_Aiming()
        {
            // The tank camera gives the direction also while the gun camera shows the view, so the
            // barrel keeps pointing where the camera looks.
            Camera aimingCamera = (vehicle && vehicle.cam) ? vehicle.cam : Camera.main;
            if (aimingCamera == null)
            {
                return;
            }
            Transform cameraTransform = aimingCamera.transform;
            targetPos = cameraTransform.position + cameraTransform.forward * aimingDistance;
            isAimingAtTank = false;
            RaycastHit hitInfo;
            if (Physics.Raycast(cameraTransform.position, cameraTransform.forward, out hitInfo, aimingDistance)
                && !Is_Own_Tank(hitInfo.transform))
            {
                targetPos = hitInfo.point;
                isAimingAtTank = hitInfo.transform.GetComponentInParent<Damage_Control_CS>() != null;
            }
        }

        void AI_Aiming()
        {
            if (!isTracking || targetTransform == null)
            {
                return;
            }
            // The offset is in the target's own axes, so it follows the target's facing.
            targetPos = targetTransform.position + targetTransform.forward * targetOffset.z
                + targetTransform.right * targetOffset.x + targetTransform.up * targetOffset.y;
            if (aiScript && aiScript.targetRigidbody && fireScript && fireScript.bulletVelocity > 0f)
            {
                // Lead: the target's velocity times the flight time of the shell.
                targetPos += aiScript.targetRigidbody.velocity * (aiScript.targetDistance / fireScript.bulletVelocity);
            }
        }

        /// <summary>
        /// True while the turret follows an aiming point: the player's, or the AI's locked target.
        /// </summary>
        internal bool Has_Target()
        {
            return isTracking && (!isAI || targetTransform != null);
        }

        bool Is_Own_Tank(Transform hitTransform)
        {
            for (Transform parent = hitTransform; parent != null; parent = parent.parent)
            {
                if (parent == tankTransform)
                {
                    return true;
                }
            }
            return false;
        }

        void FixedUpdate()
        {
            bool hasTarget = Has_Target();
            float targetAng;
            if (hasTarget)
            {
                Vector3 localTargetPos = thisTransform.InverseTransformPoint(targetPos);
                targetAng = Vector2.Angle(Vector2.up, new Vector2(localTargetPos.x, localTargetPos.z)) * Mathf.Sign(localTargetPos.x);
            }
            else
            {
                // Back to the front of the tank.
                targetAng = Mathf.DeltaAngle(currentAngles.y, 0f);
            }
            aiFireFlag = isAI && hasTarget && Mathf.Abs(targetAng) < 1f;

            if (Mathf.Abs(targetAng) > 0.01f)
            {
                float maxStep = rotationSpeed * Time.fixedDeltaTime;
                currentAngles.y += Mathf.Clamp(targetAng, -maxStep, maxStep);
                thisTransform.localRotation = Quaternion.Euler(currentAngles);
            }
        }

        void LateUpdate()
        {
            if (!isAI && playerInput != null)
            {
                Marker_Control();
            }
        }

        void Marker_Control()
        {
            if (markerImage == null)
            {
                return;
            }
            Camera viewCamera = (vehicle && vehicle.cam) ? vehicle.cam : Camera.main;
            if (gunCameraScript && gunCameraScript.isGunCamOn && gunCameraScript.gunCamera)
            {
                viewCamera = gunCameraScript.gunCamera;
            }
            if (!isTracking || viewCamera == null)
            {
                markerImage.enabled = false;
                return;
            }
            Vector3 screenPos = viewCamera.WorldToScreenPoint(targetPos);
            // Behind the camera the point would come out mirrored.
            if (screenPos.z < 0f)
            {
                markerImage.enabled = false;
                return;
            }
            markerImage.transform.position = screenPos;
            markerImage.enabled = true;
            // Red when a tank is in the sight.
            markerImage.color = isAimingAtTank ? Color.red : Color.white;
        }

        /// <summary>
        /// Called when the player gets out: leaves the gun sight and hides the marker.
        /// </summary>
        public void ExitTurretControlIfScoped()
        {
            if (gunCameraScript && gunCameraScript.isGunCamOn)
            {
                gunCameraScript.GunCam_Off();
            }
            if (markerImage)
            {
                markerImage.enabled = false;
            }
        }

        public void AI_Lock_On(Transform tempTransform)
        { // Called from 'AI_Control'.
            isTracking = true;
            targetTransform = tempTransform;
            AI_Random_Offset();
        }

        /// <summary>
        /// Where on the target the AI aims: up to 1 m sideways and lengthways, and up to the
        /// target's aiming height upward. A new point is taken for each shot.
        /// </summary>
        internal void AI_Random_Offset()
        {
            float upperOffset = aiScript ? aiScript.targetAIUpperOffset : 0f;
            targetOffset = new Vector3(Random.Range(-1f, 1f), Random.Range(0f, upperOffset), Random.Range(-1f, 1f));
        }

        public void AI_Lock_Off()
        { // Called from 'AI_Control'.
            isTracking = false;
            targetTransform = null;
            aiFireFlag = false;
        }

        void Destroy()
        { // Called from 'Damage_Control'.
            AI_Lock_Off();
            ExitTurretControlIfScoped();
        }

        void Get_ID_Script(ID_Control_CS tempScript)
        { // Called from 'ID_Control'.
            if (tempScript.storedTankProp != null)
            {
                aiScript = tempScript.storedTankProp.aiScript;
            }
            if (vehicle == null)
            {
                // A kit tank that nobody gets into: its ID tells the AI from the player.
                isAI = aiScript != null;
                playerInput = tempScript.isPlayer ? tempScript.GetComponent<vThirdPersonInput>() : null;
                isFreeAiming = isTracking = !isAI;
            }
        }
    }
}
