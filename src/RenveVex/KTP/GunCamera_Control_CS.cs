using UnityEngine;
using UnityEngine.UI;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// The gun sight: a camera on the 'Gun_Camera' object that looks along the barrel.
    /// Turret_Control_CS switches it on while the player holds the gun sight key. While it is on,
    /// the tank camera is off, the reticle is shown and the HUD's supply crate, objective and depot
    /// icons are hidden.
    /// </summary>
    public class GunCamera_Control_CS : MonoBehaviour
    {
        [Header("Gun camera settings")]
        [Tooltip("Name of the Image used as the reticle of the gun sight.")]
        public string reticleName = "Reticle";

        // Found by Find_Image when the player gets in.
        [HideInInspector]
        public Image reticleImage;

        internal Camera gunCamera;
        internal bool isGunCamOn;

        private BasicVehicle vehicle;
        private BasicPlayerUI scopedPlayerUI;

        void Awake()
        {
            gunCamera = GetComponent<Camera>();
            if (gunCamera)
            {
                gunCamera.enabled = false;
            }
            else
            {
                Debug.LogWarning("'Gun_Camera' needs a Camera.");
            }
            vehicle = GetComponentInParent<BasicVehicle>();
        }

        public void Find_Image()
        {
            reticleImage = Turret_Control_CS.Find_Canvas_Image(reticleName);
            if (reticleImage)
            {
                reticleImage.enabled = isGunCamOn;
            }
            else if (!string.IsNullOrEmpty(reticleName))
            {
                Debug.LogWarning(reticleName + " Image for Reticle cannot be found in the scene.");
            }
        }

        internal void GunCam_On()
        { // Called from 'Turret_Control'.
            Switch_Camera(true);
        }

        internal void GunCam_Off()
        { // Called from 'Turret_Control'.
            Switch_Camera(false);
        }

        void Switch_Camera(bool isOn)
        {
            isGunCamOn = isOn;
            if (gunCamera)
            {
                gunCamera.enabled = isOn;
            }
            if (reticleImage)
            {
                reticleImage.enabled = isOn;
            }
            if (vehicle == null)
            {
                return;
            }
            if (vehicle.cam)
            {
                vehicle.cam.enabled = !isOn;
            }
            // The icons are drawn for the tank camera, so they are hidden in the gun sight.
            vehicle.SetTankGunCameraForSupplyCrateOverlay(!isOn);
            vehicle.SetTankGunCameraForObjectiveOverlay(!isOn);
            vehicle.SetTankGunCameraForVehicleDepotOverlay(!isOn);
            if (isOn)
            {
                scopedPlayerUI = vehicle.driver ? vehicle.driver.basicPlayerUI : null;
            }
            else if (scopedPlayerUI != null)
            {
                // When the player gets out in the sight, the vehicle has already let the driver
                // go and its calls above do nothing, so the icons are put back here.
                scopedPlayerUI.DrawSupplyCrateIconsDisableOrResetToLoaded(true);
                scopedPlayerUI.DrawVehicleDepotIconsDisableOrResetToLoaded(true);
                scopedPlayerUI.DrawObjectiveIconsDisableOrResetToLoaded(true);
                scopedPlayerUI.DrawObjectiveIconsTextDisableOrResetToLoaded(true);
                scopedPlayerUI = null;
            }
        }
    }
}
