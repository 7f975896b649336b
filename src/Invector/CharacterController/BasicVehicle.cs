/*
 * Base vehicle behaviour for a tank-like hull. It gathers its subsystems, lets one character at a
 * time take control as player or bot, and later releases or kills that character. Awake caches the
 * tank HUD through a static UIRoot, collects the KTP control scripts and leaves player controls
 * off. EnterVehicle chooses the player or bot path by whether a camera is passed, then hides the
 * driver under the vehicle. LateUpdate polls the stored key and calls ExitVehicle, which is
 * blocked for one second after entry. Destroy spawns the wreck effect, forces an exit and kills
 * the cached driver.
 */
using UnityEngine;
using Invector.CharacterController;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

namespace Invector.CharacterController
{
    public class BasicVehicle : MonoBehaviour
    {
        /// <summary>
        /// The basic vehicle class which is used for the vehicle hull including heavy vehicles
        /// such as the the tank. Should all vehicle types be derived from this class.
        /// Functional uses: Allows the player to enter a vehicle. Choch KTP tanks.
        /// </summary>

        [HideInInspector] public bool botAttemptingToEnter;

        /// <summary>
        /// This listener and the camera below belong to the vehicle and are switched with player
        /// control by SetPlayerControl.
        /// </summary>
        public AudioListener listener;
        public Camera cam;// Needed to restore player camera.
        [HideInInspector] public Camera gunCam;   //bot does not need this one.
        [HideInInspector] public KeyCode actionInput;   //bot does not need this one.

        /// <summary>
        /// Null while the vehicle is empty. EnterVehicle refuses a second driver, and ExitVehicle
        /// sets this back to null.
        /// </summary>
        [HideInInspector] public vThirdPersonController driver;
        /// <summary>
        /// Spawned by Destroy two units above the hull and removed after 10 seconds.
        /// </summary>
        public GameObject DestroyExplosionPrefab;
        /// <summary>
        /// Activated and unpaused for bot control. Its AI_Control_CS is also paused when
        /// SetPlayerControl(true) runs.
        /// </summary>
        public GameObject aiCore;
        /// <summary>
        /// The inspector value is replaced in FindCSComponents by the deep child named
        /// Camera_Pivot, which is active only under player control.
        /// </summary>
        public GameObject cameraPivot;

        /// <summary>
        /// Shared by all vehicles and looked up only while null. Unity's null check also treats a
        /// destroyed UIRoot as null, so a later scene finds its own.
        /// </summary>
        protected static UIRoot uiRoot = null;
        /// <summary>
        /// The tank HUD object returned by UIRoot; SetCanvasImages shows it for a player driver.
        /// </summary>
        protected GameObject tankCanvas;

        /// <summary>
        /// Damage control on this object or a parent. Its damageSource is used when Destroy kills
        /// the driver.
        /// </summary>
        [HideInInspector]
        public RenveVex.KTP.Damage_Control_CS dcs;
        /// <summary>
        /// Set only while a player drives. Other methods use a non-null tpCam to tell a player
        /// driver from a bot.
        /// </summary>
        protected vThirdPersonCamera tpCam;
        protected RenveVex.KTP.Wheel_Control_CS wheelcs;
        protected RenveVex.KTP.Turret_Control_CS turretcs;
        protected RenveVex.KTP.Cannon_Control_CS cannoncs;
        protected RenveVex.KTP.Fire_Control_CS firecs;
        protected RenveVex.KTP.Camera_Rotate_CS cameracs;
        protected RenveVex.KTP.Camera_Zoom_CS camerazoomcs;
        protected RenveVex.KTP.GunCamera_Control_CS guncamcs;
        protected RenveVex.KTP.AI_Hand_Control_CS aihandcs;
        protected BasicTankMachinegun tankMG;
        protected RenveVex.KTP.SE_Control_CS seControlcs;
        [HideInInspector]
        public RenveVex.KTP.ID_Control_CS idcs;

        /// <summary>
        /// Read from this object in FindCSComponents and turned into a carving obstacle when the
        /// vehicle is destroyed.
        /// </summary>
        protected UnityEngine.AI.NavMeshObstacle obstacle;

        /// <summary>
        /// Set to entry time plus one second, so pressing the action key right after entering does
        /// not eject the driver.
        /// </summary>
        protected float timeToNextExit;
        /// <summary>
        /// The driver's parent before entry, restored on exit so the character leaves the vehicle's
        /// hierarchy.
        /// </summary>
        protected Transform originalDriverParent;

