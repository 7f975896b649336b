/*
 * Mounts a character onto a visible seat of the gun, instead of hiding it inside the vehicle as
 * the base class does, and undoes that on exit. EnterVehicle has two paths. The bot path hands the
 * gun to the AI and stops the character's NavMeshAgent. The player path swaps to the vehicle's
 * cameras, copies post-processing and routes the player's input component into each control script
 * found. Both paths then record the driver, its head-nub visibility and its original parent before
 * seating it. ExitVehicle restores the character, then runs bot or player cleanup depending on the
 * active bot controller and the stored camera.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.PostProcessing;

public class BasicVehicleFlak88 : BasicVehicle
{
    public GameObject seat;

    /// <summary>
    /// The driver's head-nub visibility, saved by EnterVehicle before it is forced on and put back
    /// by ExitVehicle.
    /// </summary>
    private bool headVisibile = true;

    public override bool EnterVehicle(vThirdPersonController cc, vThirdPersonCamera cam, KeyCode actionKey)
    {
        // Do nothing when vehicle driven by a character or dead.
        if (driver != null || transform.root.CompareTag("Finish"))
            return false;

        // This is a body snatcher, or AI takes control
        if (cam == null)
        {
            // Switch over to AI
            SetBotControl(true);
            // Halt the bots navmesh agent
            cc.GetComponent<NavMeshAgent>().enabled = false;
            // Moves the bot's nextTimeToHurt one second past the moment of entry.
            cc.nextTimeToHurt = Time.time + 1f;
        }
        // This is the Player
        else
        {
            // Turns on the gun's own cameras, listener and controls. The player's camera and
            // listener are switched off just below, so only the vehicle's listener stays active.
            SetPlayerControl(true);
            SetCanvasImages(true);

            tpCam = cam;
            tpCam.GetComponentInChildren<Camera>().enabled = false;
            tpCam.GetComponentInChildren<AudioListener>().enabled = false;

            if (cc.basicPlayerUI != null){ cc.basicPlayerUI.InVehicle(true, gameObject.GetComponentInChildren<Camera>()); }

            // The vehicle cameras take the player camera's post-processing profile, so the picture
            // looks the same after the switch. The player camera object must carry a
            // PostProcessingBehaviour; only its profile may be null.
            var postProcessing = cam.gameObject.GetComponent<PostProcessingBehaviour>();
            var postProcessingProfile = postProcessing.profile;
            if (postProcessingProfile != null)
            {
                SetTankPostProcessing(postProcessingProfile);
            }
            actionInput = actionKey;

            firecs.Find_Image();
            dcs.Find_Warning_Image();

            // The player's input component is handed to each control script that exists on this
            // gun. Missing scripts are skipped, and if the player has no vThirdPersonInput, none
            // are wired.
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

        driver = cc;

        // Visibility is read before it is forced on, so ExitVehicle can restore the driver's own
        // setting.
        headVisibile = driver.GetHeadNubVisibility();
        driver.SetHeadNubVisibility(true, 0f);
        driver.isMounted = true;

        //remember original parent
        originalDriverParent = driver.transform.parent;
        // The parent was recorded above, before this reparenting. Making the body kinematic keeps
        // physics from moving the character off the seat transform.
        cc._rigidbody.isKinematic = true;
        // The seat becomes the parent at zero local offset and rotation, so the character follows
        // the seat as the gun moves.
        cc.gameObject.transform.parent = seat.transform;
        cc.gameObject.transform.localPosition = Vector3.zero;
        cc.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
        // With the character's own input disabled, zeroing x and y clears the movement read before
        // mounting.
        cc.GetComponent<vThirdPersonInput>().enabled = false;
        cc.input.x = 0;
        cc.input.y = 0;
        cc.animator.SetBool("IsSitting", true);
        cc.UpdateAnimator();
        timeToNextExit = Time.time + 1.0f;

        return true;
    }

    /// <summary>
    /// Unlike the base version, this runs without a timeToNextExit test and without reactivating
    /// the driver, since this override keeps the driver active in the seat.
    /// </summary>
    public override void ExitVehicle()
    {

        if (driver)
        {
            Vector3 angles = new Vector3(0f, driver.transform.rotation.eulerAngles.y, 0f);
            driver.gameObject.transform.rotation = Quaternion.Euler(angles);
            driver.gameObject.transform.parent = originalDriverParent;

            // The weapon type is pushed back to the animator from basicShoot so the pose matches
            // the carried weapon again.
            driver.animator.SetInteger("WeaponType", driver.basicShoot.weaponType);
            // Runs only for a driver with a player UI. It restores overlays, HUD counters, ammo
            // and stance, then re-enables input and the head-nub visibility saved at entry.
            if (driver.basicPlayerUI != null)
            {
                driver.basicPlayerUI.DrawObjectiveIconsDisableOrResetToLoaded(true);
                driver.basicPlayerUI.DrawObjectiveIconsTextDisableOrResetToLoaded(true);
                driver.basicPlayerUI.InVehicle(false, tpCam.GetComponent<Camera>());
                driver.basicShoot.Enable3DCrosshair();
                driver.GetComponent<vThirdPersonCommandInput>().Reinitialize();
                // These coroutines are started on the vehicle rather than the driver, so they stop
                // if the vehicle object is deactivated or destroyed.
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
                driver.isMounted = false;
                driver._rigidbody.isKinematic = false;
                driver.animator.SetBool("IsSitting", false);
          
                driver.UpdateAnimator();

                driver.UpdateMotor();
                driver.GetComponent<vThirdPersonInput>().enabled = true;
                driver.SetHeadNubVisibility(headVisibile, 0);
            }
            // An enabled bot controller on the driver selects the bot cleanup. The gun's AI is
            // switched off, and the bot's animator and NavMeshAgent are turned back on so it can
            // move by itself again.
            var botController = driver.GetComponent<BasicBotController>();
            if (botController.isActiveAndEnabled)
            {
                SetBotControl(false);
                BasicBotController bbc = driver.GetComponent<BasicBotController>();
                Animator anim = bbc.GetComponent<Animator>();
                anim.enabled = true;
                bbc.GetComponent<NavMeshAgent>().enabled = true;
                driver.animator.SetBool("IsSitting", false);
                driver.isMounted = false;
                driver._rigidbody.isKinematic = false;
                driver.SetHeadNubVisibility(headVisibile, 0);
                bbc.goingForTank = false;

                // Let the bot follow objective updates again
                bbc.ignoreObjectiveUpdate = false;
            }

            // Clearing these frees the gun for the next EnterVehicle, whose first check rejects an
            // occupied vehicle.
            driver = null;
            botAttemptingToEnter = false;

        }

        // tpCam is set only on the player path. This restores the player's camera and listener,
        // leaves the turret scope and turns the gun's player controls off.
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
