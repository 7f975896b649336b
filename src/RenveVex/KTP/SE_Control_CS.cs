using UnityEngine;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// The engine sound. It starts when someone gets in (StartTankSFX) and stops when the tank is
    /// empty or destroyed; its pitch and volume rise with the tank's speed up to maxSpeed.
    /// </summary>
    public class SE_Control_CS : MonoBehaviour
    {
        [Header("Engine sound settings")]
        [Tooltip("Pitch when the tank stands still.")]
        public float minPitch = 1f;
        [Tooltip("Pitch at the maximum speed.")]
        public float maxPitch = 2f;
        [Tooltip("Volume when the tank stands still.")]
        public float minVolume = 0.1f;
        [Tooltip("Volume at the maximum speed.")]
        public float maxVolume = 0.3f;

        // Set by Wheel_Control_CS. (Meter per Second)
        [HideInInspector]
        public float maxSpeed = 7f;

        private AudioSource engineAudio;
        private BasicVehicle vehicle;
        private Transform bodyTransform;
        private Vector3 previousPosition;
        private float currentRate;
        private bool isRunning;

        void Awake()
        {
            engineAudio = GetComponent<AudioSource>();
            if (engineAudio == null)
            {
                engineAudio = gameObject.AddComponent<AudioSource>();
                engineAudio.spatialBlend = 1f;
            }
            engineAudio.playOnAwake = false;
            engineAudio.loop = true;
            engineAudio.Stop();
            vehicle = GetComponentInParent<BasicVehicle>();
            bodyTransform = vehicle ? vehicle.transform : transform;
        }

        /// <summary>
        /// Called by BasicVehicle when a driver gets in.
        /// </summary>
        public void StartTankSFX()
        {
            isRunning = true;
            previousPosition = bodyTransform.position;
            currentRate = 0f;
            Set_Sound();
            if (!engineAudio.isPlaying)
            {
                engineAudio.Play();
            }
        }

        void Update()
        {
            if (!isRunning)
            {
                return;
            }
            if (vehicle && vehicle.driver == null)
            {
                Stop_Sound();
                return;
            }
            if (Time.deltaTime > 0f)
            {
                float speed = Vector3.Distance(bodyTransform.position, previousPosition) / Time.deltaTime;
                float rate = maxSpeed > 0f ? Mathf.Clamp(speed / maxSpeed, 0f, 1f) : 0f;
                // Smoothed, so a jolt does not make the engine howl.
                currentRate = Mathf.MoveTowards(currentRate, rate, Time.deltaTime * 2f);
            }
            previousPosition = bodyTransform.position;
            Set_Sound();
        }

        void Set_Sound()
        {
            engineAudio.pitch = Mathf.Lerp(minPitch, maxPitch, currentRate);
            engineAudio.volume = Mathf.Lerp(minVolume, maxVolume, currentRate);
        }

        void Stop_Sound()
        {
            isRunning = false;
            engineAudio.Stop();
        }

        void Destroy()
        { // Called from 'Damage_Control'.
            Stop_Sound();
        }
    }
}
