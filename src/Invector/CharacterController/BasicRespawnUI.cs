/*
 * Runs the respawn screen. The player picks a team, a class (a soldier prefab) and a spawn
 * objective, and deploying instantiates that prefab at the objective and converts it from a bot
 * into the player-controlled character. The class and spawn lists are rebuilt as buttons cloned
 * from one template. Each click is matched back to data by the button's name or label text, read
 * through the EventSystem's current selection. The chosen class and spawn point are held in two
 * fields: switching team clears both, and rebuilding the spawn list checks the spawn point again.
 * One coroutine fills the deploy button against the team's respawn timer and another shows queued
 * objective messages for set times; both stop whenever this object is deactivated, and
 * RestoreRespawnUI restarts them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.AI;

namespace Invector.CharacterController
{
    public class BasicRespawnUI : MonoBehaviour
    {
        /// <summary>
        /// Serialized default team; in Start, LoadSettings overwrites it from PlayerPrefs unless
        /// ignorePlayerPrefs is set.
        /// </summary>
        [Tooltip("Team Selection for the Canvas")]
        public OwnerEnum.Owner currentTeam = OwnerEnum.Owner.ALLIED;

        [Header("Ignore Player Prefs")]
        public bool ignorePlayerPrefs;

        /// <summary>
        /// Player HUD that stays hidden while this screen is up and is shown on deploy; it is found
        /// through the parent UIRoot in Awake.
        /// </summary>
        GameObject playerUIOverlay; 
        public GameObject spectateCameraPrefab;

        public GameObject classScrollPanel;
        public GameObject spawnScrollPanel;

        /// <summary>
        /// Assigned in the inspector but replaced in Start by the lists held on the
        /// BotContainerController.
        /// </summary>
        public BasicTeamPrefab team0PrefabList;
        public BasicTeamPrefab team1PrefabList;
        /// <summary>
        /// Sprite swapped onto whichever class or spawn button is selected; originalButtonImage is
        /// what the reset methods swap back.
        /// </summary>
        public Sprite highlightedButtonImage;

        /// <summary>
        /// Cloned for both the class list and the spawn list, so its Image sprite is also the
        /// unhighlighted look for every button.
        /// </summary>
        public Button classButtonTemplate;
        public Button spectateButton;
        public Button deployButton;

        public Button team1SelectButton;
        public Button team2SelectButton;
        public Image team1SelectButtonHighlight;
        public Image team2SelectButtonHighlight;

        public TextMeshProUGUI team0TicketCountText;
        public TextMeshProUGUI team1TicketCountText;

        public TextMeshProUGUI objectiveText;

        public TextMeshProUGUI primaryWeaponText;
        public TextMeshProUGUI secondaryWeaponText;
        public TextMeshProUGUI equipmentText;

        public TextMeshProUGUI primaryWeaponDmgText;
        public TextMeshProUGUI primaryWeaponCapText;
        public TextMeshProUGUI primaryWeaponAccText;
        public TextMeshProUGUI secondaryWeaponDmgText;
        public TextMeshProUGUI secondaryWeaponCapText;
        public TextMeshProUGUI secondaryWeaponAccText;

        public TextMeshProUGUI specialAbilityText;
        public TextMeshProUGUI healthText;
        public TextMeshProUGUI speedText;

        public Image primaryWeaponImage;
        public Image secondaryWeaponImage;
        public Image specialAbilityImage;
        public Image explosiveImage;

        /// <summary>
        /// Objective messages and their display times are enqueued in pairs by
        /// UpdateObjectiveForSeconds, so the two queues must stay the same length;
        /// EvaluateObjectiveQueue dequeues one from each per message.
        /// </summary>
        Queue<string> objectiveTextQueue = new Queue<string>();
        Queue<float> objectiveTextTimerQueue = new Queue<float>();

         /// <summary>
         /// Copied from the selected objective whenever the spawn point is chosen or refocused; on
         /// deploy it decides whether the new player gets a parachute.
         /// </summary>
         bool isAirborneSpawn;

        /// <summary>
        /// Class prefabs for the two teams, indexed by the class buttons; ALLIED reads team0 lists
        /// and AXIS reads team1 lists throughout.
        /// </summary>
        List<GameObject> team0Prefabs;
        List<GameObject> team1Prefabs;

        GameObject botContainer;
        /// <summary>
        /// Null until a class button is clicked and again after a team switch; deploy refuses to
        /// run while it is null.
        /// </summary>
        GameObject currentlySelectedPrefab;

        bool team0UseSpecialAbility = true;
        bool team1UseSpecialAbility = true;

        /// <summary>
        /// Read from PlayerPrefs; scales the damage shown on the class panel and is copied onto the
        /// spawned player controller.
        /// </summary>
        float damageMultiplier = 1.0f;
        bool friendlyFire = true;
        internal GameObject cam;
        GameObject cameraFirespot;

        internal GameObject previousPlayer;
        internal GameObject newPlayer;

        /// <summary>
        /// Transform of the chosen objective for the current team; null means nothing is selected,
        /// which blocks deploy and lets the spawn rebuild auto-select the first objective.
        /// </summary>
        Transform currentlySelectedSpawnPoint = null;

        /// <summary>
        /// Absolute Time.time at which the team may respawn; only UpdateDeployButtonFill sets it,
        /// and the deploy guard and both fill coroutines read it.
        /// </summary>
        float timeToNextRespawn;

        Sprite originalButtonImage;

        string playerName;

        /// <summary>
        /// Runs before Start, so botContainer and the HUD reference are ready when Start builds the
        /// lists from them.
        /// </summary>
        void Awake()
        {
            
            LoadAllSettings();
            botContainer = FindObjectOfType<BotContainerController>().gameObject;
            playerUIOverlay = GetComponentInParent<UIRoot>().getBasicPlayerUI();
        }

        /// <summary>
        /// Reads the match options stored by other screens; a missing key falls back to the
        /// default, so abilities and friendly fire default to on and the multiplier defaults to 1.
        /// </summary>
        void LoadAllSettings()
        {
            playerName = PlayerPrefs.GetString("playerDisplayName", "DEFAULT NAME");

            // Stored as int: 1 means enabled, and any other value means disabled.
            team0UseSpecialAbility = (PlayerPrefs.GetInt("team0SpecialAbility", 1) == 1) ? true : false;
            team1UseSpecialAbility = (PlayerPrefs.GetInt("team1SpecialAbility", 1) == 1) ? true : false;

            damageMultiplier = PlayerPrefs.GetFloat("damageMultiplier", 1.0f);
            friendlyFire = (PlayerPrefs.GetInt("friendlyFire", 1) == 1) ? true : false;

        }


        /// <summary>
        /// The order of these calls matters: the team has to be loaded and the prefab lists taken
        /// from the bot container before the class buttons are built. originalButtonImage must be
        /// captured before PopulateSpawnButtons, whose highlight reset assigns it.
        /// </summary>
        void Start()
        {
            LoadSettings();
            playerUIOverlay.SetActive(false);

            cam = FindObjectOfType<vThirdPersonCamera>().gameObject;
            // Firespot under the camera, later handed to the player's weapons so they fire from
            // the camera's point of view.
            cameraFirespot = cam.transform.FindDeepChild("firespot").gameObject;
            originalButtonImage = classButtonTemplate.GetComponent<Image>().sprite;
            objectiveText.text = string.Empty;

            deployButton.onClick.AddListener(() => { OnDeployButtonClick(); });
            InitializeSelectedTeams();
            PopulateFlagIcons();
            PopulateClassButtons();
            PopulateSpawnButtons();
            PopulateTeamSelectButtons();
        }

        void InitializeSelectedTeams()
        {
            team0PrefabList = botContainer.GetComponent<BotContainerController>().team0Prefabs;
            team1PrefabList = botContainer.GetComponent<BotContainerController>().team1Prefabs;

            team0Prefabs = team0PrefabList.teamPrefabs;
            team1Prefabs = team1PrefabList.teamPrefabs;
        }

        void PopulateFlagIcons()
        {
            team1SelectButton.GetComponent<Image>().sprite = GetComponentInParent<UIRoot>().getTeam0FlagSprite();
            team2SelectButton.GetComponent<Image>().sprite = GetComponentInParent<UIRoot>().getTeam1FlagSprite();

        }

        /// <summary>
        /// Brings the screen back after death or spectating. SetActive comes first because
        /// coroutines cannot be started on an inactive object, and deactivation ended the previous
        /// message and fill coroutines.
        /// </summary>
        public void RestoreRespawnUI(bool slerpToObjective)
        {
            gameObject.SetActive(true);
            ResetCameraParametersOnDeath(slerpToObjective);
            UpdateTicketCounts(botContainer.GetComponent<BotContainerController>().team0TicketCount, botContainer.GetComponent<BotContainerController>().team1TicketCount,
                botContainer.GetComponent<BotContainerController>().team0MaxTicketCount, botContainer.GetComponent<BotContainerController>().team1MaxTicketCount);

            StartCoroutine(EvaluateObjectiveQueue());
            // Resumes the fill against the existing timeToNextRespawn without reading a new
            // deadline from the bot container.
            RestartDeployButtonFill();
        }

        /// <summary>
        /// Simulates a click on the given button without a camera slerp, because
        /// OnSpawnPointButtonClick reads the EventSystem's current selection rather than taking a
        /// parameter.
        /// </summary>
        void SelectSpawnPointIfNoneSelected(GameObject spawnButtonToSelect)
        {
            if (currentlySelectedSpawnPoint == null && spawnButtonToSelect != null)
            {
                EventSystem.current.SetSelectedGameObject(spawnButtonToSelect);
                OnSpawnPointButtonClick(false);
            }
        }

        public void RestartDeployButtonFill()
        {
            StartCoroutine(ContinueDeployButtonFill());
        }

        /// <summary>
        /// Does nothing if no spawn point is selected; otherwise points the camera back at that
        /// objective's pivot, resets the field of view and rereads the airborne flag, since the
        /// objective may have changed while the player was alive.
        /// </summary>
        void ResetCameraParametersOnDeath(bool slerpToObjective)
        {
            if(currentlySelectedSpawnPoint != null)
            {
                cam.GetComponent<vThirdPersonCamera>().SetMainTarget(currentlySelectedSpawnPoint.gameObject.GetComponent<BasicObjective>().cameraPivot.transform, slerpToObjective);
                StartCoroutine(cam.GetComponent<vThirdPersonCamera>().ResetCameraFOV());

                isAirborneSpawn = currentlySelectedSpawnPoint.gameObject.GetComponent<BasicObjective>().airborne;
            }
            
        }

        void LoadSettings()
        {
            if (!ignorePlayerPrefs)
            {
                // Key "Team": 1 or missing selects ALLIED, and any other stored value selects
                // AXIS.
                currentTeam = (PlayerPrefs.GetInt("Team", 1) == 1) ? OwnerEnum.Owner.ALLIED : OwnerEnum.Owner.AXIS;
            }
        }

        public void PopulateTeamSelectButtons()
        {
            

            team1SelectButton.onClick.AddListener(() => { OnTeamSelectButtonClick(OwnerEnum.Owner.ALLIED); });
            team2SelectButton.onClick.AddListener(() => { OnTeamSelectButtonClick(OwnerEnum.Owner.AXIS); });
            UpdateTeamButtonHighlights();
        }

        /// <summary>
        /// Clicking the team already active is ignored. Otherwise both selections are cleared
        /// before the lists are rebuilt, because the old prefab and spawn point belong to the other
        /// team. UpdateObjectives(true) also reloads the respawn deadline for the new team.
        /// </summary>
        void OnTeamSelectButtonClick(OwnerEnum.Owner team)
        {
            if (team == currentTeam)
                return;

            currentTeam = team;
            currentlySelectedPrefab = null;
            currentlySelectedSpawnPoint = null;
            UpdateObjectives(true);
            UpdateClasses();
            UpdateTeamButtonHighlights();
            ResetWeaponAndEquipmentText();
            ResetSoldierTraitText();
        }

        /// <summary>
        /// The button for the active team is disabled so it cannot be clicked again, and its
        /// highlight image is the only one shown.
        /// </summary>
        public void UpdateTeamButtonHighlights()
        {
            if (currentTeam == OwnerEnum.Owner.ALLIED)
            {
                team1SelectButton.enabled = false;
                team2SelectButton.enabled = true;

                team1SelectButtonHighlight.enabled = true;
                team2SelectButtonHighlight.enabled = false;
            }
            else
            {
                team1SelectButton.enabled = true;
                team2SelectButton.enabled = false;

                team1SelectButtonHighlight.enabled = false;
                team2SelectButtonHighlight.enabled = true;
            }
        }

        /// <summary>
        /// Adds one button per class prefab of the current team. The button's GameObject name is
        /// set to the prefab name, which is how SetCurrentlySelectedPrefab finds the prefab on
        /// click. It does not remove existing buttons; UpdateClasses does that first.
        /// </summary>
        public void PopulateClassButtons()
        {
            GameObject contentPanel = classScrollPanel.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            int numberOfClassButtons = (currentTeam == OwnerEnum.Owner.ALLIED) ? team0Prefabs.Count : team1Prefabs.Count;
            for (int i = 0; i < numberOfClassButtons; i++)
            {
                Button button = Instantiate(classButtonTemplate);
                button.transform.SetParent(contentPanel.transform, false);
                button.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = ((currentTeam == OwnerEnum.Owner.ALLIED) ? team0Prefabs : team1Prefabs)[i].GetComponent<vThirdPersonController>().className;
                button.gameObject.GetComponentInChildren<TextMeshProUGUI>().alignment = TextAlignmentOptions.Center;
                button.gameObject.name = ((currentTeam == OwnerEnum.Owner.ALLIED) ? team0Prefabs : team1Prefabs)[i].name;
                // Every listener calls the same handler; which class was clicked is worked out
                // later from the EventSystem selection.
                button.onClick.AddListener(() => { OnClassButtonClick(); });
            }
        }

        /// <summary>
        /// Rebuilds the spawn list for the current team and keeps the previous spawn point only if
        /// an objective with the same name is still on it. For example, if the player had "Bridge"
        /// selected and the team still holds "Bridge", that button is highlighted and the selection
        /// kept; otherwise the selection is cleared and the first objective is chosen.
        /// </summary>
        public void PopulateSpawnButtons()
        {
            bool isPreviouslySelectedSpawnPointStillOnTeam = false;
            // Runs on the buttons currently under the panel; when called from UpdateObjectives,
            // these are the old ones already queued for destruction.
            ResetSpawnButtonHighlights();
            GameObject contentPanel = spawnScrollPanel.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            BotContainerController botContainerController = botContainer.GetComponent<BotContainerController>();
            int numberOfSpawnButtons = (currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0Objectives.Count : botContainerController.team1Objectives.Count;

            GameObject firstButton = null;
            for (int i = 0; i < numberOfSpawnButtons; i++)
            {
                Button button = Instantiate(classButtonTemplate);
                button.transform.SetParent(contentPanel.transform, false);

                button.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = ((currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0Objectives : botContainerController.team1Objectives)[i].objectiveName;
                button.gameObject.GetComponentInChildren<TextMeshProUGUI>().alignment = TextAlignmentOptions.Center;
                button.gameObject.name = ((currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0Objectives : botContainerController.team1Objectives)[i].objectiveName;
                button.onClick.AddListener(() => { OnSpawnPointButtonClick(true); });

                // Matching is by display name, so two objectives with the same objectiveName
                // cannot be told apart here.
                if (currentlySelectedSpawnPoint != null && button.GetComponentInChildren<TextMeshProUGUI>().text == currentlySelectedSpawnPoint.gameObject.GetComponent<BasicObjective>().objectiveName)
                {
                    isPreviouslySelectedSpawnPointStillOnTeam = true;
                    button.GetComponent<Image>().sprite = highlightedButtonImage;
                }
                if (i == 0)
                {
                    firstButton = button.gameObject;
                }
            }

            if(isPreviouslySelectedSpawnPointStillOnTeam == false)
            {
                currentlySelectedSpawnPoint = null;
            }

            //Always default working selected spawn point
            if (currentlySelectedSpawnPoint == null && ((currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0Objectives : botContainerController.team1Objectives).Count > 0)
            {
                cam.GetComponent<vThirdPersonCamera>().SetMainTarget(((currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0Objectives : botContainerController.team1Objectives)[0].cameraPivot.transform, false);
            }

            SelectSpawnPointIfNoneSelected(firstButton);
        }

        /// <summary>
        /// Relies on the clicked button being the EventSystem's current selection. Its label text
        /// is the objective name used for the lookup; slerpCamera is true for real clicks and false
        /// for the automatic first selection.
        /// </summary>
        void OnSpawnPointButtonClick(bool slerpCamera)
        {
            ResetSpawnButtonHighlights();
            GameObject selectedSpawnButton = EventSystem.current.currentSelectedGameObject;           
            
            if (selectedSpawnButton != null)
            {
                selectedSpawnButton.GetComponent<Image>().sprite = highlightedButtonImage;
                SetCurrentlySelectedSpawnPoint(selectedSpawnButton.GetComponentInChildren<TextMeshProUGUI>().text, slerpCamera);
            }
        }

        /// <summary>
        /// Linear search over the current team's objectives by name without breaking, so with
        /// duplicate names the last match wins; with no match, the selection and camera are left
        /// unchanged.
        /// </summary>
        private void SetCurrentlySelectedSpawnPoint(string spawnPointName, bool slerpCamera)
        {
            BotContainerController botContainerController = botContainer.GetComponent<BotContainerController>();
            for (int i = 0; i < ((currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0Objectives.Count : botContainerController.team1Objectives.Count); i++)
            {
                if (((currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0Objectives : botContainerController.team1Objectives)[i].objectiveName == spawnPointName)
                {
                    currentlySelectedSpawnPoint = ((currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0Objectives : botContainerController.team1Objectives)[i].transform;
                    // Camera focus and the airborne flag are updated together with the selection,
                    // so the preview and the spawn behaviour stay consistent.
                    cam.GetComponent<vThirdPersonCamera>().SetMainTarget(currentlySelectedSpawnPoint.gameObject.GetComponent<BasicObjective>().cameraPivot.transform, slerpCamera);

                    isAirborneSpawn = currentlySelectedSpawnPoint.gameObject.GetComponent<BasicObjective>().airborne;
                }
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so childCount stays constant during this
        /// loop and indexing by i is stable. The new buttons are added alongside the dying ones in
        /// the same frame.
        /// </summary>
        public void UpdateObjectives(bool updateDeployButtonFill)
        {
            GameObject contentPanel = spawnScrollPanel.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            for (int i = 0; i < contentPanel.transform.childCount; i++)
            {
                Button spawnButton = contentPanel.transform.GetChild(i).gameObject.GetComponent<Button>();
                Destroy(spawnButton.gameObject);
            }

            //Re-populate spawn buttons
            PopulateSpawnButtons();
            if (updateDeployButtonFill)
            {
                // Only team changes restart the fill from the bot container's timer; message
                // updates pass false so they do not reset it.
                StartCoroutine(UpdateDeployButtonFill());
            }
        }

        /// <summary>
        /// Same deferred-destroy rebuild as UpdateObjectives, but for the class list; the class
        /// selection is not rechecked here.
        /// </summary>
        public void UpdateClasses()
        {
            GameObject contentPanel = classScrollPanel.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            for (int i = 0; i < contentPanel.transform.childCount; i++)
            {
                Button classButton = contentPanel.transform.GetChild(i).gameObject.GetComponent<Button>();
                Destroy(classButton.gameObject);
            }

            //Re-populate new prefabs
            PopulateClassButtons();
        }

        /// <summary>
        /// Turns a freshly spawned bot prefab into the player by enabling input and fall damage and
        /// disabling navigation and bot AI. It then wires the HUD, camera firespot and crosshair,
        /// applies the match options, and finally initializes command input after everything else
        /// is set.
        /// </summary>
        public void ConvertBotPrefabToPlayer(GameObject bot)
        {
            vThirdPersonInput vInput = bot.GetComponent<vThirdPersonInput>();
            vInput.enabled = true;
            bot.GetComponent<NavMeshAgent>().enabled = false;
            bot.GetComponent<BasicBotController>().enabled = false;
            bot.GetComponent<vThirdPersonFallDamage>().enabled = true;

            vThirdPersonController controller = bot.GetComponent<vThirdPersonController>();
            controller.SetAllWeaponsIsPlayer(true);
            controller.basicPlayerUI = playerUIOverlay.GetComponent<BasicPlayerUI>();
            controller.basicPlayerUI.UpdateAmmoValues(controller.basicShoot.currentAmmo, controller.basicShoot.ammoReserve);
            controller.basicPlayerUI.UpdateHealthValues(controller.currentHealth, controller.originalHealth, false, false);
            controller.basicPlayerUI.SetSpecialAbilityIcon(controller.specialAbility.abilityHolder.getSprite());
            controller.basicPlayerUI.SetGrenadeIcon(controller.grenadePrefab.GetComponent<BasicGrenade>().icon);
            controller.basicWeaponContainer.SetBasicPlayerUI(controller.basicPlayerUI);
            // Called with false for both flags on the player's own colliders; what these flags do
            // is defined by the controller.
            controller.SetActiveOnAllColliders(bot, false, false);

            controller.SetWeaponFirespot(cameraFirespot);
            controller.Set3DCrosshair(cam.GetComponentInChildren<MeshRenderer>().gameObject.transform);
            controller.EnableCasingsOnWeapons();

            SetSpecialAbilityDelay(controller);
            controller.ResetSpecialAbility();

            //Set controller options
            controller.damageMultiplier = damageMultiplier;
            controller.friendlyFire = friendlyFire;
            // Spawn protection: with Time.time at 50 and spawnProtectionDelay at 3, the player
            // cannot be hurt before 53.
            controller.nextTimeToHurt = Time.time + botContainer.GetComponent<BotContainerController>().spawnProtectionDelay;
            controller.displayName = playerName;
            controller.GetComponent<BasicBotStats>().displayName = controller.displayName;
            controller.SetSkinnedMeshRenderersUpdateWhenOffscreen(true);
            controller.gameObject.AddComponent<vThirdPersonDespawnWeaponsForPlayer>();

            //Inject Inputs to player UI
            playerUIOverlay.GetComponent<BasicPlayerUI>().InjectInputReference(vInput);

            //Swap cameraState if player was using first person
            vThirdPersonCamera vCam = cam.GetComponent<vThirdPersonCamera>();
            // Restores first-person view if the player had it before dying.
            vCam.SetFPS(vCam.wasPlayerUsingFirstPerson, controller, true);

            bot.GetComponent<vThirdPersonCommandInput>().Initialize();
        }

        /// <summary>
        /// Keeps the prefab's own delay when the team's special ability option is on, and sets it
        /// to Infinity otherwise so it never becomes ready. Team 0 is checked explicitly and every
        /// other team value uses the team1 option.
        /// </summary>
        void SetSpecialAbilityDelay(vThirdPersonController cc)
        {
            if (cc.Team == 0)
            {
                cc.specialAbilityDelay = (team0UseSpecialAbility) ? cc.specialAbilityDelay : Mathf.Infinity;
            }
            else
            {
                cc.specialAbilityDelay = (team1UseSpecialAbility) ? cc.specialAbilityDelay : Mathf.Infinity;
            }
        }
        

        /// <summary>
        /// Every class button is reset to the plain sprite before the clicked one is highlighted,
        /// so only one class appears selected.
        /// </summary>
        public void OnClassButtonClick()
        {
            ResetClassButtonHighlights();
            GameObject selectedClassButton = EventSystem.current.currentSelectedGameObject;
            

            selectedClassButton.GetComponent<Image>().sprite = highlightedButtonImage;
            SetCurrentlySelectedPrefab(selectedClassButton.name);
        }

        public void OnDeployButtonClick()
        {
            // player's first spawn is free // easier to set this before actual spawn happens
            // so it will be at this point of time also true when player wants to spawn in team with 0 tickets 
            bool freeSpawn = botContainer.GetComponent<BotContainerController>().gameMode.GetIsPlayerFirstSpawn();
            // The warning is shown even though deploy is then refused by the guard below; a free
            // first spawn skips both.
            if (!freeSpawn)
            {
                if (isTeamTicketZero())
                {
                    UpdateObjectiveForSeconds("No More Reinforcements! Cannot Redeploy!", 5.0f);
                }
            }

            // Deploy requires a class, a spawn point, an elapsed respawn timer and either tickets
            // left or a free first spawn; failing any one leaves the screen open with nothing
            // spawned.
            if (currentlySelectedPrefab == null || currentlySelectedSpawnPoint == null || Time.time < timeToNextRespawn || (isTeamTicketZero() && !freeSpawn))
                return;

            // The exact position and rotation come from one of the objective's random spawn
            // transforms, not from the objective itself.
            Transform spawnLocation = currentlySelectedSpawnPoint.gameObject.GetComponent<BasicObjective>().GetRandomSpawn();

            if (newPlayer != null)
                previousPlayer = newPlayer;

            // Parented under the bot container like the bots, at the chosen spawn transform.
            newPlayer = Instantiate(currentlySelectedPrefab, spawnLocation.position, spawnLocation.rotation, botContainer.transform);

            previousPlayer = newPlayer;

            // The game mode is notified before conversion, while newPlayer is still set up as a
            // bot.
            botContainer.GetComponent<BotContainerController>().gameMode.SpawnPlayerUsingRespawnUI(this);

            //Allow player with appropriate type to deploy parachute on contact with the ground
            if (isAirborneSpawn)
            {
                newPlayer.GetComponent<vThirdPersonController>().DeployParachute();
            }

            playerUIOverlay.SetActive(true);
            // Hiding this screen stops its message and fill coroutines; the rest of this method
            // still runs to the end.
            gameObject.SetActive(false);


            ConvertBotPrefabToPlayer(newPlayer);

        }

        /// <summary>
        /// Only an exact zero counts as out of tickets for the current team.
        /// </summary>
        private bool isTeamTicketZero()
        {
            if(currentTeam == OwnerEnum.Owner.ALLIED && botContainer.GetComponent<BotContainerController>().team0TicketCount == 0)
            {
                return true;
            }
            else if(currentTeam == OwnerEnum.Owner.AXIS && botContainer.GetComponent<BotContainerController>().team1TicketCount == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the class by the clicked button's name, then fills the traits, weapon and
        /// ability panels from that prefab. With duplicate names the last match wins; with no match
        /// the previous selection is kept.
        /// </summary>
        public void SetCurrentlySelectedPrefab(string prefabName)
        {
            for(int i =0; i < ((currentTeam == OwnerEnum.Owner.ALLIED) ? team0Prefabs.Count : team1Prefabs.Count); i++)
            {
                if(((currentTeam == OwnerEnum.Owner.ALLIED) ? team0Prefabs : team1Prefabs)[i].name == prefabName)
                {
                    currentlySelectedPrefab = ((currentTeam == OwnerEnum.Owner.ALLIED) ? team0Prefabs : team1Prefabs)[i];
                    SetSoldierTraitsText(currentlySelectedPrefab);
                    SetWeaponAndEquipmentText(currentlySelectedPrefab);
                    SetSpecialAbilityText(currentlySelectedPrefab);
                    Debug.Log("Selected class is " + currentlySelectedPrefab.name);
                }
            }
        }

        /// <summary>
        /// Shows the prefab's configured values: originalHealth as health and strafeRunningSpeed as
        /// speed.
        /// </summary>
        void SetSoldierTraitsText(GameObject currentlySelectedPrefab)
        {
            vThirdPersonController vThirdPersonController = currentlySelectedPrefab.GetComponent<vThirdPersonController>();
            healthText.text = "Health: " + vThirdPersonController.originalHealth.ToString();
            speedText.text = "Speed: " + vThirdPersonController.strafeRunningSpeed.ToString();
        }

        /// <summary>
        /// Expects at least one weapon; weapons[0] is the primary and weapons[1] the secondary, and
        /// any further weapons are not shown. Accuracy is shown as 100 minus standingAccuracy times
        /// 1000, so 0.02 becomes 80.
        /// </summary>
        void SetWeaponAndEquipmentText(GameObject currentlySelectedPrefab)
        {
            List<GameObject> weapons = currentlySelectedPrefab.GetComponentInChildren<vThirdPersonController>().weapons;
            primaryWeaponText.text = "Primary: " + weapons[0].GetComponent<BasicShoot>().weaponName;

            // Tank shells show the rocket's tankDamage as is, without damageMultiplier; other
            // weapons show damage times the multiplier rounded by "n0", so 25 times 1.5 shows as
            // 38.
            if (weapons[0].GetComponent<BasicShoot>().weaponType != SpecialAbilityEnum.WeaponType.TANK_SHELL)
            {  
                SetImageTransparency(primaryWeaponImage, 255.0f);
                primaryWeaponImage.sprite = weapons[0].GetComponent<BasicShoot>().icon;

                primaryWeaponDmgText.text = "Damage: " + (weapons[0].GetComponent<BasicShoot>().damage * damageMultiplier).ToString("n0");
                primaryWeaponCapText.text = "Capacity: " + weapons[0].GetComponent<BasicShoot>().capacity;
                primaryWeaponAccText.text = "Accuracy: " + (100.0f - (weapons[0].GetComponent<BasicShoot>().standingAccuracy * 1000.0f));
            }
            else
            {
                SetImageTransparency(primaryWeaponImage, 255.0f);
                primaryWeaponImage.sprite = weapons[0].GetComponent<BasicShoot>().icon;
                
                primaryWeaponDmgText.text = "Damage: " + weapons[0].GetComponent<BasicShoot>().rocketPrefab.GetComponent<BasicRocket>().tankDamage;
                primaryWeaponCapText.text = "Capacity: " + weapons[0].GetComponent<BasicShoot>().capacity;
                primaryWeaponAccText.text = "Accuracy: " + (100.0f - (weapons[0].GetComponent<BasicShoot>().standingAccuracy * 1000.0f));

            }
            
            if(weapons.Count > 1)
            {
                SetImageTransparency(secondaryWeaponImage, 255.0f);
                secondaryWeaponImage.sprite = weapons[1].GetComponent<BasicShoot>().icon;
                secondaryWeaponText.text = "Secondary: " + weapons[1].GetComponent<BasicShoot>().weaponName;
                secondaryWeaponDmgText.text = "Damage: " + (weapons[1].GetComponent<BasicShoot>().damage * damageMultiplier).ToString("n0");
                secondaryWeaponCapText.text = "Capacity: " + weapons[1].GetComponent<BasicShoot>().capacity;
                secondaryWeaponAccText.text = "Accuracy: " + (100.0f - (weapons[1].GetComponent<BasicShoot>().standingAccuracy * 1000.0f));
            }
            else
            {
                // With no secondary weapon, its icon is hidden and its labels are left as bare
                // prefixes.
                SetImageTransparency(secondaryWeaponImage, 0.0f);
                secondaryWeaponImage.sprite = null;
                secondaryWeaponText.text = "Secondary: None";
                secondaryWeaponDmgText.text = "Damage: ";
                secondaryWeaponCapText.text = "Capacity: ";
                secondaryWeaponAccText.text = "Accuracy: ";
            }

            // Equipment is shown as the grenade prefab's object name, and its icon comes from the
            // BasicGrenade on that prefab.
            equipmentText.text = "Equipment: " + currentlySelectedPrefab.GetComponentInChildren<vThirdPersonController>().grenadePrefab.name;
            specialAbilityImage.sprite = currentlySelectedPrefab.GetComponentInChildren<BasicSpecialAbility>().abilityHolder.getSprite();
            explosiveImage.sprite = currentlySelectedPrefab.GetComponentInChildren<vThirdPersonController>().grenadePrefab.GetComponent<BasicGrenade>().icon;

            SetImageTransparency(explosiveImage, 255.0f);
            SetImageTransparency(specialAbilityImage, 255.0f);
        }

        /// <summary>
        /// Appends a display label for each known ability type to the prefix; a type not listed
        /// here leaves only "Special Ability: ".
        /// </summary>
        void SetSpecialAbilityText(GameObject currentlySelectedPrefab)
        {
            BasicSpecialAbility basicSpecialAbility = currentlySelectedPrefab.GetComponent<BasicSpecialAbility>();
            

            specialAbilityText.text = "Special Ability: ";
            if (basicSpecialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.AMMO_BOX)
                specialAbilityText.text += "Ammo Box";
            if (basicSpecialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.MEDKIT)
                specialAbilityText.text += "Medical Bag";
            if (basicSpecialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.STRAFING_RUN)
                specialAbilityText.text += "Strafing Run";
            if (basicSpecialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.BOMBING_RUN)
                specialAbilityText.text += "Bombing Run";
            if (basicSpecialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.FIRST_AID)
                specialAbilityText.text += "Personal First Aid Kit";
            if (basicSpecialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.MORTAR_STRIKE)
                specialAbilityText.text += "Mortar Strike";
            if (basicSpecialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.KAMAKAZI)
                specialAbilityText.text += "Kamikaze";
            if (basicSpecialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.DEPLOYABLE_SANDBAGS)
                specialAbilityText.text += "Deployable Sandbags";
            if (basicSpecialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.V2_ROCKET)
                specialAbilityText.text += "V2 Rocket Strike";
        }

        /// <summary>
        /// Returns the class panel to its empty state after a team switch: icons cleared and
        /// hidden, and each label reduced to its prefix.
        /// </summary>
        private void ResetWeaponAndEquipmentText()
        {
            primaryWeaponImage.sprite = null;
            secondaryWeaponImage.sprite = null;

            SetImageTransparency(primaryWeaponImage, 0.0f);
            SetImageTransparency(secondaryWeaponImage, 0.0f);
            SetImageTransparency(explosiveImage, 0.0f);
            SetImageTransparency(specialAbilityImage, 0.0f);

            primaryWeaponText.text = "Primary: ";
            secondaryWeaponText.text = "Secondary: ";
            equipmentText.text = "Equipment: ";
            specialAbilityText.text = "Special Ability: ";


            primaryWeaponDmgText.text = "Damage: ";
            primaryWeaponCapText.text = "Capacity: ";
            primaryWeaponAccText.text = "Accuracy: ";
            secondaryWeaponDmgText.text = "Damage: ";
            secondaryWeaponCapText.text = "Capacity: ";
            secondaryWeaponAccText.text = "Accuracy: ";
        }

        private void ResetSoldierTraitText()
        {
            healthText.text = "Health: ";
            speedText.text = "Speed: ";
        }

        /// <summary>
        /// Reads the team's respawn deadline and delay from the bot container and fills the deploy
        /// button as time passes. For example, with a delay of 10 and a deadline of 110, at time
        /// 104 the fill is 1 - 6/10 = 0.4. The loop ends once the deadline passes.
        /// </summary>
        public IEnumerator UpdateDeployButtonFill()
        {
            BotContainerController botContainerController = botContainer.GetComponent<BotContainerController>();
            timeToNextRespawn = (currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.timeToNextTeam0Respawn : botContainerController.timeToNextTeam1Respawn;
            float respawnDelay = (currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0RespawnDelay : botContainerController.team1RespawnDelay;
            while (Time.time < timeToNextRespawn)
            {
                float difference = timeToNextRespawn - Time.time;
                deployButton.GetComponent<Image>().fillAmount = 1.0f - (difference / respawnDelay);
                // Waits one physics step between updates.
                yield return new WaitForFixedUpdate();
            }
        }

        /// <summary>
        /// Same fill as UpdateDeployButtonFill, but it keeps the stored deadline instead of reading
        /// a new one, so reopening the screen resumes where the timer stands.
        /// </summary>
        public IEnumerator ContinueDeployButtonFill()
        {
            BotContainerController botContainerController = botContainer.GetComponent<BotContainerController>();
            float respawnDelay = (currentTeam == OwnerEnum.Owner.ALLIED) ? botContainerController.team0RespawnDelay : botContainerController.team1RespawnDelay;
            while (Time.time < timeToNextRespawn)
            {
                float difference = timeToNextRespawn - Time.time;               
                deployButton.GetComponent<Image>().fillAmount = 1.0f - (difference / respawnDelay);
                yield return new WaitForFixedUpdate();
            }
        }

        public void ResetClassButtonHighlights()
        {
            GameObject contentPanel = classScrollPanel.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            for (int i = 0; i < contentPanel.transform.childCount; i++)
            {
                Button classButton = contentPanel.transform.GetChild(i).gameObject.GetComponent<Button>();
                classButton.GetComponent<Image>().sprite = originalButtonImage;
            }
        }

        public void ResetSpawnButtonHighlights()
        {
            GameObject contentPanel = spawnScrollPanel.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
            for (int i = 0; i < contentPanel.transform.childCount; i++)
            {
                Button spawnButton = contentPanel.transform.GetChild(i).gameObject.GetComponent<Button>();
                spawnButton.GetComponent<Image>().sprite = originalButtonImage;
            }
        }

        /// <summary>
        /// Formats each team as "current|max", for example "150|200".
        /// </summary>
        public void UpdateTicketCounts(int team0TicketCount, int team1TicketCount, int team0MaxTicketCount, int team1MaxTicketCount)
        {
            team0TicketCountText.text = team0TicketCount.ToString() + "|" + team0MaxTicketCount.ToString();
            team1TicketCountText.text = team1TicketCount.ToString() + "|" + team1MaxTicketCount.ToString();
        }

        /// <summary>
        /// The message waits its turn behind earlier ones. The spawn list is also rebuilt, but the
        /// deploy fill is not restarted.
        /// </summary>
        public void UpdateObjectiveForSeconds(string message, float seconds)
        {
            objectiveTextQueue.Enqueue(message);
            objectiveTextTimerQueue.Enqueue(seconds);
            UpdateObjectives(false);
        }

        /// <summary>
        /// Spawns the spectate camera at the main camera's pose, gives it a reference to this UI,
        /// and hides this screen.
        /// </summary>
        public void OnSpectateButtonClick()
        {
            GameObject spectateCam = GameObject.Instantiate(spectateCameraPrefab, cam.transform.position, cam.transform.rotation);
            spectateCam.GetComponent<SpectateCamera>().InitializeCameraOrb(this);
            gameObject.SetActive(false);

        }

        /// <summary>
        /// Clears any leftover messages on each restart. It then shows each queued message for its
        /// paired duration and blanks the text while waiting for the next one. It never ends on its
        /// own and stops only when this object is deactivated.
        /// </summary>
        IEnumerator EvaluateObjectiveQueue()
        {
            objectiveTextQueue.Clear();
            objectiveTextTimerQueue.Clear();
            while (true)
            {
                if (objectiveTextQueue.Count > 0)
                {
                    objectiveText.text = objectiveTextQueue.Dequeue();                       
                    yield return new WaitForSeconds(objectiveTextTimerQueue.Dequeue() );
                }
                else
                {
                    objectiveText.text = string.Empty;
                    yield return new WaitUntil(() => objectiveTextQueue.Count > 0);
                }
            }
        }

        /// <summary>
        /// Keeps the image's RGB and replaces only the alpha channel with the given value.
        /// </summary>
        void SetImageTransparency(Image image, float transparency)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, transparency);
        }

    }
}
