/*
 * Turns keyboard and mouse input into calls on a sibling vThirdPersonController and on a
 * vThirdPersonCamera found in the scene. Start initialises the controller, finds the camera and
 * locks the cursor, then replaces the default bindings with any saved in PlayerPrefs. Each frame,
 * Update advances the controller's motor and animator. LateUpdate then reads input, rotates the
 * camera, and writes movement axes and action requests back into the controller, so those axes
 * feed the next frame's motor update. Both loops return early while time is paused, when no
 * controller exists or when the character is dead. Aiming with a scoped weapon may force first
 * person and later restore the earlier view.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Invector.CharacterController
{
    public class vThirdPersonInput : MonoBehaviour
    {
        #region Variables

        #region input()		

        // SIMPLE INPUT MANAGER FOR GENERAL 3rd PERSON MOVEMENT -----------------------------------

        [Header("Weight for horizontal and vertical input axis")]
        public float speedWeight = 5f;

        /// <summary>
        /// These key codes are only defaults. LoadAllControls replaces most of them with bindings
        /// saved in PlayerPrefs, but the pause, strafe and walk keys are never loaded and keep
        /// these values.
        /// </summary>
        [Header("Default Inputs")]
        public string horizontalInput = "Horizontal";
        public string verticallInput = "Vertical";
        public KeyCode forwardInput = KeyCode.W;
        public KeyCode backwardInput = KeyCode.S;
        public KeyCode leftInput = KeyCode.A;
        public KeyCode rightInput = KeyCode.D;
        public KeyCode pauseInput = KeyCode.Escape;
        public KeyCode jumpInput = KeyCode.Space;
        public KeyCode strafeInput = KeyCode.Tab;
        public KeyCode sprintInput = KeyCode.LeftShift;
        public KeyCode walkInput = KeyCode.CapsLock;
        public KeyCode shootInput = KeyCode.Mouse0;
        public KeyCode aimInput = KeyCode.Mouse1;
        public KeyCode crouchInput = KeyCode.C;
        public KeyCode proneInput = KeyCode.Z;
        public KeyCode reloadInput = KeyCode.R;
        public KeyCode throwGrenadeInput = KeyCode.G;
        public KeyCode bayonetInput = KeyCode.F;
        public KeyCode specialAbilityInput = KeyCode.Q;
        public KeyCode actionInput = KeyCode.E;
        public KeyCode previousWeaponInput = KeyCode.V;
        public KeyCode nextWeaponInput = KeyCode.B;
        public KeyCode cameraViewInput = KeyCode.T;
        public KeyCode commandInput = KeyCode.X;

        /// <summary>
        /// When true, one press switches the state on and the next switches it off; when false, the
        /// state lasts only while the key is held. All three are read from PlayerPrefs and default
        /// to true.
        /// </summary>
        public bool crouchToggle = true;
        public bool proneToggle = true;
        public bool aimToggle = true;

        public bool canUseSpecial = true;

        [Header("Tank Specific Inputs")]
        public KeyCode tankMGFireInput = KeyCode.Mouse1;
        public KeyCode tankSightInput = KeyCode.Space;

        public float tankAimingSensitivityMultiplier = 1f;

        [Header("Camera Settings")]
        public string rotateCameraXInput = "Mouse X";
        public string rotateCameraYInput = "Mouse Y";

        /// <summary>
        /// Static, so a value loaded by any instance applies to every instance of this class.
        /// </summary>
        public static bool invertYAxis = false;

        /// <summary>
        /// Whatever is assigned in the Inspector is replaced in CharacterInit by the
        /// vThirdPersonCamera that FindObjectOfType returns.
        /// </summary>
        public vThirdPersonCamera tpCamera;                       // acess camera info

        [HideInInspector]
        public string customCameraState;                          // generic string to change the CameraState
        [HideInInspector]
        public string customlookAtPoint;                          // generic string to change the CameraPoint of the Fixed Point Mode
        [HideInInspector]
        public bool changeCameraState;                            // generic bool to change the CameraState
        [HideInInspector]
        public bool smoothCameraState;                            // generic bool to know if the state will change with or without lerp        
        [HideInInspector]
        public bool keepDirection;                                // keep the current direction in case you change the cameraState
        protected vThirdPersonController cc;                         // access the ThirdPersonController component

        /// <summary>
        /// Remembers whether the camera was already in first person when scoping in, so scoping out
        /// returns to third person only when the scope caused the switch.
        /// </summary>
        private bool wasFPSBeforeScoped = false;
        /// <summary>
        /// Set through SetFreezeMouseInput. While true, camera rotation deltas are zeroed and
        /// aiming and shooting input are ignored.
        /// </summary>
        private bool freezeMouseInput = false;

        #endregion

        #endregion

        /// <summary>
        /// CharacterInit runs first so that cc and tpCamera are set before any frame reads input.
        /// </summary>
        protected virtual void Start()
        {
            CharacterInit();                                            // init the Character info and states
            LoadAllControls();
        }

        /// <summary>
        /// Each binding is looked up by its preference name, falling back to the current field
        /// value, so calling this again after saving new bindings applies them at once. Toggles are
        /// stored as integers where 1 means true; missing toggles default to on, while a missing Y
        /// inversion defaults to off.
        /// </summary>
        public void LoadAllControls()
        {
            forwardInput = GetPlayerPrefsKeyCode("Forward", forwardInput);
            backwardInput = GetPlayerPrefsKeyCode("Back", backwardInput);
            leftInput = GetPlayerPrefsKeyCode("Left", leftInput);
            rightInput = GetPlayerPrefsKeyCode("Right", rightInput);
            jumpInput = GetPlayerPrefsKeyCode("Jump", jumpInput);
            sprintInput = GetPlayerPrefsKeyCode("Sprint", sprintInput);
            crouchInput = GetPlayerPrefsKeyCode("Crouch", crouchInput);
            proneInput = GetPlayerPrefsKeyCode("Prone", proneInput);
            reloadInput = GetPlayerPrefsKeyCode("Reload", reloadInput);
            throwGrenadeInput = GetPlayerPrefsKeyCode("ThrowGrenade", throwGrenadeInput);
            actionInput = GetPlayerPrefsKeyCode("Action", actionInput);
            shootInput = GetPlayerPrefsKeyCode("Fire", shootInput);
            aimInput = GetPlayerPrefsKeyCode("Aim", aimInput);
            specialAbilityInput = GetPlayerPrefsKeyCode("SpecialAbility", specialAbilityInput);
            proneToggle = (PlayerPrefs.GetInt("proneToggle", 1) == 1) ? true : false;
            crouchToggle = (PlayerPrefs.GetInt("crouchToggle", 1) == 1) ? true : false;
            aimToggle = (PlayerPrefs.GetInt("aimToggle", 1) == 1) ? true : false;
            previousWeaponInput = GetPlayerPrefsKeyCode("PreviousWeapon", previousWeaponInput);
            nextWeaponInput = GetPlayerPrefsKeyCode("NextWeapon", nextWeaponInput);
            invertYAxis = (PlayerPrefs.GetInt("invertYAxisToggle", 0) == 1) ? true : false;
            cameraViewInput = GetPlayerPrefsKeyCode("CameraViewToggle", cameraViewInput);
            bayonetInput = GetPlayerPrefsKeyCode("Bayonet", bayonetInput);
            commandInput = GetPlayerPrefsKeyCode("Command", commandInput);
            tankMGFireInput = GetPlayerPrefsKeyCode("TankMGFire", tankMGFireInput);
            tankSightInput = GetPlayerPrefsKeyCode("TankSight", tankSightInput);
            tankAimingSensitivityMultiplier = PlayerPrefs.GetFloat("TankAimSensitivity", 1f);
        }

        KeyCode GetPlayerPrefsKeyCode(string key, KeyCode defaultKeyCode)
        {
            // The fallback is the default's enum name, e.g. "W" for forwardInput, so a missing
            // preference parses back to the same key.
            string keyCodeString = PlayerPrefs.GetString(key, defaultKeyCode.ToString());

            // A stored string that is not a KeyCode name makes Enum.Parse throw, which stops
            // LoadAllControls before the later bindings are read.
            return (KeyCode)System.Enum.Parse(typeof(KeyCode), keyCodeString);
        }

        /// <summary>
        /// If no vThirdPersonController is on this GameObject, cc stays null and both update loops
        /// return early every frame.
        /// </summary>
        protected virtual void CharacterInit()
        {
            cc = GetComponent<vThirdPersonController>();
            if (cc != null)
                cc.Init();

            tpCamera = FindObjectOfType<vThirdPersonCamera>();

            // Locking and hiding the cursor makes mouse movement drive camera rotation;
            // ExitGameInput can make the cursor visible again.
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        /// <summary>
        /// Runs after Update, so input read here is applied by UpdateMotor in the following frame.
        /// </summary>
        protected void LateUpdate()
        {
            // A time scale of zero stops input handling and camera rotation altogether.
            if (Time.timeScale == 0)
                return;

            if (cc == null)
                return; // sai fora se n?o tiver ThirdPersonController        

            if (cc.isDead == false)
                InputHandle();                                        // update input methods  
        }

        protected virtual void Update()
        {
            if (Time.timeScale == 0)
                return;

            if (cc == null)
                return;

            if (cc.isDead == false)
            {
                // Runs every unpaused frame while the character is alive, consuming the axes and
                // requests written by the previous LateUpdate.
                cc.CheckIfParachuteLanded();
                cc.AirControl();
                cc.UpdateMotor();               // updates the ThirdPersonMotor methods
                cc.UpdateAnimator();            // updates the Animator Parameters             
            }
        }

        /// <summary>
        /// Input methods
        /// </summary>
        protected virtual void InputHandle()
        {
            // Camera input runs even while movement is locked, so the view can still turn when the
            // character cannot act.
            CameraInput();

            // While cc.lockMovement is set, every handler below is skipped, including
            // MoveCharacter, so the axes in cc.input keep their last values instead of decaying.
            if (!cc.lockMovement && !cc.isDead)
            {
                MoveCharacter();
                WalkInput();
                StrafeInput();
                CrouchInput();
                ProneInput();
                JumpInput();
                SprintInput();
                SelectWeaponInput();
                AimInput();
                ShootInput();
                ReloadInput();
                ThrowGrenadeInput();
                BayonetInput();
                SpecialAbilityInput();
                ActionInput();
                CameraViewInput();
            }
        }

        protected virtual void SpecialAbilityInput()
        {
            if (Input.GetKeyDown(specialAbilityInput))
            {
                cc.SpecialAbility(tpCamera.transform.GetChild(2).gameObject);
            }
        }

        protected virtual void ActionInput()
        {
            if (Input.GetKeyDown(actionInput))
            {
                // Both calls receive the same key press.
                cc.PerformAction(actionInput, tpCamera);

                cc.ThrowBackTowardCamera(tpCamera);
            }
        }


        protected virtual void BayonetInput()
        {
            if (Input.GetKeyDown(bayonetInput))
            {
                cc.BayonetAttack();
            }
        }

        protected virtual void ThrowGrenadeInput()
        {
            if (Input.GetKeyDown(throwGrenadeInput))
            {
                // The controller's coroutine runs on this component, so it ends if this GameObject
                // is deactivated or destroyed.
                StartCoroutine(cc.ThrowGrenadeTowardCamera(tpCamera.gameObject));
            }

        }

        protected virtual void SelectWeaponInput()
        {
            // A positive scroll or the next key selects the next weapon; a negative scroll or the
            // previous key selects the one before. An active scope is left first with Aim(false,
            // false).
            if (Input.GetAxis("Mouse ScrollWheel") > 0 || Input.GetKeyDown(nextWeaponInput))
            {
                if (cc.isUsingScope)
                {
                    cc.Aim(false, false);
                }

                cc.SelectWeapon(true);
            }
            else if (Input.GetAxis("Mouse ScrollWheel") < 0 || Input.GetKeyDown(previousWeaponInput))
            {
                if (cc.isUsingScope)
                {
                    cc.Aim(false, false);
                }

                cc.SelectWeapon(false);
            }
        }

        protected virtual void AimInput()
        {
            if (freezeMouseInput) return;

            // A scoped weapon always uses the overlay; scoping in from third person switches the
            // camera to first person, and scoping out switches it back.
            bool useScopeOverlay = cc.basicShoot.scoped;

            // In toggle mode, one press enters aim and the next leaves it. cc.Walk follows the aim
            // state, so leaving aim also ends walking even if the walk key is still held.
            if (aimToggle)
            {
                if (Input.GetKeyDown(aimInput) && !cc.isAiming)
                {
                    SwitchToFPSModeForScopingIn(useScopeOverlay);
                    cc.Aim(true, useScopeOverlay);
                    cc.Walk(true);
                }
                else if (Input.GetKeyDown(aimInput) && cc.isAiming)
                {
                    SwitchOutOfFPSModeForScopingOut(useScopeOverlay);
                    cc.Aim(false, false);
                    cc.Walk(false);
                }
            }
            else
            {
                // In hold mode, this branch runs every frame the key is held, so
                // SwitchToFPSModeForScopingIn relies on its own !cc.isAiming check to act only on
                // the first frame. Releasing the key while aiming leaves aim once.
                if (Input.GetKey(aimInput))
                {
                    SwitchToFPSModeForScopingIn(useScopeOverlay);
                    cc.Aim(true, useScopeOverlay);
                    cc.Walk(true);
                }
                else if (cc.isAiming)
                {
                    SwitchOutOfFPSModeForScopingOut(useScopeOverlay);
                    cc.Aim(false, false);
                    cc.Walk(false);
                }
            }
        }

        protected virtual void CrouchInput()
        {
            // Starting a crouch is refused while sprinting, but ending one is not. In hold mode,
            // the crouch ends on the first frame the key is up.
            if (crouchToggle)
            {
                if (Input.GetKeyDown(crouchInput) && cc.isCrouching == false && cc.isSprinting == false)
                {
                    cc.Crouch(true);
                }
                else if (Input.GetKeyDown(crouchInput) && cc.isCrouching == true)
                {
                    cc.Crouch(false);
                }
            }
            else
            {
                if (Input.GetKey(crouchInput) && cc.isCrouching == false && cc.isSprinting == false)
                {
                    cc.Crouch(true);
                }
                else if (!Input.GetKey(crouchInput) && cc.isCrouching == true)
                {
                    cc.Crouch(false);
                }
            }
        }

        protected virtual void ProneInput()
        {
            if (proneToggle)
            {
                if (Input.GetKeyDown(proneInput) && cc.isProning == false && cc.isSprinting == false)
                {

                    cc.Prone(true);
                }
                else if (Input.GetKeyDown(proneInput) && cc.isProning == true)
                {
                    // Leaving prone also calls Aim(false, false) and Walk(false), in both toggle
                    // and hold modes, unlike leaving a crouch.
                    cc.Prone(false);
                    cc.Aim(false, false);
                    cc.Walk(false);
                }
            }
            else
            {
                if (Input.GetKey(proneInput) && cc.isProning == false && cc.isSprinting == false)
                {

                    cc.Prone(true);
                }
                else if (!Input.GetKey(proneInput) && cc.isProning == true)
                {
                    cc.Prone(false);
                    cc.Aim(false, false);
                    cc.Walk(false);
                }
            }
        }

        protected virtual void ShootInput()
        {
            if (freezeMouseInput) return;

            // A semi-automatic weapon calls Shoot once per press; any other weapon calls it on
            // every frame the button is held.
            if (cc.basicShoot.isSemi)
            {
                if (Input.GetKeyDown(shootInput))
                {
                    cc.Shoot();
                }
            }
            else
            {
                if (Input.GetKey(shootInput))
                {
                    cc.Shoot();
                }
            }
        }

        protected virtual void ReloadInput()
        {
            // Uses GetKey, so Reload is requested on every frame the key is held, not once per
            // press.
            if (Input.GetKey(reloadInput))
            {
                cc.Reload();
            }
        }

        /// <summary>
        /// The vertical and horizontal axes are ramped separately, then both are clamped to the
        /// range -1 to 1.
        /// </summary>
        protected virtual void MoveCharacter()
        {
            VerticalInputMapping();
            HorizontalInputMapping();
            ClampCCInputAxes();
        }

        /// <summary>
        /// Without this clamp, a held key would keep adding to the axis and push it past 1.
        /// </summary>
        void ClampCCInputAxes()
        {
            var clampedInputY = cc.input.y;
            var clampedInputX = cc.input.x;

            clampedInputY = Mathf.Clamp(clampedInputY, -1f, 1f);
            clampedInputX = Mathf.Clamp(clampedInputX, -1f, 1f);

            cc.input.y = clampedInputY;
            cc.input.x = clampedInputX;
        }

        /// <summary>
        /// Each held key moves x by speedWeight * deltaTime per frame. With speedWeight 5 at 60 fps
        /// that step is about 0.083, so x reaches 1 in about 12 frames (0.2 s). Holding both keys
        /// cancels out and leaves x unchanged; with neither held, x moves back toward 0 at the same
        /// rate.
        /// </summary>
        void HorizontalInputMapping()
        {
            if (Input.GetKey(rightInput))
                cc.input.x += 1f * Time.deltaTime * speedWeight;
            if (Input.GetKey(leftInput))
                cc.input.x += -1f * Time.deltaTime * speedWeight;
            if (!Input.GetKey(rightInput) && !Input.GetKey(leftInput))
            {
                if (cc.input.x > 0)
                {
                    cc.input.x -= 1f * Time.deltaTime * speedWeight;
                    // A minimum of 0 stops the decay at zero: from 0.05 with a step of 0.083, the
                    // result of -0.033 becomes 0 instead of overshooting into negative.
                    cc.input.x = Mathf.Clamp(cc.input.x, 0, cc.input.x);
                }
                if (cc.input.x < 0)
                {
                    cc.input.x += 1f * Time.deltaTime * speedWeight;
                    // Mirror case: -0.05 plus 0.083 gives 0.033, which the maximum of 0 turns into
                    // exactly 0.
                    cc.input.x = Mathf.Clamp(cc.input.x, cc.input.x, 0);
                }
            }
        }

        /// <summary>
        /// Same ramp and decay as HorizontalInputMapping, with forward raising y and backward
        /// lowering it.
        /// </summary>
        void VerticalInputMapping()
        {

            if (Input.GetKey(forwardInput))
                cc.input.y += 1f * Time.deltaTime * speedWeight;
            if (Input.GetKey(backwardInput))
                cc.input.y += -1f * Time.deltaTime * speedWeight;
            if (!Input.GetKey(backwardInput) && !Input.GetKey(forwardInput))
            {
                if (cc.input.y > 0)
                {
                    cc.input.y -= 1f * Time.deltaTime * speedWeight;
                    cc.input.y = Mathf.Clamp(cc.input.y, 0, cc.input.y);
                }
                if (cc.input.y < 0)
                {
                    cc.input.y += 1f * Time.deltaTime * speedWeight;
                    cc.input.y = Mathf.Clamp(cc.input.y, cc.input.y, 0);
                }
            }
        }

        protected virtual void StrafeInput()
        {
            if (Input.GetKeyDown(strafeInput))
                cc.Strafe();
        }

        /// <summary>
        /// Sprint starts on key down and ends on key up. GetKeyUp is true only in the frame of
        /// release, so a release during a frame where LateUpdate returns early is not seen later.
        /// </summary>
        protected virtual void SprintInput()
        {
            if (Input.GetKeyDown(sprintInput))
                cc.Sprint(true);
            else if (Input.GetKeyUp(sprintInput))
                cc.Sprint(false);
        }

        /// <summary>
        /// Conditions to trigger the Jump animation & behavior
        /// </summary>
        protected virtual void JumpInput()
        {
            if (Input.GetKeyDown(jumpInput) && !cc.isProning && cc.CanJumpFromCrouch())
            {
                cc.Jump();
            }
        }

        /// <summary>
        /// Same down/up pattern as SprintInput. AimInput and ProneInput also call cc.Walk, so the
        /// walk state can change without this key.
        /// </summary>
        protected virtual void WalkInput()
        {
            if (Input.GetKeyDown(walkInput))
            {
                cc.Walk(true);
            }
            else if (Input.GetKeyUp(walkInput))
            {
                cc.Walk(false);
            }
        }

        /// <summary>
        /// Basic locomotion input method
        /// </summary>

        #region Basic Locomotion Inputs
        protected virtual void ExitGameInput()
        {
            // The first Escape press shows the cursor that CharacterInit hid; a press while the
            // cursor is visible quits the application.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (Cursor.visible == false)
                    Cursor.visible = true;
                else
                    Application.Quit();
            }
        }

        /// <summary>
        /// Flips between first and third person, passing true as the third argument where the scope
        /// methods pass false.
        /// </summary>
        private void CameraViewInput()
        {
            if (Input.GetKeyDown(cameraViewInput))
            {
                tpCamera.SetFPS(!tpCamera.isFirstPerson, cc, true);
            }
        }

        /// <summary>
        /// Without a camera, nothing in this method runs, including the target direction update and
        /// the strafing rotation.
        /// </summary>
        protected virtual void CameraInput()
        {
            if (tpCamera == null)
                return;

            var Y = Input.GetAxis(rotateCameraYInput);
            var X = Input.GetAxis(rotateCameraXInput);

            // Frozen input still calls RotateCamera, only with zero deltas, and the rest of the
            // method still runs.
            if (freezeMouseInput)
            {
                X = 0;
                Y = 0;
            }

            if (invertYAxis == true)
            {
                Y = -Y;
            }

            tpCamera.RotateCamera(X, Y);

            // While keepDirection is set, the character's target direction stops following the
            // camera.
            if (!keepDirection && cc.isDead == false)
                cc.UpdateTargetDirection(tpCamera != null ? tpCamera.transform : null);


            // rotate the character with the camera while strafing        
            if (cc.isDead == false)
                RotateWithCamera(tpCamera != null ? tpCamera.transform : null);

            // A new coroutine is started every frame with the current crouch, prone, aim and scope
            // flags.
            StartCoroutine(tpCamera.ChangeCameraMode(cc.isCrouching, cc.isProning, cc.isAiming, cc.isUsingScope));
        }

        /// <summary>
        /// Lazily finds a camera when none is set, makes this transform its main target and
        /// initialises it. Does nothing if a camera is already assigned or none exists.
        /// </summary>
        protected virtual void UpdateCameraStates()
        {
            if (tpCamera == null)
            {
                tpCamera = FindObjectOfType<vThirdPersonCamera>();
                if (tpCamera == null)
                    return;
                if (tpCamera)
                {
                    tpCamera.SetMainTarget(this.transform, true);
                    tpCamera.Init();
                }
            }
        }

        /// <summary>
        /// The character turns to match the camera only while strafing and not locked.
        /// </summary>
        protected virtual void RotateWithCamera(Transform cameraTransform)
        {
            if (cc.isStrafing && !cc.lockMovement)
            {
                cc.RotateWithAnotherTransform(cameraTransform);
            }           
        }
        #endregion

        /// <summary>
        /// Zeroes both axes and runs the motor and animator at once, so the stop takes effect this
        /// frame rather than through the per-frame decay in the mapping methods.
        /// </summary>
        internal void StopMovement()
        {
            cc.input.x = 0;
            cc.input.y = 0;
            cc.UpdateMotor();
            cc.UpdateAnimator();
        }

        // to prevent changes to FPS/TPS modes from mouse wheel input when in FPS view and aiming, and entering FPS scope overlay mode
        private void SwitchToFPSModeForScopingIn(bool useScopeOverlay)
        {
            // With a non-scoped weapon the view is never changed here. The !cc.isAiming check
            // limits the work to the frame aim starts, before cc.Aim sets that flag.
            if (!useScopeOverlay) return;

            if (cc.basicShoot.scoped && !cc.isAiming)
            {
                // Records whether the view was first person before scoping in, so scoping out can
                // restore third person only if scoping in switched to first person. A held aim
                // key records it on its first frame only.
                wasFPSBeforeScoped = tpCamera.isFirstPerson;

                if (!tpCamera.isFirstPerson)
                {
                    tpCamera.SetFPS(true, cc, false);
                }
            }
        }

        private void SwitchOutOfFPSModeForScopingOut(bool useScopeOverlay)
        {
            if (!useScopeOverlay) return;

            // Returns to third person only when the view was not first person before scoping in; a
            // player who was already in first person stays there.
            if (cc.basicShoot.scoped && !wasFPSBeforeScoped)
            {
                tpCamera.SetFPS(false, cc, false);
            }
        }

        // simplifies all axis input to 1 value
        public float GetHorizontalAxisInput()
        {
            // Returns -1, 0 or 1 with no ramping. When both keys are held, left wins because it is
            // checked last.
            var x = 0f;

            if (Input.GetKey(rightInput))
                x = 1f;
            if (Input.GetKey(leftInput))
                x = -1f;

            return x;
        }

        // simplifies all axis input to 1 value
        public float GetVerticalAxisInput()
        {
            var y = 0f;

            // When both keys are held, backward wins because it is checked last.
            if (Input.GetKey(forwardInput))
                y = 1f;
            if (Input.GetKey(backwardInput))
                y = -1f;

            return y;
        }

        // used when in scope mode and the camera should not move with mouse input
        public void SetFreezeMouseInput(bool value)
        {
            // Takes effect in CameraInput, AimInput and ShootInput on later frames; nothing in
            // this class clears it automatically.
            freezeMouseInput = value;
        }      
    }
}
