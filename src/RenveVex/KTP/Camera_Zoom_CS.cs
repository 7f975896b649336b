using UnityEngine;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// Zooms the tank camera with the mouse wheel: the camera moves towards or away from the
    /// 'Camera_Pivot' it hangs under, along the line it was set up on.
    /// </summary>
    public class Camera_Zoom_CS : MonoBehaviour
    {
        [Header("Camera zoom settings")]
        [Tooltip("Meters moved per unit of mouse wheel.")]
        public float zoomSpeed = 20f;
        [Tooltip("Nearest distance from the pivot. (Meter)")]
        public float minDistance = 4f;
        [Tooltip("Farthest distance from the pivot. (Meter)")]
        public float maxDistance = 30f;

        [HideInInspector]
        public vThirdPersonInput playerInput;

        private Transform thisTransform;
        private Vector3 direction;
        private float initialDistance;
        private float currentDistance;
        private bool isInitialized;

        void Awake()
        {
            Store_Initial();
        }

        void Store_Initial()
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;
            thisTransform = transform;
            Vector3 localPosition = thisTransform.localPosition;
            initialDistance = localPosition.magnitude;
            // A camera set up on the pivot itself backs away behind it.
            direction = initialDistance > 0f ? localPosition.normalized : new Vector3(0f, 0f, -1f);
            currentDistance = initialDistance;
        }

        /// <summary>
        /// Called when the player gets in: the camera goes back to the distance it was set up at.
        /// </summary>
        public void Initial_Settings()
        {
            Store_Initial();
            currentDistance = initialDistance;
            thisTransform.localPosition = direction * currentDistance;
        }

        void Update()
        {
            if (playerInput == null)
            {
                return;
            }
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (wheel != 0f)
            {
                // Wheel forward zooms in.
                currentDistance = Mathf.Clamp(currentDistance - wheel * zoomSpeed, minDistance, maxDistance);
                thisTransform.localPosition = direction * currentDistance;
            }
        }

        void Get_ID_Script(ID_Control_CS tempScript)
        { // Called from 'ID_Control'. A kit tank that nobody gets into is driven with its own keys.
            if (tempScript.isPlayer && GetComponentInParent<BasicVehicle>() == null)
            {
                playerInput = tempScript.GetComponent<vThirdPersonInput>();
            }
        }
    }
}
