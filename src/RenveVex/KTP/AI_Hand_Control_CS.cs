using UnityEngine;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// The 'AI_Hand': a trigger in front of an AI tank that feels obstacles. While it touches one,
    /// stopFlag is set and AI_Control_CS stops driving forward (it still turns). When the tank stays
    /// stuck for stuckTime, AI_Control_CS.Escape_Stuck is called.
    /// </summary>
    public class AI_Hand_Control_CS : MonoBehaviour
    {
        [Header("Hand settings")]
        [Tooltip("Time touching an obstacle before the AI tries to escape. (Sec)")]
        public float stuckTime = 3f;

        // Set while the hand touches an obstacle.
        [HideInInspector]
        public bool stopFlag;

        // A touch reported in a physics step counts for this long. (Sec)
        const float touchMemory = 0.1f;

        private Transform tankTransform;
        private AI_Control_CS aiScript;
        private float lastTouchTime = -1000f;
        private float stuckCount;

        void Awake()
        {
            ID_Control_CS tankIdScript = GetComponentInParent<ID_Control_CS>();
            tankTransform = tankIdScript ? tankIdScript.transform : transform.root;
            aiScript = GetComponentInParent<AI_Control_CS>();
        }

        void OnTriggerEnter(Collider other)
        {
            Touch(other);
        }

        void OnTriggerStay(Collider other)
        {
            Touch(other);
        }

        void OnTriggerExit(Collider other)
        {
            if (Is_Obstacle(other))
            {
                lastTouchTime = -1000f;
            }
        }

        void Touch(Collider other)
        {
            if (Is_Obstacle(other))
            {
                lastTouchTime = Time.time;
            }
        }

        /// <summary>
        /// Anything solid but this tank's own parts and soldiers, whom a tank runs over.
        /// </summary>
        bool Is_Obstacle(Collider other)
        {
            if (other.isTrigger)
            {
                return false;
            }
            for (Transform parent = other.transform; parent != null; parent = parent.parent)
            {
                if (parent == tankTransform)
                {
                    return false;
                }
            }
            return other.GetComponentInParent<vThirdPersonController>() == null;
        }

        void Update()
        {
            stopFlag = Time.time - lastTouchTime <= touchMemory;
            if (!stopFlag)
            {
                stuckCount = 0f;
                return;
            }
            stuckCount += Time.deltaTime;
            if (stuckCount > stuckTime)
            {
                stuckCount = 0f;
                if (aiScript)
                {
                    aiScript.Escape_Stuck();
                }
            }
        }

        /// <summary>
        /// Called by BasicVehicle, and by Game_Controller_CS's pause.
        /// </summary>
        public void Pause(bool isPaused)
        {
            enabled = !isPaused;
            stopFlag = false;
            stuckCount = 0f;
        }

        void Get_ID_Script(ID_Control_CS tempScript)
        { // Called from 'ID_Control'.
            if (aiScript == null && tempScript.storedTankProp != null)
            {
                aiScript = tempScript.storedTankProp.aiScript;
            }
        }
    }
}
