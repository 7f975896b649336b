using UnityEngine;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// Turns the 'Camera_Pivot' of the tank camera with the mouse, scaled by the player's tank
    /// aiming sensitivity. The angles are kept in world space, so the view stays put while the hull
    /// turns; the turret follows the view.
    /// </summary>
    public class Camera_Rotate_CS : MonoBehaviour
    {
        [Header("Camera rotation settings")]
        [Tooltip("Degrees turned per unit of mouse movement.")]
        public float rotationSpeed = 3f;
        [Tooltip("Highest angle above the horizon. (Degree)")]
        public float upperLimit = 30f;
        [Tooltip("Lowest angle under the horizon. (Degree)")]
        public float lowerLimit = 30f;

        [HideInInspector]
        public vThirdPersonInput playerInput;

        private Transform thisTransform;
        private Vector3 initialLocalAngles;
        private Vector3 currentAngles;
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
            initialLocalAngles = thisTransform.localEulerAngles;
            Read_Angles();
        }

        void Read_Angles()
        {
            // The pitch is kept between -180 and 180 for the limits.
            Vector3 angles = thisTransform.eulerAngles;
            currentAngles = new Vector3(Mathf.DeltaAngle(0f, angles.x), angles.y, 0f);
        }

        /// <summary>
        /// Called when the player gets in: the camera looks the way it was set up on the tank.
        /// </summary>
        public void Initial_Settings()
        {
            Store_Initial();
            thisTransform.localEulerAngles = initialLocalAngles;
            Read_Angles();
            thisTransform.rotation = Quaternion.Euler(currentAngles);
        }

        void LateUpdate()
        {
            if (playerInput != null)
            {
                float multiplier = rotationSpeed * playerInput.tankAimingSensitivityMultiplier;
                float mouseX = Input.GetAxis(playerInput.rotateCameraXInput);
                float mouseY = Input.GetAxis(playerInput.rotateCameraYInput);
                if (vThirdPersonInput.invertYAxis)
                {
                    mouseY = -mouseY;
                }
                currentAngles.y += mouseX * multiplier;
                // Unity's pitch is positive downwards, so moving the mouse up looks up.
                currentAngles.x = Mathf.Clamp(currentAngles.x - mouseY * multiplier, -upperLimit, lowerLimit);
            }
            thisTransform.rotation = Quaternion.Euler(currentAngles);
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
