using UnityEngine;

namespace RenveVex.KTP
{
    /// <summary>
    /// Elevates the barrel towards the turret's aiming point, at the angle that lets a shell of the
    /// tank's speed fall onto it. For the AI it tells AI_Control_CS whether the barrel can reach the
    /// target (canAim).
    /// </summary>
    public class Cannon_Control_CS : MonoBehaviour
    {
        [Header("Cannon movement settings")]
        [Tooltip("Maximum rotation speed. (Degree per Second)")]
        public float rotationSpeed = 10f;
        [Tooltip("Maximum elevation angle. (Degree)")]
        public float maxElevation = 20f;
        [Tooltip("Maximum depression angle. (Degree)")]
        public float maxDepression = 10f;

        [HideInInspector]
        public bool isAI;

        // Set while the barrel points at the aiming point, within 1 degree.
        internal bool isOnTarget;

        const float gravity = 9.81f;

        private Transform thisTransform;
        private Vector3 initialAngles;
        private float currentElevation;
        private Turret_Control_CS turretScript;
        private Fire_Control_CS fireScript;
        private AI_Control_CS aiScript;

        void Awake()
        {
            thisTransform = transform;
            initialAngles = thisTransform.localEulerAngles;
            ID_Control_CS tankIdScript = GetComponentInParent<ID_Control_CS>();
            Transform tankTransform = tankIdScript ? tankIdScript.transform : thisTransform.root;
            turretScript = GetComponentInParent<Turret_Control_CS>();
            if (turretScript == null)
            {
                turretScript = tankTransform.GetComponentInChildren<Turret_Control_CS>();
            }
            fireScript = tankTransform.GetComponentInChildren<Fire_Control_CS>();
        }

        void FixedUpdate()
        {
            // The turret tracks the player's aiming point, or the AI's target while it is locked on.
            bool hasTarget = turretScript && turretScript.Has_Target();
            float targetElevation = 0f;
            bool canReach = false;
            if (hasTarget)
            {
                canReach = Elevation_To(turretScript.targetPos, out targetElevation);
            }

            if (isAI && aiScript)
            {
                aiScript.canAim = hasTarget && canReach;
            }

            float maxStep = rotationSpeed * Time.fixedDeltaTime;
            currentElevation = Mathf.MoveTowards(currentElevation, targetElevation, maxStep);
            isOnTarget = hasTarget && canReach && Mathf.Abs(targetElevation - currentElevation) < 1f;
            // Unity's pitch is positive downwards.
            thisTransform.localRotation = Quaternion.Euler(initialAngles.x - currentElevation, initialAngles.y, initialAngles.z);
        }

        /// <summary>
        /// The elevation for the point, clamped to the barrel's range. False when the point is out
        /// of range for the shell or out of the barrel's range.
        /// </summary>
        bool Elevation_To(Vector3 point, out float elevation)
        {
            Vector3 localPos = thisTransform.parent
                ? thisTransform.parent.InverseTransformPoint(point) - thisTransform.localPosition
                : point - thisTransform.position;
            float distance = Mathf.Sqrt(localPos.x * localPos.x + localPos.z * localPos.z);
            float height = localPos.y;
            float velocity = fireScript ? fireScript.bulletVelocity : 0f;
            bool canReach = true;
            if (velocity > 0f)
            {
                // The lower of the two angles whose trajectory passes the point.
                float v2 = velocity * velocity;
                float root = v2 * v2 - gravity * (gravity * distance * distance + 2f * height * v2);
                if (root < 0f)
                {
                    canReach = false;
                    root = 0f;
                }
                elevation = 90f - Vector2.Angle(Vector2.up, new Vector2(gravity * distance, v2 - Mathf.Sqrt(root)));
            }
            else
            {
                elevation = 90f - Vector2.Angle(Vector2.up, new Vector2(distance, height));
            }
            if (elevation > maxElevation || elevation < -maxDepression)
            {
                canReach = false;
            }
            elevation = Mathf.Clamp(elevation, -maxDepression, maxElevation);
            return canReach;
        }

        void Get_ID_Script(ID_Control_CS tempScript)
        { // Called from 'ID_Control'.
            if (tempScript.storedTankProp != null)
            {
                aiScript = tempScript.storedTankProp.aiScript;
            }
            if (GetComponentInParent<Invector.CharacterController.BasicVehicle>() == null)
            {
                // A kit tank that nobody gets into.
                isAI = aiScript != null;
            }
        }
    }
}
