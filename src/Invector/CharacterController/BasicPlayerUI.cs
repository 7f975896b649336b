/*
 * Drives the player's HUD. A game mode calls StartPlayerUIFromGameMode once; it reads display
 * settings from PlayerPrefs, finds the respawn canvas and the third-person camera, and takes flag
 * sprites from a parent UIRoot. It then builds one screen-space icon for each objective, health
 * crate and vehicle depot. In every LateUpdate, each tracked world object is projected through the
 * current camera, and its icon is hidden, moved, scaled and faded. Other scripts push values in
 * through public setters and through coroutines that animate cooldowns, reload, hit and heal
 * overlays. Objective messages go into two matched queues, which a coroutine started in OnEnable
 * drains one message at a time.
 */
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Invector.CharacterController
{
public class BasicPlayerUI : MonoBehaviour {
    public GameModeStrategy gamemode;
    public Image reloadTimerImage;
	public Image crosshair;
    public Image scope;
    public Image objectiveStatusFill;
    public Image HealthIconFill;
	public Image HitImage;
	public Image HealthImage;
    public Image specialAbilityIconFill;
    public Image GrenadeIconFill;
	public Text GrenadeText;
	/// <summary>
	/// Starts at 20, is replaced from PlayerPrefs by LoadAllSettings or by
	/// SetObjectiveTextFontSize, and sizes the objective labels made in
	/// InitializeObjectiveIconText.
	/// </summary>
	private float objectiveTextFontSize = 20f;
	public Image commandIcon;
	public Image cameraIcon;
	/// <summary>
	/// Filled in by PopulateFlagIcons and used for objectives whose owner is NONE.
	/// </summary>
	internal Sprite neutralIcon;
    public Image team0Icon;
    public Image team1Icon;
	public TextMeshProUGUI HealthText;
	public TextMeshProUGUI AmmoText;
	public TextMeshProUGUI objectiveText;
	public TextMeshProUGUI objectiveNameText;
	public Text timer;
	public TextMeshProUGUI team0TicketCountText;
	public TextMeshProUGUI team1TicketCountText;
	public TextMeshProUGUI team0FlagCountText;
	public TextMeshProUGUI team1FlagCountText;
	public TextMeshProUGUI grenadeKeyText;
	public TextMeshProUGUI specialAbilityKeyText;
	public TextMeshProUGUI cameraText;
	public TextMeshProUGUI commandText;
	public Sprite supplyCrateIcon;
	public Sprite vehicleDepotIcon;
	public GameObject gameFeedTicker;
    public BasicScoreboardUI scoreboardUI;

    /// <summary>
    /// The draw flags below are the live on/off state that the update loops read; the
    /// DisableOrResetToLoaded methods can switch them off temporarily.
    /// </summary>
    private bool gameFeed = true;
	private bool drawObjectiveIcons = true;
	private bool drawObjectiveIconsText = true;
	private bool drawSupplyCrateIcons = true;
	private bool drawVehicleDepotIcons = true;
    /// <summary>
    /// Each fade distance is a divisor in the scale and alpha formulas, so it is expected to be
    /// non-zero.
    /// </summary>
    public float objectiveFadeDistance = 100f;
    public float supplyCrateFadeDistance = 50f;
    public float vehicleDepotIconFadeDistance = 100f;
    /// <summary>
    /// Copies of the saved PlayerPrefs values, so a draw flag that was forced off can be put back
    /// to the player's choice rather than simply to true.
    /// </summary>
    private bool loadedDrawObjectiveIcons;
    private bool loadedDrawObjectiveIcontsText;
    private bool loadedDrawSupplyCrateIcons;
    private bool loadedDrawVehicleDepotIcons;
    private bool killCam = true;
    /// <summary>
    /// Elapsed time of PlayReloadTimer, kept in a field so ForceCancelReloadTimer can end the
    /// running loop from outside.
    /// </summary>
    private float count;
    public float hitOverlayDuration = 0.5f;
    /// <summary>
    /// Counts HitWarning runs; a running overlay that sees a higher count stops, so the newest hit
    /// owns the image.
    /// </summary>
    private int warningCount;
    public int columnCount = 1;
    public int itemCount = 10;
    private GameObject RespawnUICanvas;
    private Camera tpCam;
    /// <summary>
    /// These lists are matched by index: objectiveIcons[i] and objectiveIconsText[i] follow child i
    /// of objectiveContainer, and supplyCrateIcons[i] follows supplyCrates[i], likewise for depots.
    /// </summary>
    private List<GameObject> objectiveIcons = new List<GameObject>();
	private List<GameObject> objectiveIconsText = new List<GameObject>();
	private List<GameObject> supplyCrateIcons = new List<GameObject>();
	private List<GameObject> supplyCrates = new List<GameObject>();
	private List<GameObject> vehicleDepotIcons = new List<GameObject>();
	private List<GameObject> vehicleDepots = new List<GameObject>();
    private bool wasPlayerUsingFPS;
	/// <summary>
	/// Message and duration are enqueued and dequeued together, so the two queues always stay the
	/// same length.
	/// </summary>
	private Queue<string> objectiveTextQueue = new Queue<string>();
	private Queue<float> objectiveTextTimerQueue = new Queue<float>();

	/// <summary>
	/// Must be assigned before StartPlayerUIFromGameMode and before LateUpdate runs, since both
	/// walk its children.
	/// </summary>
	internal ObjectiveContainer objectiveContainer;
	private vThirdPersonInput playerInput;

    /// <summary>
    /// The order matters: settings load first so the font size and draw flags exist before icons
    /// are built; the camera is found before LateUpdate projects anything; flag sprites are read
    /// before objective icons copy them.
    /// </summary>
    public void StartPlayerUIFromGameMode()
    {
		// Load Settings Section
		LoadAllSettings ();

		// Start Game Section
	    InitializeGameObjects();
		PopulateFlagIcons();
		HUDInitialization ();
		InitializeObjectiveIcons ();
		InitializeObjectiveIconText ();
		InitializeSupplyCrateIcons ();
		InitializeVehicleDepotIcons ();
		SetGameFeed (gameFeed);
    }

    /// <summary>
    /// Running in LateUpdate means icons are projected after this frame's Update movement has
    /// placed the objects and camera.
    /// </summary>
    private void LateUpdate()
    {
		UpdateInputLoop ();
        UpdateObjectiveIcons();
		UpdateObjectiveIconText ();
		UpdateSupplyCrateIcons ();
		UpdateVehicleDepotIcons ();
    }

	private void UpdateInputLoop() {
		ScoreboardInput ();
	}

	/// <summary>
	/// While Tab is held, EnableAndGenerateScoreboard is called every frame; on release the panel
	/// is hidden only if it is showing.
	/// </summary>
	private void ScoreboardInput() {
		var key = KeyCode.Tab;
		if (Input.GetKey(key)) {
			scoreboardUI.EnableAndGenerateScoreboard (this);
		} else {
			// If we have released Tab after displaying the scoreboard disable the UI
			if (scoreboardUI.scoreboardPanel.activeSelf) {
				scoreboardUI.DisableScoreboard ();
			}
		}
	}

	private void SetGameFeed(bool value){
		gameFeedTicker.SetActive (value);
	}

	/// <summary>
	/// Only crates present in the scene at this call are tracked, and each icon is parented under
	/// this HUD object.
	/// </summary>
	private void InitializeSupplyCrateIcons(){

		var crates = GameObject.FindObjectsOfType<BasicHealthCrate> ();

		foreach (var crate in crates) {
			var crateIcon = new GameObject ("Supply Crate Icon");
			crateIcon.transform.parent = this.gameObject.transform;

			crateIcon.AddComponent<Image> ().sprite = supplyCrateIcon;

			supplyCrateIcons.Add (crateIcon);
			supplyCrates.Add (crate.gameObject);
		}
	}

	private void InitializeVehicleDepotIcons() {

		var depots = GameObject.FindObjectsOfType<VehicleDepot>();

		foreach (var depot in depots) {
			var depotIcon = new GameObject ("Vehicle Depot Icon");
			depotIcon.transform.parent = this.gameObject.transform;

			depotIcon.AddComponent<Image>().sprite = vehicleDepotIcon;

			vehicleDepotIcons.Add (depotIcon);
			vehicleDepots.Add (depot.gameObject);
		}

	}

	/// <summary>
	/// Both a BasicRespawnUI and a vThirdPersonCamera with a Camera must exist in the scene, or the
	/// member access on the null search result throws.
	/// </summary>
	private void InitializeGameObjects() {
		RespawnUICanvas = GameObject.FindObjectOfType<BasicRespawnUI>().gameObject;
        tpCam = GameObject.FindObjectOfType<vThirdPersonCamera>().GetComponent<Camera>();
	}

	/// <summary>
	/// Requires a UIRoot on this object or one of its ancestors.
	/// </summary>
	private void PopulateFlagIcons() {
		// Get Flag Icons
		neutralIcon = GetComponentInParent<UIRoot>().getNeutralFlagSprite ();
        team0Icon.sprite = GetComponentInParent<UIRoot>().getTeam0FlagSprite();
        team1Icon.sprite = GetComponentInParent<UIRoot>().getTeam1FlagSprite();
	}

    /// <summary>
    /// Every enable restarts the queue coroutine, which clears both queues, so messages queued
    /// while the HUD was disabled are dropped.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(EvaluateObjectiveQueue());
		ResetOverlays ();
    }

	// On respawn or if player is interrupted during respawning
	private void ResetOverlays() {
		HitImage.enabled = false;
		HealthImage.enabled = false;
	}

    /// <summary>
    /// Re-applies settings after they change; because LoadAllSettings resets the draw flags from
    /// PlayerPrefs, any flag forced off by a DisableOrResetToLoaded call is turned back to the
    /// saved value.
    /// </summary>
    public void LoadVisualSettings() {
		LoadAllSettings ();
		SetObjectiveTextFontSize (objectiveTextFontSize);
		SetGameFeed (gameFeed);
		UpdateKeyTexts ();
    }

	private void LoadAllSettings() {
		// A stored 1 means on, any other stored value means off, and a missing key defaults to on.
		killCam = PlayerPrefs.GetInt("killcam", 1) == 1 ? true : false;
		gameFeed = PlayerPrefs.GetInt("gameFeed", 1) == 1 ? true : false;
		drawObjectiveIcons = PlayerPrefs.GetInt("drawObjectiveIcons", 1) == 1 ? true : false;
		drawObjectiveIconsText = PlayerPrefs.GetInt("drawObjectiveIconsText", 1) == 1 ? true : false;
		drawSupplyCrateIcons = PlayerPrefs.GetInt("drawSupplyCrateIcons", 1) == 1 ? true : false;
		drawVehicleDepotIcons = PlayerPrefs.GetInt("drawVehicleDepotIcons", 1) == 1 ? true : false;

		loadedDrawObjectiveIcons = drawObjectiveIcons;
		loadedDrawObjectiveIcontsText = drawObjectiveIconsText;
		loadedDrawSupplyCrateIcons = drawSupplyCrateIcons;
		loadedDrawVehicleDepotIcons = drawVehicleDepotIcons;

		objectiveTextFontSize = PlayerPrefs.GetFloat ("objectiveTextFontSize", 20f);
	}

    private void HUDInitialization()
    {
        objectiveText.text = string.Empty;

		HealthImage.enabled = false;
		HitImage.enabled = false;
		scope.enabled = false;
		reloadTimerImage.enabled = false;
    }

    // Initial instantiation of icons which hold their components
    private void InitializeObjectiveIcons()
    {
        for (int i = 0; i < objectiveContainer.transform.childCount; i++)
        {
            var objective = objectiveContainer.transform.GetChild(i).gameObject.GetComponent<BasicObjective>();

            // Create a GameObject
            var iconObject = new GameObject("Objective Icon");
            iconObject.transform.parent = this.gameObject.transform;

            // Populate the image with the proper sprite based on starting owner
            if (objective.owner == OwnerEnum.Owner.NONE)
            {
                iconObject.AddComponent<Image>().sprite = neutralIcon;
            }

            if (objective.owner == OwnerEnum.Owner.ALLIED)
            {
                iconObject.AddComponent<Image>().sprite = team0Icon.sprite;
            }

            if (objective.owner == OwnerEnum.Owner.AXIS)
            {
                iconObject.AddComponent<Image>().sprite = team1Icon.sprite;
            }

            objectiveIcons.Add(iconObject);
        }
    }

	/// <summary>
	/// Labels borrow HealthText's font so they match the rest of the HUD, and they are created in
	/// the same child order as the icons.
	/// </summary>
	private void InitializeObjectiveIconText() {
		for (int i = 0; i < objectiveContainer.transform.childCount; i++) {
			var objective = objectiveContainer.transform.GetChild (i).gameObject.GetComponent<BasicObjective> ();

			// Create a GameObject
			var iconObject = new GameObject ("Objective Icon Text");
			iconObject.transform.parent = this.gameObject.transform;

			iconObject.AddComponent<TextMeshProUGUI>().text = objective.objectiveName;
			iconObject.GetComponent<TextMeshProUGUI> ().font = HealthText.font;
			iconObject.GetComponent<TextMeshProUGUI> ().fontSize = objectiveTextFontSize;
			iconObject.GetComponent<TextMeshProUGUI> ().alignment = TextAlignmentOptions.Center;

			objectiveIconsText.Add (iconObject);
		}
	}

	/// <summary>
	/// pos.z is the depth in front of the camera in world units; z &lt;= 0 means the depot is
	/// behind the camera, so the icon is hidden. With a distance of 100, z = 70 gives ratio 0.3, so
	/// scale 0.3 and alpha 0.3; z = 20 gives 0.8, capped to scale 0.5 with alpha 0.8; beyond 100
	/// the alpha is 0 even though the icon stays enabled.
	/// </summary>
	private void UpdateVehicleDepotIcons() {
		for (int i = 0; i < vehicleDepots.Count; i++) {
			Vector3 originalPos = vehicleDepots [i].transform.position;

			Vector3 pos = tpCam.WorldToScreenPoint (originalPos);

			var hudIcon = vehicleDepotIcons [i].GetComponent<Image> ();

			// Remove everything besides the icon if off screen or not to have to draw
			if (pos.z <= 0 || !drawVehicleDepotIcons) {
				hudIcon.enabled = false;
			} else {
				hudIcon.enabled = true;
			}
			// Position is updated even while the icon is hidden.
			hudIcon.rectTransform.position = new Vector2 (pos.x, pos.y);

			float scale = Mathf.Clamp((vehicleDepotIconFadeDistance - pos.z) / vehicleDepotIconFadeDistance, 0.2f, 0.5f);
			hudIcon.rectTransform.localScale = new Vector3 (scale, scale, scale);

			hudIcon.color = new Color(1,1,1, Mathf.Clamp((vehicleDepotIconFadeDistance - pos.z) / vehicleDepotIconFadeDistance, 0f, 1f));
		}
	}

	/// <summary>
	/// Same projection as the depots, with the shorter crate distance: at 50, z = 40 gives ratio
	/// 0.2 for both scale and alpha, and z = 10 gives 0.8, so scale 0.5 and alpha 0.8.
	/// </summary>
	private void UpdateSupplyCrateIcons() {
		for (int i = 0; i < supplyCrates.Count; i++) {
			Vector3 originalPos = supplyCrates [i].transform.position;

			Vector3 pos = tpCam.WorldToScreenPoint (originalPos);

			var hudIcon = supplyCrateIcons [i].GetComponent<Image> ();

			// Remove everything besides the icon if off screen or not to have to draw
			if (pos.z <= 0 || !drawSupplyCrateIcons) {
				hudIcon.enabled = false;
			} else {
				hudIcon.enabled = true;
			}
			hudIcon.rectTransform.position = new Vector2 (pos.x, pos.y);

				float scale = Mathf.Clamp((supplyCrateFadeDistance - pos.z) / supplyCrateFadeDistance, 0.2f, 0.5f);
				hudIcon.rectTransform.localScale = new Vector3 (scale, scale, scale);

			hudIcon.color = new Color(1,1,1, Mathf.Clamp((supplyCrateFadeDistance - pos.z) / supplyCrateFadeDistance, 0f, 1f));
		}
	}

    /// <summary>
    /// The sprite is recomputed from the owner every frame, so a capture shows at once. Hidden
    /// icons skip positioning through continue. Alpha has a floor of 0.5, so with a distance of
    /// 100, z = 200 gives a ratio of -1 but alpha 0.5.
    /// </summary>
    public void UpdateObjectiveIcons()
    {
        for (int i = 0; i < objectiveContainer.transform.childCount; i++)
        {
            // The icon follows the objective's iconAnchor rather than the objective root.
            Vector3 originalPos = objectiveContainer.transform.GetChild(i).gameObject.GetComponent<BasicObjective>().iconAnchor.transform.position;

            Vector3 pos = tpCam.WorldToScreenPoint(originalPos);

            var hudIcon = objectiveIcons[i].GetComponent<Image>();

            var objective = objectiveContainer.transform.GetChild(i).gameObject.GetComponent<BasicObjective>();

            // Redraw the icon if the owner is different
            if (objective.owner == OwnerEnum.Owner.NONE)
            {
                hudIcon.sprite = neutralIcon;
            }

            if (objective.owner == OwnerEnum.Owner.ALLIED)
            {
                hudIcon.sprite = team0Icon.sprite;
            }

            if (objective.owner == OwnerEnum.Owner.AXIS)
            {
                hudIcon.sprite = team1Icon.sprite;
            }



            // Remove everything besides the icon if off screen or not to have to draw
            if (pos.z <= 0 || !drawObjectiveIcons)
            {
                hudIcon.enabled = false;
                continue;
            } else {
                hudIcon.enabled = true;
            }

            // Adjust the icon poisition to respect the mouse for 2D space
            hudIcon.rectTransform.position = new Vector2(pos.x, pos.y);

            float scale = Mathf.Clamp((objectiveFadeDistance - pos.z) / objectiveFadeDistance, 0.2f, 0.5f);
            hudIcon.rectTransform.localScale = new Vector3(scale, scale, scale);

            hudIcon.color = new Color(1, 1, 1, Mathf.Clamp((objectiveFadeDistance - pos.z) / objectiveFadeDistance, 0.5f, 1f));
        }
    }

	/// <summary>
	/// Text scaling is the inverse of the icons: 1 - (D - z)/D equals z/D, so with D = 100, z = 30
	/// gives scale 0.3 and alpha 0.3. From z = 50 the scale holds at 0.5 and alpha keeps rising to
	/// 1 at z = 100, so nearby labels shrink and fade.
	/// </summary>
	private void UpdateObjectiveIconText() {
		for (int i = 0; i < objectiveContainer.transform.childCount; i++) {
			Vector3 originalPos = objectiveContainer.transform.GetChild (i).gameObject.GetComponent<BasicObjective> ().iconAnchor.transform.position;

			Vector3 pos = tpCam.WorldToScreenPoint (originalPos);

			var hudIcon = objectiveIconsText [i].GetComponent<TextMeshProUGUI> ();

			var objective = objectiveContainer.transform.GetChild (i).gameObject.GetComponent<BasicObjective> ();

			// Redraw the name
			hudIcon.text = objective.objectiveName + "\n" + (int)(Vector3.Distance(tpCam.transform.position, objective.transform.position)) + "m";

			// Remove everything besides the icon if off screen or not to have to draw
			if (pos.z <= 0 || !drawObjectiveIconsText) {
				hudIcon.enabled = false;
				continue;
			} else {
				hudIcon.enabled = true;
			}

			// Adjust the icon poisition to respect the mouse for 2D space
			hudIcon.rectTransform.position = new Vector2 (pos.x, pos.y + 45);

			float scale = Mathf.Clamp (1 - ((objectiveFadeDistance - pos.z) / objectiveFadeDistance), 0f, 0.5f);
			hudIcon.rectTransform.localScale = new Vector3 (scale, scale, scale);

			hudIcon.color = new Color (1, 1, 1, Mathf.Clamp (1 - ((objectiveFadeDistance - pos.z) / objectiveFadeDistance), 0f, 1f));
		}
	}

    /// <summary>
    /// (int) binds before /, so the division is an integer one: 125.7 becomes 125, which gives 2
    /// minutes and 5 seconds and shows "2:05". At -30.5 the minutes are 0 and the seconds -30, so
    /// "OVERTIME" is shown. At -0.5 the value truncates to 0 and shows "0:00".
    /// </summary>
    internal void UpdateTimeRemaining(float timeRemaining)
    {
        if (timer == null)
        {
            return;
        }

        //Calculate Minutes
        int minutes = (int)timeRemaining / 60;
        //Calculate Seconds
        int seconds = ((int)timeRemaining - 60 * minutes) % 60;
        //Format Seconds
        string formattedSeconds = seconds <= 9 ? "0" + seconds : seconds.ToString();

        //Output time into match timer
        timer.text = minutes.ToString() + ":" + formattedSeconds;

        if (minutes < 0 || seconds < 0) {
            timer.text = "OVERTIME";
        }
    }

    /// <summary>
    /// Passing false forces the icons off; passing true restores the player's saved setting rather
    /// than forcing them on.
    /// </summary>
    internal void DrawSupplyCrateIconsDisableOrResetToLoaded(bool value)
    {
		drawSupplyCrateIcons = value ? loadedDrawSupplyCrateIcons : false;
    }

	internal void DrawVehicleDepotIconsDisableOrResetToLoaded(bool value)
	{
		drawVehicleDepotIcons = value ? loadedDrawVehicleDepotIcons : false;
	}

    internal void DrawObjectiveIconsDisableOrResetToLoaded(bool value)
    {
		drawObjectiveIcons = value ? loadedDrawObjectiveIcons : false;
    }

	/// <summary>
	/// UpdateKeyTexts is deferred to the next frame through a coroutine rather than called here.
	/// </summary>
	internal void InjectInputReference(vThirdPersonInput vThirdPersonInput)
	{
		playerInput = vThirdPersonInput;

		StartCoroutine (ForceUpdateOfTextIconsOnNextFrame ());
	}

	IEnumerator ForceUpdateOfTextIconsOnNextFrame() {
		yield return null;
		UpdateKeyTexts ();
	}

	/// <summary>
	/// Does nothing until an input reference has been injected; each label shows the ToString of
	/// its binding.
	/// </summary>
	private void UpdateKeyTexts() {
		if (playerInput == null) {
			return;
		}
		specialAbilityKeyText.text = playerInput.specialAbilityInput.ToString();
		grenadeKeyText.text = playerInput.throwGrenadeInput.ToString();
		cameraText.text = playerInput.cameraViewInput.ToString();
		commandText.text = playerInput.commandInput.ToString();
	}

	internal void DrawObjectiveIconsTextDisableOrResetToLoaded(bool value)
	{
		drawObjectiveIconsText = value ? loadedDrawObjectiveIcontsText : false;
	}

	public void UpdateAmmoValues(int currentAmmo, int magazines)
	{
		// Ammo & Mags
		AmmoText.text = currentAmmo + " | " + magazines;
	}

	public void UpdateFlagCounts(int team0FlagCount, int team1FlagCount, int totalFlagCount)
	{
		team0FlagCountText.text = team0FlagCount + "/" + totalFlagCount;
		team1FlagCountText.text = team1FlagCount + "/" + totalFlagCount;
	}

    /// <summary>
    /// If health is above 0 but truncates to 0, as with 0.4 out of 100, the text shows "1" so a
    /// living player never reads 0; otherwise 57.9 shows as "57". The health ratio drives the fill
    /// and is passed to the hit and heal overlays.
    /// </summary>
    public void UpdateHealthValues(float currentHealth, float originalHealth, bool damageTaken, bool healing)
    {
        // Health
        if ((currentHealth / originalHealth) > 0 && ((int)currentHealth / originalHealth) == 0)
        {
            HealthText.text = 1.ToString();
        } else
        {
            HealthText.text = ((int)currentHealth).ToString();
        }

        HealthIconFill.fillAmount = (currentHealth / originalHealth);

        if (damageTaken)
        {
            StartCoroutine(HitWarning(currentHealth / originalHealth));
        }

        if (healing)
        {
            StartCoroutine(HealthAuora(currentHealth / originalHealth));
        }
    }

    /// <summary>
    /// timeToNextGrenade is the absolute Time.time at which the grenade is ready. With a delay of 4
    /// and 1 second left, the fill is 0.75. The icon is grey during the cooldown and white when it
    /// ends; if the time has already passed, the loop is skipped and the icon turns white at once.
    /// </summary>
    public IEnumerator UpdateGrenadeValues(float timeToNextGrenade, float grenadeRearmDelay)
    {
        // Grenade Cooldown
        if (GrenadeIconFill.color != Color.grey)
        {
            GrenadeIconFill.color = Color.grey;
        }

        while (Time.time < timeToNextGrenade)
        {
            if (GrenadeIconFill.color == Color.white)
            {
                GrenadeIconFill.color = Color.grey;
            }

            var grenadeTickDown = timeToNextGrenade - Time.time;

            GrenadeIconFill.fillAmount = 1f - (grenadeTickDown / grenadeRearmDelay);

            yield return new WaitForFixedUpdate();
        }

        GrenadeIconFill.color = Color.white;
    }

	/// <summary>
	/// Same cooldown animation as UpdateGrenadeValues, applied to the special ability icon.
	/// </summary>
	public IEnumerator UpdateSpecialAbilityValues(float timeToNextSpecialAbility, float specialAbilityRearmDelay)
	{
		// Special Ability Cooldown
		if (specialAbilityIconFill.color != Color.grey)
		{
			specialAbilityIconFill.color = Color.grey;
		}

		while (Time.time < timeToNextSpecialAbility)
		{
			if (specialAbilityIconFill.color == Color.white)
			{
				specialAbilityIconFill.color = Color.grey;
			}

			var specialAbilityTickDown = timeToNextSpecialAbility - Time.time;

			specialAbilityIconFill.fillAmount = 1f - (specialAbilityTickDown / specialAbilityRearmDelay);

			yield return new WaitForFixedUpdate();
		}

		specialAbilityIconFill.color = Color.white;
	}


	/// <summary>
	/// Messages are not shown immediately; EvaluateObjectiveQueue shows them in order, each for its
	/// own duration.
	/// </summary>
	public void UpdateObjectiveForSeconds(string message, float seconds)
	{
		objectiveTextQueue.Enqueue (message);
		objectiveTextTimerQueue.Enqueue (seconds);
	}

    /// <summary>
    /// Shows one message at a time for its queued duration. When the queue is empty it blanks the
    /// text and waits for the next message. If the respawn canvas is active, its objective list is
    /// also refreshed whenever a new message appears.
    /// </summary>
    private IEnumerator EvaluateObjectiveQueue()
    {
	    objectiveTextQueue.Clear ();
	    objectiveTextTimerQueue.Clear ();
	    while (true)
	    {
		    if (objectiveTextQueue.Count > 0)
		    {
				objectiveText.text = objectiveTextQueue.Dequeue ();

				// Redraw respawn objective text on respawn screen
				if (RespawnUICanvas.activeSelf)
				{
					RespawnUICanvas.GetComponent<BasicRespawnUI>().UpdateObjectives(false);
				}

			    yield return new WaitForSeconds (objectiveTextTimerQueue.Dequeue ());
		    } else {
			    objectiveText.text = string.Empty;
			    yield return new WaitUntil(()=>objectiveTextQueue.Count > 0);
		    }
	    }
    }

    /// <summary>
    /// Timeline: remember whether first person was in use, force third person, wait 2 seconds, then
    /// hide this HUD. If there is a killer and the kill cam is on, the camera focuses on the killer
    /// for 5 seconds, copying its crouch and prone state when a controller is found on the source
    /// or its parents. Finally the respawn UI comes back and the cursor is freed.
    /// </summary>
    public IEnumerator Respawn(vThirdPersonController damageSource)
    {
        // Whether the camera is FPS or not
        var cam = tpCam.GetComponent<vThirdPersonCamera>();

        cam.wasPlayerUsingFirstPerson = cam.isFirstPerson;

        // Disable FPS for kill cam
        cam.SetFPS(false);

        // Wait before we begin kill cam
        yield return new WaitForSeconds(2);

        gameObject.SetActive(false);

        // Some death sources dont have a damage source, such as distant explosions
        // If Kill cam is on, show the killer
        if (damageSource != null && killCam)
        {
            var damageSourceCC = damageSource.GetComponentInParent<vThirdPersonController>();

            if (damageSourceCC != null)
            {
                // If the source of the damage was a vehicle or some other id type, change the camera accordingly
                cam.ChangeCameraModeIndependentCoroutine(damageSourceCC.isCrouching, damageSourceCC.isProning, false, false);
            } else
            {
                cam.ChangeCameraModeIndependentCoroutine(false, false, false, false);
            }
          
            cam.SetMainTarget(damageSource.transform, true);
			
            // Pan to the killing object for a few seconds and reset the camera mode
            yield return new WaitForSeconds(5f);
            cam.ChangeCameraModeIndependentCoroutine(false, false, false, false);
        }

        // Turn the Respawn UI screen back on
        RespawnUICanvas.GetComponent<BasicRespawnUI>().RestoreRespawnUI (true);
        RespawnUICanvas.GetComponent<BasicRespawnUI>().UpdateObjectives(true);

        // Show the Cursor
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

	public void SetGrenadeIcon(Sprite iconSprite)
	{
		GrenadeIconFill.sprite = iconSprite;
	}

    /// <summary>
    /// Progress is a percentage with its sign ignored, so -40 fills 0.4. The parent panel is shown
    /// on the first update and hidden again by clearObjectiveIcon.
    /// </summary>
    public void UpdateObjectiveProgressImages(Sprite sprite, float progress)
    {
        if(!objectiveStatusFill.transform.parent.gameObject.activeSelf) {
			objectiveStatusFill.transform.parent.gameObject.SetActive(true);
		}

        objectiveStatusFill.sprite = sprite;
        objectiveStatusFill.fillAmount = Mathf.Abs(progress) / 100f;
    }

    public void UpdateObjectiveNameText(string objectiveName) {
        objectiveNameText.text = objectiveName;
    }

    internal void clearObjectiveIcon()
    {
        objectiveStatusFill.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// A zero-length reload timer ends in the same call, which hides the reload image at once.
    /// Swapping tpCam makes the world icons project through the vehicle camera from the next
    /// LateUpdate onward.
    /// </summary>
    internal void InVehicle(bool value, Camera newCamera)
    {
		StartCoroutine (PlayReloadTimer (0f));

		// Stop rendering unnecessary elements
		HealthIconFill.enabled = !value;
		HealthIconFill.transform.parent.GetComponent<Image>().enabled = !value;
		HealthText.enabled = !value;
		AmmoText.enabled = !value;
		specialAbilityIconFill.enabled = !value;
		GrenadeIconFill.enabled = !value;
		GrenadeText.enabled = !value;
		grenadeKeyText.enabled = !value;
		specialAbilityKeyText.enabled = !value;
		commandText.enabled = !value;
		cameraText.enabled = !value;
		commandIcon.enabled = !value;
		cameraIcon.enabled = !value;
		crosshair.enabled = !value;

		// If in vehicle, set camera to vehicle camera.
		tpCam = newCamera;
    }

    /// <summary>
    /// Crosshair and scope are always set to opposite visibility.
    /// </summary>
    public void SetScopeOverlay(Sprite overlay, bool value)
    {
		crosshair.enabled = !value;
		scope.enabled = value;

		scope.sprite = overlay;
		scope.preserveAspect = true;
    }

    /// <summary>
    /// Alpha starts at 1 minus the health ratio and fades to 0 over hitOverlayDuration, so at 25%
    /// health it starts at 0.75. A newer hit raises warningCount, so older runs stop early; the
    /// counter is reset once a run completes.
    /// </summary>
    private IEnumerator HitWarning(float healthPercentage)
    {
        HitImage.enabled = true;
		warningCount++;
        int tempCount = warningCount;
        var initTime = 0f;
        var tempHitColor = HitImage.color;

        while (initTime < hitOverlayDuration)
        {
            if (tempCount < warningCount)
            {
                yield break;
            }
			tempHitColor.a = Mathf.Lerp(1 - healthPercentage, 0, initTime / hitOverlayDuration);
			HitImage.color = tempHitColor;
            initTime += Time.deltaTime;
            yield return null;
        }
        warningCount = 0;
        HitImage.enabled = false;
    }

	/// <summary>
	/// Alpha falls linearly from 1 to 0 over one second, then the image is hidden.
	/// </summary>
	private IEnumerator HealthAuora(float healthPercentage)
	{
		yield return new WaitForSeconds (0f);
		HealthImage.enabled = true;
		var tempHealthColor = HealthImage.color;
		var initTime = Time.time + 1f;

		while(initTime > Time.time)
		{
			tempHealthColor.a = initTime - Time.time;
			HealthImage.color = tempHealthColor;
			yield return null;
		}

		HealthImage.enabled = false;
	}

	/// <summary>
	/// Each team's text reads as current and maximum joined by "|", for example "80|100".
	/// </summary>
	public void UpdateTicketCounts(int team0TicketCount, int team1TicketCount, int team0MaxTicketCount, int team1MaxTicketCount, string team0Name, string team1Name)
	{
		// Ticket Count
		team0TicketCountText.text = team0TicketCount.ToString() + "|" + team0MaxTicketCount.ToString();
		team1TicketCountText.text = team1TicketCount.ToString() + "|" + team1MaxTicketCount.ToString();
	}

	public void SetTeamTicketIcons(Sprite team0Sprite, Sprite team1Sprite)
	{
		team0Icon.sprite = team0Sprite;
		team1Icon.sprite = team1Sprite;
	}

	/// <summary>
	/// Forwards to the vThirdPersonCamera on whichever camera tpCam currently points to.
	/// </summary>
	public void ChangeCameraMode(bool isCrouching, bool isProning, bool zoom, bool scoped) {
		if (tpCam != null) {
			tpCam.GetComponent<vThirdPersonCamera> ().ChangeCameraMode (isCrouching, isProning, zoom, scoped);
		} else {
			Debug.LogError ("TP Camera was NULL in ChangeCameraMode of BasicPlayerUI");
		}
	}

	/// <summary>
	/// The fill rises from 0 toward 1 over reloadTime, for example half full after 1.5 s of a 3 s
	/// reload. Because count is a shared field, a later call or ForceCancelReloadTimer changes a
	/// run that is already going.
	/// </summary>
	public IEnumerator PlayReloadTimer(float reloadTime)
	{
		reloadTimerImage.enabled = true;
		count = 0f;
		while (count < reloadTime)
		{
			reloadTimerImage.fillAmount = count / reloadTime;
			count += Time.deltaTime;
			yield return null;
		}
		reloadTimerImage.enabled = false;
	}

	public void ForceCancelReloadTimer()
	{
		// An infinite count fails the loop test on its next check, so the running timer hides its
		// image.
		count = Mathf.Infinity;
	}

	/// <summary>
	/// Resizes the labels that already exist and stores the size for any created later.
	/// </summary>
	public void SetObjectiveTextFontSize(float size)
	{
		objectiveTextFontSize = size;
		for(int i = 0; i < objectiveIconsText.Count; i++) {
			var hudIcon = objectiveIconsText [i].GetComponent<TextMeshProUGUI> ();
			hudIcon.fontSize = objectiveTextFontSize;
		}
	}

	public void SetSpecialAbilityIcon(Sprite specialAbilityIcon)
	{
		specialAbilityIconFill.sprite = specialAbilityIcon;
	}

	/// <summary>
	/// Keeps the scoreboard from staying open while the HUD is hidden, for example during Respawn.
	/// </summary>
	void OnDisable()
	{
		scoreboardUI.DisableScoreboard ();
	}
}
}