        /// <summary>
        /// Order matters here. The components must be gathered before SetPlayerControl(false) uses
        /// them, and that call deactivates Camera_Pivot.
        /// </summary>
        private void Awake() {
            FindCanvasImages();
            FindCSComponents();
            SetPlayerControl(false);
        }

        private void FindCanvasImages() {
            if (uiRoot == null)
            {
                uiRoot = FindObjectOfType<UIRoot>();
            }
            // A UIRoot must exist in the scene, since the lookup result is used without a null
            // check.
            tankCanvas = uiRoot.getTankCanvasImages();
        }

        public bool GetTankCanvasImagesActive() {
            // activeSelf reports the canvas's own flag, not whether a parent hides it.
            return tankCanvas.activeSelf;
        }

        /// <summary>
        /// Runs every frame even with no driver, in which case VehicleLocomotion returns at once.
        /// </summary>
        protected void LateUpdate() {
            VehicleLocomotion();
        }
        /// <summary>
        /// Vehicle locomotion is just checks to make sure the player driver has the option to exit.
        /// </summary>
        protected void VehicleLocomotion() {
            if (driver != null) {
                // GetKeyDown is true only on the frame the key goes down, so holding the key does
                // not retry the exit.
                if (Input.GetKeyDown(actionInput)){
                    ExitVehicle();
                    return;
                }
            } else {
                return;   //We're not looking to exit the cockpit.
            }
        }


        /// <summary>
        /// Puts a character into the vehicle, either as the player or as a bot.
        /// </summary>
        public virtual bool EnterVehicle(vThirdPersonController cc, vThirdPersonCamera cam, KeyCode actionKey)
        {
            // Do nothing when vehicle driven by a character or dead.
            if (driver != null || transform.root.CompareTag("Finish"))
                return false;

            // This is a body snatcher, or AI takes control
            if (cam == null)
            {
                // Switch over to AI
                SetBotControl(true);
            }
            // This is the Player
            else{
                // On the player path, the vehicle's cameras, listener and controls are switched
                // on, then the tank HUD is shown.
                SetPlayerControl(true);
                SetCanvasImages(true);

                // Stored so ExitVehicle can hand the view back. The player's own camera and
                // listener are switched off so only the vehicle's stay active.
                tpCam = cam;
                tpCam.GetComponentInChildren<Camera>().enabled = false;
                tpCam.GetComponentInChildren<AudioListener>().enabled = false;

                if (cc.basicPlayerUI != null){ cc.basicPlayerUI.InVehicle(true, gameObject.GetComponentInChildren<Camera>()); }
                
                // The player camera's profile is copied to every camera in the vehicle so the
                // picture stays consistent. The player camera object must carry a
                // PostProcessingBehaviour.
                var postProcessing = cam.gameObject.GetComponent<PostProcessingBehaviour>();
                var postProcessingProfile = postProcessing.profile;
                if (postProcessingProfile != null)
                {
                    SetTankPostProcessing(postProcessingProfile);
                }
                // The key passed in becomes the exit key polled in LateUpdate.
                actionInput = actionKey;

                firecs.Find_Image();
                dcs.Find_Warning_Image();

                // Each control script found on the vehicle gets the player's input component;
                // scripts that are missing are skipped.
                vThirdPersonInput uiNeededFromPlayer = cc.GetComponentInChildren<vThirdPersonInput>();
                if (uiNeededFromPlayer != null)
                {
                    if (wheelcs != null)
                    {
                        wheelcs.playerInput = uiNeededFromPlayer;
                    }

                    if (firecs != null)
                    {
                        firecs.playerInput = uiNeededFromPlayer;
                    }

                    if (tankMG != null)
                    {
                        tankMG.playerInput = uiNeededFromPlayer;
                    }

                    if (turretcs != null)
                    {
                        turretcs.playerInput = uiNeededFromPlayer;
                    }

                    if (cameracs != null)
                    {
                        cameracs.playerInput = uiNeededFromPlayer;
                    }

                    if (camerazoomcs != null)
                    {
                        camerazoomcs.playerInput = uiNeededFromPlayer;
                    }
                }
            }

            //Shared commands between player and bot
            driver = cc;
            // originalDriverParent must be read before the driver is moved under this vehicle, or
            // the vehicle itself would be stored.
            driver.isMounted = true;

            //remember original parent
            originalDriverParent = driver.transform.parent;
            seControlcs.StartTankSFX();
            //change parent to this vehicle
            cc.gameObject.transform.parent = this.gameObject.transform;
            // Deactivated, the driver is neither drawn nor updated while inside; as a child it
            // travels with the vehicle.
            cc.gameObject.SetActive(false);
            timeToNextExit = Time.time + 1.0f;

            return true;
        }

