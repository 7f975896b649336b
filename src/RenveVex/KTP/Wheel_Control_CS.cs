using UnityEngine;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// Drives the tank: moves its body forward or backward and turns it, up to maxSpeed and
    /// turnSpeed, speeding up and slowing down smoothly. The player drives with the forward,
    /// backward, left and right keys while they are held; the AI with AI_Control_CS's speed and
    /// turn orders.
    /// </summary>
    public class Wheel_Control_CS : MonoBehaviour
    {
        [Header("Driving settings")]
        [Tooltip("Maximum Speed. (Meter per Second)")]
        public float maxSpeed = 7f;
        [Tooltip("Maximum Turning Speed. (Degree per Second)")]
        public float turnSpeed = 45f;
        [Tooltip("Time it takes to reach the maximum speed. (Sec)")]
        public float accelTime = 2f;
        [Tooltip("Time it takes to stop from the maximum speed. (Sec)")]
        public float brakeTime = 0.5f;
        [Tooltip("Time it takes to reach the maximum turning speed, or to stop turning. (Sec)")]
        public float turnTime = 0.5f;

        [HideInInspector]
        public bool isAI;
        [HideInInspector]
        public vThirdPersonInput playerInput;

        private Transform bodyTransform;
        private Rigidbody bodyRigidbody;
        private AI_Control_CS aiScript;
        private float targetSpeedRate;
        private float targetTurnRate;
        private float currentSpeedRate;
        private float currentTurnRate;

        void Awake()
        {
            // The body is the Rigidbody of the tank: this object's, or the vehicle's.
            bodyRigidbody = GetComponent<Rigidbody>();
            BasicVehicle vehicle = GetComponentInParent<BasicVehicle>();
            if (bodyRigidbody == null && vehicle)
            {
                bodyRigidbody = vehicle.GetComponent<Rigidbody>();
            }
            if (bodyRigidbody)
            {
                bodyTransform = bodyRigidbody.transform;
            }
            else
            {
                bodyTransform = vehicle ? vehicle.transform : transform;
            }
        }

        void Update()
        {
            if (isAI)
            {
                AI_Input();
            }
            else if (playerInput != null)
            {
                Desktop_Input();
            }
            else
            {
                targetSpeedRate = 0f;
                targetTurnRate = 0f;
            }
            Speed_Control();
        }

        void AI_Input()
        {
            if (aiScript)
            {
                targetSpeedRate = aiScript.speedOrder;
                targetTurnRate = aiScript.turnOrder;
            }
            else
            {
                targetSpeedRate = 0f;
                targetTurnRate = 0f;
            }
        }

        void Desktop_Input()
        {
            targetSpeedRate = playerInput.GetVerticalAxisInput();
            targetTurnRate = playerInput.GetHorizontalAxisInput();
            if (targetSpeedRate < 0f)
            {
                // Reversing, the tank backs towards the side of the pressed key.
                targetTurnRate = -targetTurnRate;
            }
        }

        void Speed_Control()
        {
            // Magnitudes are compared, so going from forward to backward brakes through zero.
            float speedTime = Mathf.Abs(targetSpeedRate) > Mathf.Abs(currentSpeedRate) ? accelTime : brakeTime;
            currentSpeedRate = Mathf.MoveTowards(currentSpeedRate, targetSpeedRate, Rate_Step(speedTime));
            currentTurnRate = Mathf.MoveTowards(currentTurnRate, targetTurnRate, Rate_Step(turnTime));
        }

        float Rate_Step(float fullTime)
        {
            // A time of 0 reaches the target at once.
            return fullTime > 0f ? Time.deltaTime / fullTime : Mathf.Infinity;
        }

        void FixedUpdate()
        {
            if (bodyRigidbody)
            {
                // The tracks give the body its speed, so what it runs into feels it (BasicRunOver).
                Vector3 velocity = bodyTransform.forward * (maxSpeed * currentSpeedRate);
                velocity.y = bodyRigidbody.velocity.y;
                bodyRigidbody.velocity = velocity;
                bodyRigidbody.angularVelocity = bodyTransform.up * (turnSpeed * currentTurnRate * Mathf.Deg2Rad);
                return;
            }
            if (currentSpeedRate == 0f && currentTurnRate == 0f)
            {
                return;
            }
            Vector3 newPosition = bodyTransform.position + bodyTransform.forward * (maxSpeed * currentSpeedRate * Time.fixedDeltaTime);
            Quaternion newRotation = bodyTransform.rotation * Quaternion.Euler(0f, turnSpeed * currentTurnRate * Time.fixedDeltaTime, 0f);
            bodyTransform.SetPositionAndRotation(newPosition, newRotation);
        }

        /// <summary>
        /// Called when the player gets out: the tank stops at once.
        /// </summary>
        public void Stop()
        {
            targetSpeedRate = 0f;
            targetTurnRate = 0f;
            currentSpeedRate = 0f;
            currentTurnRate = 0f;
        }

        void Destroy()
        { // Called from 'Damage_Control'.
            Stop();
        }

        void Get_ID_Script(ID_Control_CS tempScript)
        { // Called from 'ID_Control'.
            if (tempScript.storedTankProp != null)
            {
                aiScript = tempScript.storedTankProp.aiScript;
            }
            // The engine sound follows this speed limit.
            SE_Control_CS seScript = tempScript.GetComponentInChildren<SE_Control_CS>();
            if (seScript)
            {
                seScript.maxSpeed = maxSpeed;
            }
        }
    }
}
