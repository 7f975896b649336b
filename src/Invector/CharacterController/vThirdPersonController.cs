using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Invector.CharacterController
{
    /// <summary>
    /// The soldier: health and team, stance and locomotion, the equipped weapon, grenades, the
    /// special ability, the parachute and vehicle entry. One sits on every soldier prefab. A bot is
    /// moved by its NavMeshAgent (BasicBotController drives it); the player is moved by UpdateMotor
    /// from the input that vThirdPersonInput writes. Death runs BasicDeath, the bot's own shutdown
    /// and, for the player, the kill cam and respawn screen.
    /// </summary>
    public class vThirdPersonController : MonoBehaviour
    {
        #region Inspector and shared state

        [Header("Identity")]
        [Tooltip("0 = team 0 (ALLIED), 1 = team 1 (AXIS)")]
        public int Team;
        public string displayName;
        public string className;

        [Header("Health")]
        public float originalHealth = 100f;
        public float currentHealth;
        [HideInInspector]
        public bool isDead;
        [HideInInspector]
        public vThirdPersonController damageSource;
        /// <summary>Absolute game time before which all damage is ignored (spawn and vehicle protection).</summary>
        [HideInInspector]
        public float nextTimeToHurt;
        /// <summary>The game-wide damage setting, copied to every soldier.</summary>
        [HideInInspector]
        public float damageMultiplier = 1f;
        [HideInInspector]
        public bool friendlyFire = true;

        [Header("Equipment")]
        [Tooltip("Weapon prefabs of the class: [0] primary, [1] optional secondary")]
        public List<GameObject> weapons = new List<GameObject>();
        public GameObject grenadePrefab;
        public float grenadeRearmDelay = 10f;
        [HideInInspector]
        public float nextTimeToGrenade;
        public float specialAbilityDelay = 60f;
        [HideInInspector]
        public float timeToNextSpecialAbility;
        [Tooltip("Parachute prefab; none means this class cannot parachute")]
        public GameObject parachute;
        public GameObject bloodEffect;

        [Header("Body")]
        public GameObject spine;
        public GameObject head;

        [Header("Locomotion")]
        public float strafeRunningSpeed = 3f;
        public float strafeSprintSpeed = 4f;

        [HideInInspector]
        public Vector2 input;
        [HideInInspector]
        public bool isGrounded = true;
        [HideInInspector]
        public bool isStrafing;
        [HideInInspector]
        public bool isSprinting;
        [HideInInspector]
        public bool isWalking;
        [HideInInspector]
        public bool isCrouching;
        [HideInInspector]
        public bool isProning;
        [HideInInspector]
        public bool isAiming;
        [HideInInspector]
        public bool isUsingScope;
        [HideInInspector]
        public bool lockMovement;
        [HideInInspector]
        public bool isMounted;
        [HideInInspector]
        public bool isParachuting;
        [HideInInspector]
        public bool isBot;

        // Components found by Init.
        [HideInInspector]
        public Animator animator;
        [HideInInspector]
        public Rigidbody _rigidbody;
        [HideInInspector]
        public CapsuleCollider _capsuleCollider;
        [HideInInspector]
        public BasicWeaponContainer basicWeaponContainer;
        [HideInInspector]
        public BasicShoot basicShoot;
        [HideInInspector]
        public BasicDeath basicDeath;
        [HideInInspector]
        public vThirdPersonAudioController audioController;
        [HideInInspector]
        public BasicSpecialAbility specialAbility;
        /// <summary>The HUD; set only when this soldier is the player, so null means a bot.</summary>
        [HideInInspector]
        public BasicPlayerUI basicPlayerUI;

        /// <summary>The equipped weapon is reloading.</summary>
        public bool isReloading
        {
            get { return basicShoot != null && basicShoot.isReloading; }
        }

        #endregion

        #region Tuning (inspector only)

        [SerializeField] private float walkSpeed = 1.5f;
        [SerializeField] private float crouchSpeedMultiplier = 0.5f;
        [SerializeField] private float proneSpeedMultiplier = 0.25f;
        [SerializeField] private float rotationSpeed = 540f;          // degrees per second
        [SerializeField] private float airControlSpeed = 2f;
        [SerializeField] private float jumpHeight = 1.1f;
        [SerializeField] private float groundCheckDistance = 0.3f;
        [SerializeField] private float parachuteFallSpeed = 4f;
        [SerializeField] private float maxParachuteTime = 30f;
        [SerializeField] private float grenadeThrowWindup = 0.5f;
        [SerializeField] private float grenadeThrowSpeed = 15f;
        [SerializeField] private float bayonetReach = 3f;
        [SerializeField] private float bayonetDelay = 0.5f;
        [SerializeField] private float vehicleReach = 6f;
        [SerializeField] private float hurtMoanInterval = 0.75f;
        [SerializeField] private float maxSpineYaw = 70f;
        [SerializeField] private float maxSpinePitch = 60f;

        #endregion

        #region Private state

        private const float Gravity = 9.81f;

        [NonSerialized] private BasicBotController botController;
        [NonSerialized] private NavMeshAgent agent;
        [NonSerialized] private Vector3 referenceForward;
        [NonSerialized] private Vector3 referenceRight;
        [NonSerialized] private bool hasReference;
        [NonSerialized] private float groundedLockUntil;
        [NonSerialized] private float nextTimeToBayonet;
        [NonSerialized] private float nextTimeToMoan;
        [NonSerialized] private GameObject parachuteInstance;
        [NonSerialized] private float parachuteDeployTime;
        [NonSerialized] private bool headNubVisible = true;
        [NonSerialized] private Transform spineBone;
        [NonSerialized] private Quaternion spineRestLocal;
        [NonSerialized] private bool spineRestKnown;
        [NonSerialized] private int groundMask;
        [NonSerialized] private bool groundMaskKnown;

        #endregion

        #region Initialisation

        protected virtual void Awake()
        {
            Init();
        }

        /// <summary>
        /// Finds this soldier's parts and readies its weapons. Safe to call more than once: bots call
        /// it from their Awake and the player's input calls it again from its Start.
        /// </summary>
        public void Init()
        {
            animator = GetComponent<Animator>();
            _rigidbody = GetComponent<Rigidbody>();
            _capsuleCollider = GetComponent<CapsuleCollider>();
            basicDeath = GetComponent<BasicDeath>();
            audioController = GetComponent<vThirdPersonAudioController>();
            specialAbility = GetComponent<BasicSpecialAbility>();
            botController = GetComponent<BasicBotController>();
            agent = GetComponentInChildren<NavMeshAgent>();
            if (basicWeaponContainer == null)
            {
                basicWeaponContainer = GetComponentInChildren<BasicWeaponContainer>(true);
            }

            if (spine == null && animator != null)
            {
                Transform bone = animator.GetBoneTransform(HumanBodyBones.Spine);
                if (bone != null)
                {
                    spine = bone.gameObject;
                }
            }
            if (spine == null)
            {
                spine = gameObject;
            }
            if (head == null)
            {
                head = spine;
            }

            ReadyWeapons();

            if (currentHealth <= 0f && !isDead)
            {
                currentHealth = originalHealth;
            }
        }

        /// <summary>
        /// The container only knows its selected weapon once its weapons, the children that the
        /// prefab gives it, were readied (child 0 selected).
        /// </summary>
        private void ReadyWeapons()
        {
            if (basicWeaponContainer == null)
            {
                basicShoot = GetComponentInChildren<BasicShoot>();
                return;
            }

            basicWeaponContainer.SetAnimator(animator);
            if (basicWeaponContainer.GetBasicShoot() == null)
            {
                basicWeaponContainer.InstantiateWeapons(new List<GameObject>());
            }
            basicShoot = basicWeaponContainer.GetBasicShoot();
        }

        private void Update()
        {
            // A bot's agent keeps it on the navmesh, so it stands on the ground unless it is
            // falling under its parachute (the player's ground state comes from UpdateMotor).
            if (!isDead && IsBotDriven() && agent != null && agent.enabled && !isParachuting)
            {
                isGrounded = true;
            }
        }

        private bool IsBotDriven()
        {
            return botController != null && botController.enabled;
        }

        #endregion

        #region Locomotion

        /// <summary>
        /// Remembers the camera's flat forward and right, so the player's input moves relative to the
        /// view. Without a camera the character's own axes are used.
        /// </summary>
        public void UpdateTargetDirection(Transform referenceTransform = null)
        {
            Transform reference = referenceTransform != null ? referenceTransform : transform;
            referenceForward = Flat(reference.forward);
            referenceRight = Flat(reference.right);
            if (referenceForward == Vector3.zero)
            {
                referenceForward = Flat(transform.forward);
            }
            if (referenceRight == Vector3.zero)
            {
                referenceRight = Flat(transform.right);
            }
            hasReference = true;
        }

        /// <summary>
        /// The player's movement for this frame: ground check, then the input (relative to the camera)
        /// at the speed of the current stance, applied to the rigidbody's horizontal velocity (its
        /// vertical velocity is left to gravity) or, for a kinematic body, to the transform.
        /// </summary>
        public void UpdateMotor()
        {
            if (isDead || isMounted)
            {
                return;
            }

            CheckGround();

            Vector3 direction = lockMovement ? Vector3.zero : MoveDirection();
            float speed = CurrentSpeed();

            if (HasDynamicBody())
            {
                if (isGrounded)
                {
                    Vector3 velocity = _rigidbody.velocity;
                    _rigidbody.velocity = new Vector3(direction.x * speed, velocity.y, direction.z * speed);
                }
            }
            else if (direction != Vector3.zero)
            {
                transform.position = transform.position + direction * (speed * Time.deltaTime);
            }

            // While strafing the input turns the soldier with the camera; aiming faces the camera
            // too, otherwise the soldier turns toward where it walks.
            if (isAiming && !isStrafing)
            {
                if (hasReference)
                {
                    TurnTowards(referenceForward, rotationSpeed);
                }
            }
            else if (!isAiming && !isStrafing && direction.sqrMagnitude > 0.01f)
            {
                TurnTowards(direction, rotationSpeed);
            }
        }

        /// <summary>
        /// Steering while airborne: under a parachute the descent is held at the parachute's speed;
        /// in a free fall or a jump the input nudges the horizontal velocity.
        /// </summary>
        public void AirControl()
        {
            if (isDead || isMounted || isGrounded)
            {
                return;
            }

            if (isParachuting)
            {
                AdjustParachuteFallSpeed();
            }

            if (!HasDynamicBody())
            {
                return;
            }

            // Without input the body keeps its momentum.
            Vector3 direction = lockMovement ? Vector3.zero : MoveDirection();
            if (direction == Vector3.zero)
            {
                return;
            }
            Vector3 velocity = _rigidbody.velocity;
            Vector3 horizontal = new Vector3(velocity.x, 0f, velocity.z);
            Vector3 wanted = direction * (isParachuting ? strafeRunningSpeed : Math.Max(horizontal.magnitude, airControlSpeed));
            horizontal = Vector3.Lerp(horizontal, wanted, airControlSpeed * Time.deltaTime);
            _rigidbody.velocity = new Vector3(horizontal.x, velocity.y, horizontal.z);
        }

        public void Jump()
        {
            if (isDead || isMounted || lockMovement || isProning || !isGrounded || !HasDynamicBody())
            {
                return;
            }
            if (isCrouching)
            {
                Crouch(false);
            }

            Vector3 velocity = _rigidbody.velocity;
            _rigidbody.velocity = new Vector3(velocity.x, (float)Math.Sqrt(2f * Gravity * jumpHeight), velocity.z);
            isGrounded = false;
            // The ground check would still find the ground under the feet on the next frames.
            groundedLockUntil = Time.time + 0.2f;
        }

        /// <summary>Standing up to jump from a crouch needs headroom for the standing body.</summary>
        public bool CanJumpFromCrouch()
        {
            if (!isCrouching)
            {
                return true;
            }
            float standingHeight = _capsuleCollider != null ? _capsuleCollider.height : 1.8f;
            Ray ray = new Ray();
            ray.origin = transform.position + Vector3.up * (standingHeight * 0.5f);
            ray.direction = Vector3.up;
            RaycastHit hit;
            return !Physics.Raycast(ray, out hit, standingHeight * 0.5f + 0.1f, GroundMask());
        }

        public void Sprint(bool value)
        {
            if (value && (isDead || isProning))
            {
                return;
            }
            isSprinting = value;
            if (value && isCrouching)
            {
                Crouch(false);
            }
        }

        public void Strafe()
        {
            isStrafing = !isStrafing;
        }

        public void Walk(bool value)
        {
            isWalking = value;
        }

        public void Crouch(bool value)
        {
            if (value)
            {
                if (isDead)
                {
                    return;
                }
                isCrouching = true;
                isProning = false;
                isSprinting = false;
            }
            else
            {
                isCrouching = false;
            }
            SetStanceParameters();
        }

        public void Prone(bool value)
        {
            if (value)
            {
                if (isDead)
                {
                    return;
                }
                isProning = true;
                isCrouching = false;
                isSprinting = false;
            }
            else
            {
                isProning = false;
            }
            SetStanceParameters();
        }

        /// <summary>
        /// Aiming slows the soldier to a walk (the input forces walk too) and, for the player, shows
        /// or hides the scope overlay.
        /// </summary>
        public void Aim(bool aim, bool useScopeOverlay)
        {
            if (isDead)
            {
                aim = false;
            }
            isAiming = aim;
            isUsingScope = aim && useScopeOverlay;
            if (aim)
            {
                isSprinting = false;
            }
            if (basicPlayerUI != null)
            {
                basicPlayerUI.SetScopeOverlay(basicShoot != null ? basicShoot.scopeOverlay : null, isUsingScope);
            }
        }

        /// <summary>
        /// Writes the animator parameters: stance and ground flags for everyone, and for the player
        /// (a bot's agent velocity is written by BasicBotController) the movement blend values, where
        /// 1 is the run speed and 1.5 a sprint.
        /// </summary>
        public void UpdateAnimator()
        {
            if (animator == null)
            {
                return;
            }

            SetStanceParameters();
            animator.SetBool("IsGrounded", isGrounded);
            animator.SetBool("IsSprinting", isSprinting);
            animator.SetBool("IsStrafing", isStrafing);
            animator.SetBool("IsAiming", isAiming);

            if (IsBotDriven())
            {
                return;
            }

            float vertical = 0f;
            float horizontal = 0f;
            if (!isDead && !isMounted && !lockMovement)
            {
                float speedRatio = strafeRunningSpeed > 0f ? CurrentSpeed() / strafeRunningSpeed : 1f;
                if (isSprinting && InputAmount() > 0.5f)
                {
                    speedRatio = 1.5f;
                }
                if (isStrafing || isAiming)
                {
                    vertical = input.y * speedRatio;
                    horizontal = input.x * speedRatio;
                }
                else
                {
                    vertical = Math.Min(InputAmount(), 1f) * speedRatio;
                }
            }
            animator.SetFloat("InputVertical", vertical, 0.1f, Time.deltaTime);
            animator.SetFloat("InputHorizontal", horizontal, 0.1f, Time.deltaTime);
        }

        private float InputAmount()
        {
            return (float)Math.Sqrt(input.x * input.x + input.y * input.y);
        }

        private void SetStanceParameters()
        {
            if (animator == null)
            {
                return;
            }
            animator.SetBool("IsCrouching", isCrouching);
            animator.SetBool("IsProning", isProning);
        }

        /// <summary>Faces the target's position, turning only about the vertical axis.</summary>
        public virtual void RotateToTarget(Transform target)
        {
            if (target == null || isDead)
            {
                return;
            }
            Vector3 direction = Flat(target.position - transform.position);
            if (direction != Vector3.zero)
            {
                TurnTowards(direction, rotationSpeed);
            }
        }

        /// <summary>Turns with another transform's heading (the player with the camera while strafing).</summary>
        public void RotateWithAnotherTransform(Transform other)
        {
            if (other == null || isDead)
            {
                return;
            }
            Vector3 direction = Flat(other.forward);
            if (direction != Vector3.zero)
            {
                TurnTowards(direction, rotationSpeed);
            }
        }

        /// <summary>Bends the spine (within its limits) so the upper body aims at the target.</summary>
        public void RotateSpineTowardAnotherTransform(Transform target)
        {
            if (target != null)
            {
                AimSpine(target.position, false);
            }
        }

        /// <summary>Turns the upper body toward a point, level with the soldier (no pitch).</summary>
        public void RotateSpineTowardAnotherPointOnlyHorizontal(Vector3 point)
        {
            AimSpine(point, true);
        }

        private void AimSpine(Vector3 point, bool horizontalOnly)
        {
            if (isDead)
            {
                return;
            }
            Transform bone = SpineBone();
            if (bone == null || bone == transform)
            {
                return;
            }
            if (!spineRestKnown)
            {
                spineRestLocal = bone.localRotation;
                spineRestKnown = true;
            }

            Vector3 direction = point - bone.position;
            if (horizontalOnly)
            {
                direction.y = 0f;
            }
            if (direction.sqrMagnitude < 0.0001f)
            {
                return;
            }

            // The aim as yaw and pitch in the soldier's own frame, clamped to what a spine can bend.
            Vector3 local = transform.InverseTransformDirection(direction.normalized);
            float yaw = (float)(Math.Atan2(local.x, local.z) * 180.0 / Math.PI);
            float pitch = horizontalOnly ? 0f : (float)(-Math.Atan2(local.y, Math.Sqrt(local.x * local.x + local.z * local.z)) * 180.0 / Math.PI);
            yaw = Mathf.Clamp(yaw, -maxSpineYaw, maxSpineYaw);
            pitch = Mathf.Clamp(pitch, -maxSpinePitch, maxSpinePitch);

            Quaternion rest = bone.parent != null ? bone.parent.rotation * spineRestLocal : spineRestLocal;
            Quaternion offset = transform.rotation * Quaternion.Euler(pitch, yaw, 0f) * Conjugate(transform.rotation);
            bone.rotation = offset * rest;
        }

        private Transform SpineBone()
        {
            if (spineBone == null)
            {
                if (animator != null)
                {
                    spineBone = animator.GetBoneTransform(HumanBodyBones.Spine);
                }
                if (spineBone == null && spine != null)
                {
                    spineBone = spine.transform;
                }
            }
            return spineBone;
        }

        private Vector3 MoveDirection()
        {
            if (!hasReference)
            {
                referenceForward = Flat(transform.forward);
                referenceRight = Flat(transform.right);
            }
            Vector3 direction = referenceForward * input.y + referenceRight * input.x;
            if (direction.sqrMagnitude > 1f)
            {
                direction = direction.normalized;
            }
            return direction;
        }

        private float CurrentSpeed()
        {
            if (isProning)
            {
                return strafeRunningSpeed * proneSpeedMultiplier;
            }
            if (isCrouching)
            {
                return strafeRunningSpeed * crouchSpeedMultiplier;
            }
            if (isWalking || isAiming)
            {
                return walkSpeed;
            }
            if (isSprinting)
            {
                return strafeSprintSpeed;
            }
            return strafeRunningSpeed;
        }

        private bool HasDynamicBody()
        {
            return _rigidbody != null && !_rigidbody.isKinematic;
        }

        private void CheckGround()
        {
            if (Time.time < groundedLockUntil)
            {
                isGrounded = false;
                return;
            }
            const float start = 0.3f;
            Ray ray = new Ray();
            ray.origin = transform.position + Vector3.up * start;
            ray.direction = Vector3.down;
            RaycastHit hit;
            isGrounded = Physics.Raycast(ray, out hit, start + groundCheckDistance, GroundMask());
        }

        /// <summary>Everything but soldiers (the "Player" layer) counts as ground or cover.</summary>
        private int GroundMask()
        {
            if (!groundMaskKnown)
            {
                groundMask = ~LayerMask.GetMask("Player");
                groundMaskKnown = true;
            }
            return groundMask;
        }

        private void TurnTowards(Vector3 direction, float degreesPerSecond)
        {
            Quaternion wanted = Quaternion.LookRotation(direction.normalized);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, wanted, degreesPerSecond * Time.deltaTime);
        }

        private void StopMoving()
        {
            input = new Vector2(0f, 0f);
            isSprinting = false;
            if (HasDynamicBody())
            {
                Vector3 velocity = _rigidbody.velocity;
                _rigidbody.velocity = new Vector3(0f, velocity.y, 0f);
            }
        }

        private static Vector3 Flat(Vector3 v)
        {
            v.y = 0f;
            return v.sqrMagnitude > 0.000001f ? v.normalized : Vector3.zero;
        }

        private static Quaternion Conjugate(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        #endregion

        #region Weapons

        /// <summary>
        /// Fires the equipped weapon once if it is ready (the weapon keeps its own fire rate, ammo,
        /// reloading and the player's ammo text).
        /// </summary>
        public void Shoot()
        {
            if (isDead || isMounted || lockMovement || basicShoot == null)
            {
                return;
            }
            basicShoot.Shoot();
        }

        /// <summary>
        /// Starts reloading the equipped weapon. Called every frame while the key is held, so it does
        /// nothing while a reload runs, with a full magazine or with no reserve.
        /// </summary>
        public void Reload()
        {
            if (isDead || isMounted || basicShoot == null || basicShoot.isReloading)
            {
                return;
            }
            if (basicShoot.currentAmmo >= basicShoot.capacity || basicShoot.ammoReserve <= 0)
            {
                return;
            }
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // The weapon runs the reload and the player's reload timer.
            StartCoroutine(basicShoot.Reload());
        }

        /// <summary>Switches to the next (true) or previous (false) weapon in the container.</summary>
        public void SelectWeapon(bool next)
        {
            if (isDead || basicWeaponContainer == null || !basicWeaponContainer.gameObject.activeInHierarchy)
            {
                return;
            }
            if (basicPlayerUI != null)
            {
                basicPlayerUI.ForceCancelReloadTimer();
            }
            basicWeaponContainer.SelectWeapon(next, animator);
            // The container swaps at once (the draw delay only follows the swap).
            basicShoot = basicWeaponContainer.GetBasicShoot();
        }

        public void ResupplyAmmo()
        {
            if (isDead)
            {
                return;
            }
            if (basicWeaponContainer != null)
            {
                basicWeaponContainer.ResetAllWeaponAmmo();
            }
            if (audioController != null)
            {
                audioController.PlayAmmoResupplySFX();
            }
            if (basicPlayerUI != null && basicShoot != null)
            {
                basicPlayerUI.UpdateAmmoValues(basicShoot.currentAmmo, basicShoot.ammoReserve);
            }
        }

        public void SetAllWeaponsIsPlayer(bool value)
        {
            if (basicWeaponContainer != null)
            {
                basicWeaponContainer.SetAllWeaponsIsPlayer(value);
            }
        }

        public void EnableCasingsOnWeapons()
        {
            if (basicWeaponContainer != null)
            {
                basicWeaponContainer.EnableCasingsOnWeapons();
            }
        }

        public void SetWeaponFirespot(GameObject firespot)
        {
            if (basicWeaponContainer != null)
            {
                basicWeaponContainer.SetWeaponFirespot(firespot);
            }
        }

        public void Set3DCrosshair(Transform crosshair3D)
        {
            if (basicWeaponContainer != null)
            {
                basicWeaponContainer.Set3DCrosshair(crosshair3D);
            }
        }

        /// <summary>
        /// The player's bayonet thrust: the weapon's blade, whose collider is on only while it
        /// thrusts, goes out along the aim up to bayonetReach beyond its rest and back, and the
        /// Bayonet on it kills whatever character it touches.
        /// </summary>
        public void BayonetAttack()
        {
            if (isDead || isMounted || basicShoot == null || !basicShoot.bayonet || Time.time < nextTimeToBayonet)
            {
                return;
            }
            Bayonet blade = basicShoot.GetComponentInChildren<Bayonet>();
            if (blade == null)
            {
                return;
            }
            nextTimeToBayonet = Time.time + bayonetDelay;
            StartCoroutine(Thrust(blade));
        }

        private IEnumerator Thrust(Bayonet blade)
        {
            Transform bladeTransform = blade.transform;
            Vector3 restPosition = bladeTransform.localPosition;
            Quaternion restRotation = bladeTransform.localRotation;
            Collider edge = blade.GetComponent<Collider>();
            edge.enabled = true;
            float thrustTime = bayonetDelay * 0.5f;
            for (float t = 0f; t < thrustTime && !isDead; t += Time.deltaTime)
            {
                Vector3 aim = basicShoot.firespot != null ? basicShoot.firespot.transform.forward : transform.forward;
                Vector3 start = bladeTransform.parent.TransformPoint(restPosition);
                bladeTransform.SetPositionAndRotation(start + aim * (bayonetReach * t / thrustTime), Quaternion.LookRotation(aim));
                yield return null;
            }
            edge.enabled = false;
            bladeTransform.localPosition = restPosition;
            bladeTransform.localRotation = restRotation;
        }

        /// <summary>
        /// A bot's stab (two bots' kinematic bodies make no contacts, so no blade touches): the
        /// nearest living enemy within reach in front of the chest, along the weapon's aim, dies at
        /// once (damage equal to its full health) and bleeds.
        /// </summary>
        public void BayonetAttackRaycast()
        {
            if (isDead || basicShoot == null || !basicShoot.bayonet)
            {
                return;
            }

            Vector3 origin = spine != null ? spine.transform.position : transform.position + Vector3.up;
            Vector3 aim = basicShoot.firespot != null ? basicShoot.firespot.transform.forward : transform.forward;
            aim = aim.normalized;

            vThirdPersonController victim = null;
            Vector3 victimPoint = origin;
            float best = float.MaxValue;
            foreach (Collider collider in Physics.OverlapSphere(origin + aim * (bayonetReach * 0.5f), bayonetReach * 0.5f))
            {
                vThirdPersonController other = collider.GetComponentInParent<vThirdPersonController>();
                if (other == null || other == this || other.isDead || other.Team == Team)
                {
                    continue;
                }
                Vector3 point = other.spine != null ? other.spine.transform.position : other.transform.position;
                float along = Vector3.Dot(point - origin, aim);
                float distance = Vector3.Distance(point, origin);
                if (along <= 0f || distance > bayonetReach + 0.5f || distance >= best)
                {
                    continue;
                }
                best = distance;
                victim = other;
                victimPoint = point;
            }

            if (victim == null)
            {
                return;
            }
            victim.TakeDamage(victim.originalHealth, this);
            if (victim.bloodEffect != null)
            {
                Destroy(Instantiate(victim.bloodEffect, victimPoint, Quaternion.LookRotation(-aim)), 10f);
            }
        }

        #endregion

        #region Grenades

        /// <summary>The player's grenade, thrown along the camera's aim.</summary>
        public IEnumerator ThrowGrenadeTowardCamera(GameObject cameraObject)
        {
            return ThrowGrenade(() =>
            {
                Vector3 aim = cameraObject != null ? cameraObject.transform.forward : transform.forward;
                return (aim.normalized + Vector3.up * 0.2f).normalized * grenadeThrowSpeed;
            });
        }

        /// <summary>A bot's grenade, lobbed so that it comes down on the target.</summary>
        public IEnumerator ThrowGrenadeAtTarget(GameObject target)
        {
            return ThrowGrenade(() => target != null ? LobVelocity(GrenadeOrigin(), target.transform.position) : (transform.forward + Vector3.up * 0.3f).normalized * grenadeThrowSpeed);
        }

        /// <summary>
        /// A grenade when it is ready: the throw is reserved at once (repeated presses during the
        /// wind-up throw nothing more), animated, and released with the velocity taken after it.
        /// </summary>
        private IEnumerator ThrowGrenade(Func<Vector3> velocity)
        {
            if (!CanThrowGrenade())
            {
                yield break;
            }
            nextTimeToGrenade = Time.time + grenadeThrowWindup + grenadeRearmDelay;
            StartThrowAnimation();

            yield return new WaitForSeconds(grenadeThrowWindup);
            if (isDead || isMounted)
            {
                yield break;
            }
            ReleaseGrenade(velocity());
        }

        private bool CanThrowGrenade()
        {
            return !isDead && !isMounted && grenadePrefab != null && Time.time >= nextTimeToGrenade && gameObject.activeInHierarchy;
        }

        private void StartThrowAnimation()
        {
            if (animator != null)
            {
                animator.SetTrigger("IsThrowingGrenade");
            }
            if (audioController != null)
            {
                audioController.PlayGrenadeThrowSFX();
            }
        }

        private void ReleaseGrenade(Vector3 velocity)
        {
            Vector3 origin = GrenadeOrigin();
            Quaternion rotation = velocity != Vector3.zero ? Quaternion.LookRotation(velocity) : transform.rotation;
            GameObject grenade = Instantiate(grenadePrefab, origin, rotation);
            BasicGrenade basicGrenade = grenade.GetComponent<BasicGrenade>();
            if (basicGrenade != null)
            {
                basicGrenade.SetDamageSource(this);
            }
            Launch(grenade, velocity);

            nextTimeToGrenade = Time.time + grenadeRearmDelay;
            if (basicPlayerUI != null)
            {
                StartCoroutine(basicPlayerUI.UpdateGrenadeValues(nextTimeToGrenade, grenadeRearmDelay));
            }
        }

        /// <summary>Sets a thrown object moving, clear of the thrower's own body.</summary>
        private void Launch(GameObject thrown, Vector3 velocity)
        {
            Rigidbody body = thrown.GetComponent<Rigidbody>();
            if (body == null)
            {
                body = thrown.AddComponent<Rigidbody>();
            }
            body.isKinematic = false;
            body.velocity = velocity;

            Collider thrownCollider = thrown.GetComponent<Collider>();
            if (thrownCollider != null && _capsuleCollider != null)
            {
                Physics.IgnoreCollision(thrownCollider, _capsuleCollider);
            }
        }

        private Vector3 GrenadeOrigin()
        {
            Vector3 chest = spine != null && spine != gameObject ? spine.transform.position : transform.position + Vector3.up * 1.4f;
            return chest + transform.forward * 0.5f + Vector3.up * 0.3f;
        }

        /// <summary>The launch velocity that lands on the target after a flight time fitting its distance.</summary>
        private Vector3 LobVelocity(Vector3 from, Vector3 to)
        {
            Vector3 delta = to - from;
            float flat = new Vector3(delta.x, 0f, delta.z).magnitude;
            float time = Mathf.Clamp(flat / 12f, 0.6f, 2.5f);
            Vector3 velocity = delta * (1f / time);
            velocity.y += 0.5f * Gravity * time;
            return velocity;
        }

        /// <summary>The player throws a grenade lying nearby back, along the camera's aim.</summary>
        public void ThrowBackTowardCamera(vThirdPersonCamera cam)
        {
            ThrowBack grenade = FindGrenadeToThrowBack();
            if (grenade == null)
            {
                return;
            }
            Vector3 aim = cam != null ? cam.transform.forward : transform.forward;
            ThrowBackGrenade(grenade, (aim.normalized + Vector3.up * 0.2f).normalized * grenadeThrowSpeed);
        }

        /// <summary>A bot throws a grenade lying nearby back at its target, or away in front of it.</summary>
        public void ThrowBackTowardTarget(GameObject target)
        {
            ThrowBack grenade = FindGrenadeToThrowBack();
            if (grenade == null)
            {
                return;
            }
            Vector3 velocity = target != null ? LobVelocity(GrenadeOrigin(), target.transform.position) : (transform.forward + Vector3.up * 0.3f).normalized * grenadeThrowSpeed;
            ThrowBackGrenade(grenade, velocity);
        }

        /// <summary>The nearest live grenade within its pickup radius that lies (nearly) still.</summary>
        private ThrowBack FindGrenadeToThrowBack()
        {
            if (isDead || isMounted || !gameObject.activeInHierarchy)
            {
                return null;
            }
            ThrowBack nearest = null;
            float best = float.MaxValue;
            foreach (ThrowBack candidate in FindObjectsOfType<ThrowBack>())
            {
                BasicGrenade basicGrenade = candidate.GetComponent<BasicGrenade>();
                if (basicGrenade != null && !basicGrenade.canBeThrownBack)
                {
                    continue;
                }
                Rigidbody body = candidate.rb != null ? candidate.rb : candidate.GetComponent<Rigidbody>();
                if (body != null && body.velocity.sqrMagnitude > 2f)
                {
                    continue;
                }
                float distance = Vector3.Distance(candidate.transform.position, transform.position);
                if (distance <= candidate.pickupRadius + 0.5f && distance < best)
                {
                    best = distance;
                    nearest = candidate;
                }
            }
            return nearest;
        }

        private void ThrowBackGrenade(ThrowBack grenade, Vector3 velocity)
        {
            if (animator != null)
            {
                animator.SetTrigger("IsThrowingGrenade");
            }
            grenade.transform.position = GrenadeOrigin();
            BasicGrenade basicGrenade = grenade.GetComponent<BasicGrenade>();
            if (basicGrenade != null)
            {
                basicGrenade.SetDamageSource(this);
            }
            Launch(grenade.gameObject, velocity);
        }

        #endregion

        #region Special ability

        /// <summary>Uses the class's special ability on the target once its cooldown has run out.</summary>
        public void SpecialAbility(GameObject target)
        {
            if (isDead || isMounted || specialAbility == null || target == null)
            {
                return;
            }
            if (Time.time < timeToNextSpecialAbility)
            {
                return;
            }
            specialAbility.ActivateSpecialAbility(target);
            timeToNextSpecialAbility = Time.time + specialAbilityDelay;
            ShowSpecialAbilityCooldown();
        }

        /// <summary>
        /// Makes the ability ready now, unless abilities are switched off for the team (an infinite
        /// delay), in which case it never becomes ready.
        /// </summary>
        public void ResetSpecialAbility()
        {
            timeToNextSpecialAbility = float.IsInfinity(specialAbilityDelay) ? Mathf.Infinity : Time.time;
            ShowSpecialAbilityCooldown();
        }

        private void ShowSpecialAbilityCooldown()
        {
            if (basicPlayerUI != null && !float.IsInfinity(timeToNextSpecialAbility) && gameObject.activeInHierarchy)
            {
                StartCoroutine(basicPlayerUI.UpdateSpecialAbilityValues(timeToNextSpecialAbility, specialAbilityDelay));
            }
        }

        #endregion

        #region Health, death and respawn

        /// <summary>
        /// The single damage entry point. Damage is ignored while dead or protected, and from a
        /// teammate without friendly fire. The game's damage setting is applied by the weapon that
        /// fires (BasicShoot), not here. At no health left the soldier dies.
        /// </summary>
        public void TakeDamage(float amount, vThirdPersonController source)
        {
            if (isDead || amount <= 0f || Time.time < nextTimeToHurt)
            {
                return;
            }
            if (!friendlyFire && source != null && source != this && source.Team == Team)
            {
                return;
            }

            currentHealth -= amount;
            if (source != null)
            {
                damageSource = source;
            }

            if (basicPlayerUI != null)
            {
                basicPlayerUI.UpdateHealthValues(Math.Max(currentHealth, 0f), originalHealth, true, false);
            }

            if (currentHealth <= 0f)
            {
                Die();
                return;
            }

            // Damage over time arrives every frame; the moan is not repeated that often.
            if (audioController != null && Time.time >= nextTimeToMoan)
            {
                audioController.PlayHurtMoan();
                nextTimeToMoan = Time.time + hurtMoanInterval;
            }
        }

        /// <summary>Heals up to full health.</summary>
        public void AddHealth(float amount)
        {
            if (isDead)
            {
                return;
            }
            bool wasHurt = currentHealth < originalHealth;
            currentHealth = Math.Min(currentHealth + Math.Max(amount, 0f), originalHealth);
            if (wasHurt && audioController != null)
            {
                audioController.PlayHealthResupplySFX();
            }
            if (basicPlayerUI != null)
            {
                basicPlayerUI.UpdateHealthValues(currentHealth, originalHealth, false, wasHurt);
            }
        }

        /// <summary>
        /// Death, once: the soldier stops, BasicDeath ragdolls it and reports the death (stats and the
        /// game mode's kill handling), a bot shuts its agent down, the final moan plays, and the
        /// player gets the kill cam and then the respawn screen.
        /// </summary>
        public void Die()
        {
            if (isDead)
            {
                return;
            }
            isDead = true;
            currentHealth = 0f;

            if (basicPlayerUI != null)
            {
                if (isAiming)
                {
                    Aim(false, false);
                }
                basicPlayerUI.ForceCancelReloadTimer();
            }
            isAiming = false;
            isUsingScope = false;
            StopMoving();
            animator.SetFloat("InputVertical", 0f);
            animator.SetFloat("InputHorizontal", 0f);
            if (parachuteInstance != null)
            {
                Destroy(parachuteInstance);
            }
            isParachuting = false;

            // Leaves a field gun and hands the body to the ragdoll before the stats are counted.
            if (basicDeath != null)
            {
                basicDeath.Die();
            }

            if (basicPlayerUI == null)
            {
                if (botController != null)
                {
                    botController.AgentDie();
                }
            }
            else
            {
                if (_rigidbody != null)
                {
                    _rigidbody.isKinematic = true;
                }
                if (_capsuleCollider != null)
                {
                    _capsuleCollider.enabled = false;
                }
            }

            if (audioController != null)
            {
                audioController.PlayFinalMoan();
            }

            if (basicPlayerUI != null)
            {
                StartRespawnScreen(damageSource);
            }
        }

        /// <summary>
        /// Brings a dead bot back for a respawn wave: full health, visible, not mounted or moving. The
        /// caller resets stance, rigidbody, collider and animator.
        /// </summary>
        public void Revive()
        {
            currentHealth = originalHealth;
            isDead = false;
            damageSource = null;
            isMounted = false;
            isParachuting = false;
            isSprinting = false;
            isWalking = false;
            isAiming = false;
            isUsingScope = false;
            input = new Vector2(0f, 0f);
            isGrounded = true;

            SetSkinnedMeshRenderers(true);
            SetHeadNubVisibility(true, 0f);
            if (basicWeaponContainer != null)
            {
                basicWeaponContainer.ResetAllWeaponAmmo();
                basicShoot = basicWeaponContainer.GetBasicShoot();
            }
            if (basicShoot != null)
            {
                basicShoot.ResetAmmoAndReloading();
            }
        }

        /// <summary>
        /// The supply tent: the player leaves the battle for the respawn screen to change class or
        /// team. It is not a death (no ragdoll, no ticket, no death counted); the body is put away and
        /// the score so far is kept for the next life. Bots are not affected, and neither is a player
        /// still under spawn protection (deployed inside the tent).
        /// </summary>
        public void Respawn()
        {
            if (isDead || basicPlayerUI == null || Time.time < nextTimeToHurt)
            {
                return;
            }
            isDead = true;
            if (isAiming)
            {
                Aim(false, false);
            }
            basicPlayerUI.ForceCancelReloadTimer();
            StopMoving();
            if (basicDeath != null)
            {
                basicDeath.DieForRespawn();
            }

            BotContainerController container = FindObjectOfType<BotContainerController>();
            BasicBotStats stats = GetComponent<BasicBotStats>();
            if (container != null && container.playerStats != null && stats != null)
            {
                BasicBotStats.CopyStatsValue(container.playerStats, stats);
            }

            SetSkinnedMeshRenderers(false);
            SetHeadNubVisibility(false, 0f);
            if (basicWeaponContainer != null)
            {
                basicWeaponContainer.gameObject.SetActive(false);
            }
            if (_rigidbody != null)
            {
                _rigidbody.isKinematic = true;
            }
            if (_capsuleCollider != null)
            {
                _capsuleCollider.enabled = false;
            }

            StartRespawnScreen(null);
        }

        /// <summary>
        /// The kill cam and respawn screen run on the gameplay camera, which outlives this body (a dead
        /// player's body may be removed within a second at the next respawn wave).
        /// </summary>
        private void StartRespawnScreen(vThirdPersonController killer)
        {
            vThirdPersonCamera cam = FindObjectOfType<vThirdPersonCamera>();
            if (cam != null)
            {
                cam.StartCoroutine(basicPlayerUI.Respawn(killer));
            }
            else if (gameObject.activeInHierarchy)
            {
                StartCoroutine(basicPlayerUI.Respawn(killer));
            }
        }

        #endregion

        #region Parachute

        /// <summary>Opens the class's parachute (an airborne spawn); without one the soldier just falls.</summary>
        public void DeployParachute()
        {
            if (isDead || parachute == null || isParachuting)
            {
                return;
            }
            isParachuting = true;
            isGrounded = false;
            parachuteDeployTime = Time.time;
            parachuteInstance = Instantiate(parachute, transform.position, transform.rotation, transform);
            if (_rigidbody != null)
            {
                _rigidbody.isKinematic = false;
            }
        }

        /// <summary>Holds the descent under an open parachute at the parachute's sink speed.</summary>
        public void AdjustParachuteFallSpeed()
        {
            if (!isParachuting || isDead)
            {
                return;
            }
            if (HasDynamicBody())
            {
                Vector3 velocity = _rigidbody.velocity;
                _rigidbody.velocity = new Vector3(velocity.x, -parachuteFallSpeed, velocity.z);
            }
            else
            {
                transform.position = transform.position + Vector3.down * (parachuteFallSpeed * Time.deltaTime);
            }
        }

        /// <summary>The player's parachute comes off on touching the ground (or after its longest drop).</summary>
        public void CheckIfParachuteLanded()
        {
            if (!isParachuting)
            {
                return;
            }
            CheckGround();
            if (isGrounded || Time.time > parachuteDeployTime + maxParachuteTime)
            {
                isParachuting = false;
                if (parachuteInstance != null)
                {
                    Destroy(parachuteInstance);
                    parachuteInstance = null;
                }
            }
        }

        #endregion

        #region Vehicles

        /// <summary>
        /// Enters the nearest vehicle within reach (the action key). With no camera the soldier is a
        /// bot taking the vehicle over. Returns whether a vehicle was entered.
        /// </summary>
        public bool PerformAction(KeyCode key, vThirdPersonCamera cam = null)
        {
            if (isDead || isMounted || !gameObject.activeInHierarchy)
            {
                return false;
            }

            List<BasicVehicle> inReach = new List<BasicVehicle>();
            foreach (BasicVehicle vehicle in FindObjectsOfType<BasicVehicle>())
            {
                if (Vector3.Distance(vehicle.transform.position, transform.position) <= vehicleReach)
                {
                    inReach.Add(vehicle);
                }
            }
            inReach.Sort((a, b) => Vector3.Distance(a.transform.position, transform.position).CompareTo(Vector3.Distance(b.transform.position, transform.position)));

            foreach (BasicVehicle vehicle in inReach)
            {
                if (vehicle.EnterVehicle(this, cam, key))
                {
                    // The soldier rides along (hidden in a tank, seated on a field gun): it leaves
                    // its aim and its running behind.
                    if (isAiming)
                    {
                        Aim(false, false);
                    }
                    StopMoving();
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Body visibility and colliders

        /// <summary>
        /// Switches the colliders under root (the player's body when it takes over a bot body): the
        /// root's own collider (the movement capsule) is left alone, and trigger colliders are only
        /// switched when includeTriggers is set.
        /// </summary>
        public void SetActiveOnAllColliders(GameObject root, bool active, bool includeTriggers)
        {
            if (root == null)
            {
                return;
            }
            foreach (Collider collider in root.transform.GetComponentsInChildren<Collider>(true))
            {
                if (collider.gameObject == root)
                {
                    continue;
                }
                if (collider.isTrigger && !includeTriggers)
                {
                    continue;
                }
                collider.enabled = active;
            }
        }

        /// <summary>Shows or hides the head (hidden in first person), now or after a delay.</summary>
        public void SetHeadNubVisibility(bool visible, float delay)
        {
            if (delay > 0f && gameObject.activeInHierarchy)
            {
                StartCoroutine(SetHeadNubVisibilityAfter(visible, delay));
                return;
            }
            ApplyHeadNubVisibility(visible);
        }

        public bool GetHeadNubVisibility()
        {
            return headNubVisible;
        }

        private IEnumerator SetHeadNubVisibilityAfter(bool visible, float delay)
        {
            yield return new WaitForSeconds(delay);
            ApplyHeadNubVisibility(visible);
        }

        private void ApplyHeadNubVisibility(bool visible)
        {
            headNubVisible = visible;
            if (head == null || head == gameObject || head == spine)
            {
                return;
            }
            foreach (Renderer renderer in head.transform.GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = visible;
            }
        }

        public void SetSkinnedMeshRenderers(bool value)
        {
            foreach (SkinnedMeshRenderer skin in GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                skin.enabled = value;
            }
        }

        public void SetSkinnedMeshRenderersUpdateWhenOffscreen(bool value)
        {
            foreach (SkinnedMeshRenderer skin in GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                skin.updateWhenOffscreen = value;
            }
        }

        #endregion
    }
}