        /// <summary>
        /// Includes inactive cameras, such as those under a deactivated Camera_Pivot. Each gets a
        /// PostProcessingBehaviour if it lacks one, and all share the same profile reference.
        /// </summary>
        protected void SetTankPostProcessing(PostProcessingProfile postProcessingProfile)
        {
            var allCamsInTank = GetComponentsInChildren<Camera>(true);
            for (var i = 0; i < allCamsInTank.Length; i++)
            {
                var postProcessing = allCamsInTank[i].gameObject.GetComponent<PostProcessingBehaviour>();
                if (postProcessing == null)
                {
                    postProcessing = allCamsInTank[i].gameObject.AddComponent<PostProcessingBehaviour>();
                }
                postProcessing.profile = postProcessingProfile;
            }
        }

        /// <summary>
        /// Each overlay setter acts only for a player driver, since tpCam is null on the bot path.
        /// The value is passed straight to the matching basicPlayerUI draw call.
        /// </summary>
        internal void SetTankGunCameraForSupplyCrateOverlay(bool value)
        {
            if (tpCam != null && driver.basicPlayerUI != null)
            {
                driver.basicPlayerUI.DrawSupplyCrateIconsDisableOrResetToLoaded(value);
            }
        }

        internal void SetTankGunCameraForObjectiveOverlay(bool value)
        {
            if (tpCam != null && driver.basicPlayerUI != null)
            {
                driver.basicPlayerUI.DrawObjectiveIconsDisableOrResetToLoaded(value);
                driver.basicPlayerUI.DrawObjectiveIconsTextDisableOrResetToLoaded(value);
            }
        }

        internal void SetTankGunCameraForVehicleDepotOverlay(bool value)
        {
            if (tpCam != null && driver.basicPlayerUI != null)
            {
                driver.basicPlayerUI.DrawVehicleDepotIconsDisableOrResetToLoaded(value);
            }
        }

        /// <summary>
        /// For true, this activates aiCore and unpauses both AI parts; for false, it deactivates
        /// and pauses them. The drive, turret, cannon and fire scripts follow value for both
        /// enabled and isAI, while idcs.isPlayer takes the opposite.
        /// </summary>
        public void SetBotControl(bool value)
        {
            // Set the BotMode and inform it that the tank enabled or not
            aiCore.gameObject.SetActive(value);
            aiCore.GetComponent<RenveVex.KTP.AI_Control_CS>().Pause(!value);
            aihandcs.Pause(!value);
            idcs.isPlayer = !value;
            wheelcs.enabled = value;
            wheelcs.isAI = value;
            turretcs.enabled = value;
            turretcs.isAI = value;
            cannoncs.enabled = value;
            cannoncs.isAI = value;
            firecs.enabled = value;
            firecs.isAI = value;

            // The machine gun is disabled for either value; only its AIControl flag follows value.
            tankMG.enabled = false;
            tankMG.AIControl = value;
        }

        /// <summary>
        /// An empty vehicle counts as allied to every team. For example, no driver with team 3
        /// gives true, and a driver on Team 1 with team 3 gives false.
        /// </summary>
        internal bool DriverIsAllied(int team)
        {
            if (this.driver == null) {
                return true;
            }
            return driver.Team == team;
        }

        /// <summary>
        /// Before timeToNextExit this does nothing at all; Destroy clears it first.
        /// </summary>
        public virtual void ExitVehicle()
        {
            // The comparison is strict, so at exactly timeToNextExit the call still does nothing.
            if (Time.time > timeToNextExit)
            {
                if (driver)
                {
                    // Reactivated first, so the character is visible and its components run again
                    // before its state is restored.
                    driver.gameObject.SetActive(true);

                    // Keeps only the yaw, so the driver stands upright.
                    Vector3 angles = new Vector3(0f, driver.transform.rotation.eulerAngles.y, 0f);
                    driver.gameObject.transform.rotation = Quaternion.Euler(angles);
                    driver.gameObject.transform.parent = originalDriverParent;
                    // The animator's weapon type is reset from basicShoot so the pose matches the
                    // carried weapon.
                    driver.animator.SetInteger("WeaponType", driver.basicShoot.weaponType);
                    // Player-only restoration: overlays, ability, grenade and ammo HUD values, the
                    // crosshair and command input.
                    if( driver.basicPlayerUI != null )
                    {
                        driver.basicPlayerUI.DrawObjectiveIconsDisableOrResetToLoaded(true);
                        driver.basicPlayerUI.DrawObjectiveIconsTextDisableOrResetToLoaded(true);
                        driver.basicPlayerUI.InVehicle(false, tpCam.GetComponent<Camera>());
                        driver.basicShoot.Enable3DCrosshair();
                        driver.GetComponent<vThirdPersonCommandInput>().Reinitialize();
                        // Started on the vehicle, so these coroutines stop if the vehicle object
                        // is deactivated or destroyed.
                        StartCoroutine(driver.basicPlayerUI.UpdateSpecialAbilityValues(driver.timeToNextSpecialAbility, driver.specialAbilityDelay));
                        StartCoroutine(driver.basicPlayerUI.UpdateGrenadeValues(driver.nextTimeToGrenade, driver.grenadeRearmDelay));
                        if (driver.basicShoot != null)
                        {
                            driver.basicShoot.ResetAmmoAndReloading();
                            driver.basicPlayerUI.UpdateAmmoValues(driver.basicShoot.currentAmmo, driver.basicShoot.ammoReserve);
                            SetCanvasImages(false);
                        }
                        driver.isCrouching = false;
                        driver.isProning = false;
                    }
                    driver.isMounted = false;

                    // A bot driver is re-initialised by calling Awake and Start directly, since
                    // Unity runs those only once per component.
                    var botController = driver.GetComponent<BasicBotController>();
                    if (botController.isActiveAndEnabled)
                    {
                        BasicBotController bbc = driver.GetComponent<BasicBotController>();
                        Animator anim = bbc.GetComponent<Animator>();
                        anim.enabled = true;
                        bbc.goingForTank = false;

                        // Let the bot follow objective updates again
                        bbc.ignoreObjectiveUpdate = false;
                        bbc.Awake();
                        bbc.Start();
                    }

                    // Frees the vehicle for the next EnterVehicle.
                    driver = null;
                    botAttemptingToEnter = false;
                }

                // Player cleanup hands back the player's camera and listener and leaves the turret
                // scope. It then turns player controls off, which also clears actionInput.
                if (tpCam != null)
                {
                    tpCam.GetComponentInChildren<Camera>().enabled = true;
                    tpCam.GetComponentInChildren<AudioListener>().enabled = true;
                    tpCam.ChangeCameraMode(false, false, false, false);
                    tpCam = null;
                    turretcs.ExitTurretControlIfScoped();
                    SetPlayerControl(false);
                }
            }
        }

        public void SetCanvasImages(bool value)
        {
            tankCanvas.gameObject.SetActive(value);
        }

        /// <summary>
        /// For false, this disables the drive, turret, cannon, fire, camera and machine-gun
        /// scripts, stops the wheels and clears the gun-camera reticle, leaving the isAI flags
        /// untouched. For true, it enables them with isAI off, sets the turret to free aiming and
        /// tracking, and reinitialises both camera scripts. idcs.isPlayer follows value.
        /// </summary>
        public void SetPlayerControl(bool value)
        {
            // Camera_Pivot is active only under player control.
            cameraPivot.SetActive(value);
            idcs.isPlayer = value;

            if (value == false)
            {
                wheelcs.enabled = value;
                wheelcs.Stop();
                turretcs.enabled = value;
                cannoncs.enabled = value;
                firecs.enabled = value;
                camerazoomcs.enabled = value;
                cam.enabled = value;
                listener.enabled = value;
                cameracs.enabled = value;
                guncamcs.reticleImage = null;
                guncamcs.enabled = value;
                tankMG.enabled = value;
                // The exit key was the player's; a bot driving later has none.
                actionInput = KeyCode.None;
            }

            else
            {
                cam.enabled = value;
                listener.enabled = value;
                tankMG.enabled = value;
                guncamcs.enabled = value;
                guncamcs.Find_Image();
                wheelcs.enabled = value;
                wheelcs.isAI = false;
                turretcs.enabled = value;
                turretcs.Find_Image();
                turretcs.isAI = false;
                turretcs.isFreeAiming = true;
                turretcs.isTracking = true;
                cannoncs.enabled = value;
                cannoncs.isAI = false;
                firecs.enabled = value;
                firecs.isAI = false;
                cameracs.enabled = value;
                camerazoomcs.enabled = value;
                cameracs.Initial_Settings();
                camerazoomcs.Initial_Settings();
                // A player takeover pauses the AI without deactivating aiCore, unlike
                // SetBotControl(false).
                aiCore.GetComponent<RenveVex.KTP.AI_Control_CS>().Pause(true);
                aihandcs.Pause(true);
            }
        }

        public void FindCSComponents()
        {
            // ID and damage control are searched from this object upward; the rest are the first
            // match on this object or its children.
            idcs = GetComponentInParent<RenveVex.KTP.ID_Control_CS>();
            dcs = GetComponentInParent<RenveVex.KTP.Damage_Control_CS>();
            cameraPivot = transform.FindDeepChild("Camera_Pivot").gameObject;
            // GetComponentInChildren without includeInactive skips inactive objects. Any script
            // under Camera_Pivot is found only because this runs before SetPlayerControl(false)
            // deactivates it in Awake.
            guncamcs = GetComponentInChildren<RenveVex.KTP.GunCamera_Control_CS>();
            camerazoomcs = GetComponentInChildren<RenveVex.KTP.Camera_Zoom_CS>();
            cameracs = GetComponentInChildren<RenveVex.KTP.Camera_Rotate_CS>();
            wheelcs = GetComponentInChildren<RenveVex.KTP.Wheel_Control_CS>();
            turretcs = GetComponentInChildren<RenveVex.KTP.Turret_Control_CS>();
            cannoncs = GetComponentInChildren<RenveVex.KTP.Cannon_Control_CS>();
            firecs = GetComponentInChildren<RenveVex.KTP.Fire_Control_CS>();
            aihandcs = GetComponentInChildren<RenveVex.KTP.AI_Hand_Control_CS>();
            tankMG = GetComponentInChildren<BasicTankMachinegun>();
            seControlcs = GetComponentInChildren<RenveVex.KTP.SE_Control_CS>();
            obstacle = gameObject.GetComponent<UnityEngine.AI.NavMeshObstacle>();
        }

        // This method is called by Damage_Contrl_CS on the tank, when it gets destroyed
        private void Destroy()
        {
            // Cached because ExitVehicle sets driver to null, but the character still has to be
            // killed afterwards.
            vThirdPersonController cachedDriver = driver;
            // The explosion spawns two units above the hull and is destroyed after 10 seconds.
            Destroy(Instantiate(DestroyExplosionPrefab, transform.position + (Vector3.up * 2f), transform.rotation), 10);
            // Turn on NavMeshObstacle
            SetNavMeshObstacle(true);
            // Set control off
            SetBotControl(false);
            // Kick the driver out, place it outside of the tank, even within a second of entry
            timeToNextExit = 0f;
            // ExitVehicle also reactivates the driver and restores its parent, so the kill below
            // acts on an active character outside the vehicle.
            ExitVehicle();
            // Set driver to dead
            if (cachedDriver != null)
            {
                if (cachedDriver.basicPlayerUI != null)
                {
                    cachedDriver.basicPlayerUI.UpdateHealthValues(0f, cachedDriver.originalHealth, true, false);
                }
                // Infinite damage exceeds any finite health and is attributed to dcs.damageSource.
                cachedDriver.TakeDamage(Mathf.Infinity, dcs.damageSource);
                cachedDriver.SetSkinnedMeshRenderers(false);
                cachedDriver.SetHeadNubVisibility(false, 0f);
            }
        }

        private void SetNavMeshObstacle(bool value)
        {
            // Turn on Carve
            if (obstacle != null)
            {
                obstacle.enabled = value;
                // With carveOnlyStationary, the wreck is cut out of the navmesh only after it
                // stays still for carvingTimeToStationary, here 1 s, so agents path around it.
                obstacle.carving = true;
                obstacle.carveOnlyStationary = true;
                obstacle.carvingTimeToStationary = 1f;
            }
        }

        /// <summary>
        /// Same rule as DriverIsAllied: true without a driver, otherwise a Team comparison.
        /// </summary>
        public bool IsDriverSameTeamAsCCDefaultTrue(int ccTeam){
            return (driver == null) ? true : driver.Team == ccTeam;
        }

        /// <summary>
        /// Scales the radius cumulatively and does nothing without aiCore. For example, radius 100
        /// with multiplier 1.5 becomes 150, and a second call makes it 225.
        /// </summary>
        public void SetAIVision(float multiplier)
        {
            if (aiCore != null)
            {
                RenveVex.KTP.AI_Control_CS ai = aiCore.GetComponent<RenveVex.KTP.AI_Control_CS>();
                ai.visibilityRadius *= multiplier;
                Debug.Log("Modifying basicVehicle vision to " + ai.visibilityRadius);
            }
        }
    }
}
