/*
 * Builds and runs an instant-action battle setup menu in Unity. On Awake it reads the map list
 * from `SceneWrapper` assets and scales the default bot counts by CPU clock. It then sorts the
 * maps and builds one button per map, and restores toggles and presets from `PlayerPrefs`.
 * Clicking a map fills the input fields from that map's `MapSettings` and adjusts the warning
 * panel and aggressiveness sliders. Each edit handler clamps its input, writes the clamped text
 * back to the field and stores it in `PlayerPrefs`. Deploy re-runs every handler so the stored
 * values match the screen, fades out, and loads the selected scene by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InstantAction : MonoBehaviour {
  [Header("Is this a demo build?")]
  public bool demoBuild = false;
  public List<SceneWrapper> demoScenes;
  /// <summary>
  /// Source of the team names offered in both team dropdowns; see `SetTeamDropdowns`.
  /// </summary>
  public BasicTeamPrefabsContainer allAvailableTeams;
  [Header("Scenes")]
  public List<SceneWrapper> scenes = new List<SceneWrapper>();

  /// <summary>
  /// Per-map suggested battle values, built from a `SceneWrapper` in
  /// `GenerateMapSettingsFromScene`. Applying them to the UI is the job of
  /// `OnSuggestedSettingsButtonClick`. The field initializers only apply when an instance is made
  /// without those values.
  /// </summary>
  [Serializable]
  public class MapSettings {
    [Header("Default Teams")]
    public BasicTeamPrefab team0Default;

    public BasicTeamPrefab team1Default;
    public int team0BotCount = 32;
    public int team1BotCount = 32;
    [Header("Delays")]
    public int team0RespawnDelay = 10;

    public int team1RespawnDelay = 10;
    public int team0VehicleDelay = 10;
    public int team1VehicleDelay = 10;
    [Header("Tickets")]
    public int team0MaxTickets = 250;

    public int team1MaxTickets = 250;
    public int team0StartingTickets = 150;
    public int team1StartingTickets = 150;
    public int team0TicketsGained = 15;
    public int team1TicketsGained = 15;
    [Header("Special Abilities")]
    public bool team0SpecialAbility = true;

    public bool team1SpecialAbility = true;

    /// <summary>
    /// `HasVehicles` decides whether a team's vehicle toggle is usable and shown at all, while
    /// `UseVehicles` is the suggested on/off state for that toggle.
    /// </summary>
    [Header("Vehicles")]
    public bool team0HasVehicles = true;

    public bool team1HasVehicles = true;
    public bool team0UseVehicles = true;
    public bool team1UseVehicles = true;
  }

  /// <summary>
  /// `maps`, `mapNames`, `mapDescriptions`, `suggestedSettings`, `mapThumbnails` and `mapSettings`
  /// are parallel lists: index i in each refers to the same map. `SortMapsByName` swaps all six
  /// together to keep that alignment.
  /// </summary>
  private List<SceneField> maps = new List<SceneField>();

  private List<string> mapNames = new List<string>();
  private List<string> mapDescriptions = new List<string>();
  private List<string> suggestedSettings = new List<string>();
  private List<Sprite> mapThumbnails = new List<Sprite>();
  private List<MapSettings> mapSettings = new List<MapSettings>();
  /// <summary>
  /// -1 means no map has been picked yet. The three methods that read `mapSettings` by this index
  /// return early in that case.
  /// </summary>
  private int currentlySelectedMapIndex = -1;
  /// <summary>
  /// Index into `presets` of the last preset button clicked, -1 before any.
  /// </summary>
  private int currentlySelectedPresetIndex = -1;
  public GameObject mainMenuPanel;
  public GameObject mapSelectScrollView;
  public GameObject presetsScrollView;
  public Button suggestedSettingsButton;
  public Button mapButtonTemplate;
  public Button presetButtonTemplate;
  public Sprite highlightedMapButtonSprite;
  public TextMeshProUGUI mapDescription;
  public TextMeshProUGUI suggestedSettingsText;
  public Image mapImageSprite;
  public InputField presetName;
  public Button savePresetButton;
  public Image fadeOverlay;
  public Animator fadeAnimator;
  public Slider teamSlider;
  public InputField team0BotCountInput;
  public InputField team1BotCountInput;
  public InputField team0RespawnDelayInput;
  public InputField team1RespawnDelayInput;
  public InputField team0VehicleDelayInput;
  public InputField team1VehicleDelayInput;
  public InputField team0TicketCountInput;
  public InputField team1TicketCountInput;
  public InputField team0MaxTicketCountInput;
  public InputField team1MaxTicketCountInput;
  public InputField team0TicketsGainedInput;
  public InputField team1TicketsGainedInput;
  public Slider team0AccuracyMultiplierSlider;
  public Slider team0SightDistanceMultiplierSlider;
  public Slider team0AggressivenessMultiplierSlider;
  public Slider team1AccuracyMultiplierSlider;
  public Slider team1SightDistanceMultiplierSlider;
  public Slider team1AggressivenessMultiplierSlider;
  public TextMeshProUGUI tanksHeaderText;
  public TMP_Dropdown team0Dropdown;
  public TMP_Dropdown team1Dropdown;
  public Toggle team0SpecialAbilityToggle;
  public Toggle team1SpecialAbilityToggle;
  public Toggle team0HasVehiclesToggle;
  public Toggle team1HasVehiclesToggle;
  public Toggle team0HasArtilleryToggle;
  public Toggle team1HasArtilleryToggle;
  public Toggle reverseTeamsToggle;
  public GameObject botCountWarningPanel;
  /// <summary>
  /// Scene name of the chosen map, copied from the clicked button's `GameObject` name.
  /// `OnDeployButtonClick` refuses to load while it is null or empty.
  /// </summary>
  private string currentlySelectedMap;
  /// <summary>
  /// Set once a load has started, so repeated Deploy clicks do not start a second fade coroutine.
  /// </summary>
  private bool sceneLoading;
  private int cpuClock;
  /// <summary>
  /// Scale applied to suggested bot counts. It stays 1 unless `GetCPUClock` finds a clock below
  /// 3500 MHz.
  /// </summary>
  private float botCountMultiplier = 1;
  private InstantActionPresetsManager presetManager;
  private List<InstantActionPreset> presets = new List<InstantActionPreset>();

  /// <summary>
  /// The order matters. The demo scene swap must come before the wrapper fields are read. The CPU
  /// multiplier must exist before bot counts are scaled. The maps must be sorted before buttons are
  /// built, so that child i of the button container matches list index i. The dropdowns are filled
  /// before anything selects a team by name.
  /// </summary>
  private void Awake() {
    DemoSettings();
    SetTeamDropdowns();
    InitializePresetManager();
    GetCPUClock();
    SetInitialBotCountsBasedOnCPUClock();
    PopulateFieldsFromSceneWrappers();
    SortMapsByName();
    PopulateMapButtons();
    DisableBotCountWarningPanel();
    LoadAllPresets();
    LoadReverseMode();
    LoadTeam0HasArtillery();
    LoadTeam1HasArtillery();
    LoadTeam0HasVehicles();
    LoadTeam1HasVehicles();
    LoadTeam0SpecialAbility();
    LoadTeam1SpecialAbility();
  }

  private void InitializePresetManager() {
    // The presets manager is added at runtime to this same `GameObject` rather than assigned in
    // the inspector.
    presetManager = gameObject.AddComponent<InstantActionPresetsManager>();
  }

  private void DisableBotCountWarningPanel() {
    botCountWarningPanel.SetActive(false);
  }

  private void DemoSettings() {
    if (demoBuild) {
      scenes = demoScenes;
    }

    // Stored as 1 or 0 so the flag is available through `PlayerPrefs` under the key "demoBuild".
    PlayerPrefs.SetInt("demoBuild", demoBuild ? 1 : 0);
  }

  /// <summary>
  /// Scales whatever numbers the two bot-count fields hold when the scene starts. `int.Parse`
  /// throws on non-numeric text, so both fields must start with integer text. Example: "32" with a
  /// multiplier of 0.75 becomes "24".
  /// </summary>
  private void SetInitialBotCountsBasedOnCPUClock() {
    team0BotCountInput.text = ((int)(int.Parse(team0BotCountInput.text) * botCountMultiplier)).ToString();
    team1BotCountInput.text = ((int)(int.Parse(team1BotCountInput.text) * botCountMultiplier)).ToString();
  }

  /// <summary>
  /// `SystemInfo.processorFrequency` is in MHz. The checks run from highest to lowest threshold and
  /// each later match overwrites the earlier one, so the lowest band reached wins. Example: 2400
  /// MHz passes below 3500 (0.85), below 3000 (0.75) and below 2500 (0.6) but not below 2000,
  /// ending at 0.6. At 3500 MHz or more the multiplier stays 1.
  /// </summary>
  private void GetCPUClock() {
    cpuClock = SystemInfo.processorFrequency;
    Debug.Log("Clock speed: " + cpuClock + "MHz");
    if (cpuClock < 3500) {
      botCountMultiplier = 0.85f;
    }

    if (cpuClock < 3000) {
      botCountMultiplier = 0.75f;
    }

    if (cpuClock < 2500) {
      botCountMultiplier = 0.6f;
    }

    if (cpuClock < 2000) {
      botCountMultiplier = 0.5f;
    }
  }

  /// <summary>
  /// Appends one entry per wrapper to each parallel list, so all six lists end with the same count,
  /// in `scenes` order.
  /// </summary>
  private void PopulateFieldsFromSceneWrappers() {
    foreach (var sceneWrapper in scenes) {
      maps.Add(sceneWrapper.scene);
      mapNames.Add(sceneWrapper.mapName);
      mapDescriptions.Add(sceneWrapper.description);
      suggestedSettings.Add(sceneWrapper.suggestedSettings);
      mapThumbnails.Add(sceneWrapper.thumbnail);
      mapSettings.Add(GenerateMapSettingsFromScene(sceneWrapper));
    }
  }

  /// <summary>
  /// Copies the selected map's suggested values into the UI. Bot counts are scaled by
  /// `botCountMultiplier` and truncated, e.g. 32 × 0.6 = 19.2 becomes 19. The vehicle toggles take
  /// the map's `UseVehicles` values. The team dropdowns are chosen by matching the default team's
  /// name against the option text.
  /// </summary>
  public void OnSuggestedSettingsButtonClick() {
    // Exit if there are no settings

    if (currentlySelectedMapIndex < 0) {
      return;
    }

    var settings = mapSettings[currentlySelectedMapIndex];
    team0BotCountInput.text = ((int)(settings.team0BotCount * botCountMultiplier)).ToString();
    team1BotCountInput.text = ((int)(settings.team1BotCount * botCountMultiplier)).ToString();
    team0RespawnDelayInput.text = settings.team0RespawnDelay.ToString();
    team1RespawnDelayInput.text = settings.team1RespawnDelay.ToString();
    team0VehicleDelayInput.text = settings.team0VehicleDelay.ToString();
    team1VehicleDelayInput.text = settings.team1VehicleDelay.ToString();
    team0MaxTicketCountInput.text = settings.team0MaxTickets.ToString();
    team1MaxTicketCountInput.text = settings.team1MaxTickets.ToString();
    team0TicketCountInput.text = settings.team0StartingTickets.ToString();
    team1TicketCountInput.text = settings.team1StartingTickets.ToString();
    team0TicketsGainedInput.text = settings.team0TicketsGained.ToString();
    team1TicketsGainedInput.text = settings.team1TicketsGained.ToString();
    team0SpecialAbilityToggle.isOn = settings.team0SpecialAbility;
    team1SpecialAbilityToggle.isOn = settings.team1SpecialAbility;
    team0HasVehiclesToggle.isOn = settings.team0UseVehicles;
    team1HasVehiclesToggle.isOn = settings.team1UseVehicles;
    team0Dropdown.value = team0Dropdown.options.FindIndex(i => i.text.Equals(settings.team0Default.teamName));
    team1Dropdown.value = team1Dropdown.options.FindIndex(i => i.text.Equals(settings.team1Default.teamName));
    // Calling the change handlers directly makes sure the chosen team names are written to
    // `PlayerPrefs` at once.
    OnTeam0DropdownChange(team0Dropdown.value);
    OnTeam1DropdownChange(team1Dropdown.value);
  }

  private MapSettings GenerateMapSettingsFromScene(SceneWrapper scene) {
    // Copies every per-map value field by field from the wrapper into a new `MapSettings` object.
    return new MapSettings {
      team0BotCount = scene.team0BotCount,
      team1BotCount = scene.team1BotCount,
      team0RespawnDelay = scene.team0RespawnDelay,
      team1RespawnDelay = scene.team1RespawnDelay,
      team0VehicleDelay = scene.team0VehicleDelay,
      team1VehicleDelay = scene.team1VehicleDelay,
      team0MaxTickets = scene.team0MaxTickets,
      team1MaxTickets = scene.team1MaxTickets,
      team0StartingTickets = scene.team0StartingTickets,
      team1StartingTickets = scene.team1StartingTickets,
      team0TicketsGained = scene.team0TicketsGained,
      team1TicketsGained = scene.team1TicketsGained,
      team0SpecialAbility = scene.team0SpecialAbility,
      team1SpecialAbility = scene.team1SpecialAbility,
      team0HasVehicles = scene.team0HasVehicles,
      team1HasVehicles = scene.team1HasVehicles,
      team0UseVehicles = scene.team0UseVehicles,
      team1UseVehicles = scene.team1UseVehicles,
      team0Default = scene.team0Default,
      team1Default = scene.team1Default
    };
  }

  /// <summary>
  /// Compares every pair (i, j) and swaps when name i sorts before name j. Run over all i, this
  /// leaves the lists in ascending order. Names are lower-cased and compared ordinally, so case is
  /// ignored. Each swap moves an entry in all six parallel lists to keep them aligned.
  /// </summary>
  private void SortMapsByName() {
    for (int i = 0; i < maps.Count; i++) {
      for (int j = 0; j < maps.Count; j++) {
        if (String.CompareOrdinal(mapNames[i].ToLower(), mapNames[j].ToLower()) < 0) {
          //Swap maps
          var placeholderSceneField = maps[j];
          var placeholderMapName = mapNames[j];
          var placeholderMapDescription = mapDescriptions[j];
          var placeholderSuggestedSettings = suggestedSettings[j];
          var placeholderThumbnail = mapThumbnails[j];
          var placeholderSceneSettings = mapSettings[j];
          maps[j] = maps[i];
          mapNames[j] = mapNames[i];
          mapDescriptions[j] = mapDescriptions[i];
          suggestedSettings[j] = suggestedSettings[i];
          mapThumbnails[j] = mapThumbnails[i];
          mapSettings[j] = mapSettings[i];

          maps[i] = placeholderSceneField;
          mapNames[i] = placeholderMapName;
          mapDescriptions[i] = placeholderMapDescription;
          suggestedSettings[i] = placeholderSuggestedSettings;
          mapThumbnails[i] = placeholderThumbnail;
          mapSettings[i] = placeholderSceneSettings;
        }
      }
    }
  }

  /// <summary>
  /// Passes each field's current text or slider value back through its own edit handler. This both
  /// clamps and persists every value. Starting tickets are handled before max tickets, so starting
  /// is first capped by the max field, then max is raised to at least the new starting value.
  /// </summary>
  public void SaveAllBattleSettings() {
    OnTeamSliderValueChanged(teamSlider.value);
    OnTeam0BotCountEdit(team0BotCountInput.text);
    OnTeam1BotCountEdit(team1BotCountInput.text);
    OnTeam0RespawnDelayEdit(team0RespawnDelayInput.text);
    OnTeam1RespawnDelayEdit(team1RespawnDelayInput.text);
    OnTeam0VehicleRespawnDelayEdit(team0VehicleDelayInput.text);
    OnTeam1VehicleRespawnDelayEdit(team1VehicleDelayInput.text);
    OnTeam0TicketCountEdit(team0TicketCountInput.text);
    OnTeam1TicketCountEdit(team1TicketCountInput.text);
    OnTeam0MaxTicketCountEdit(team0MaxTicketCountInput.text);
    OnTeam1MaxTicketCountEdit(team1MaxTicketCountInput.text);
    OnTeam0TicketsGainedEdit(team0TicketsGainedInput.text);
    OnTeam1TicketsGainedEdit(team1TicketsGainedInput.text);
    OnTeam0AccuracySliderEdit(team0AccuracyMultiplierSlider.value);
    OnTeam1AccuracySliderEdit(team1AccuracyMultiplierSlider.value);
    OnTeam0AggressivenessSliderEdit(team0AggressivenessMultiplierSlider.value);
    OnTeam1AggressivenessSliderEdit(team1AggressivenessMultiplierSlider.value);
    OnTeam0SightDistanceSliderEdit(team0SightDistanceMultiplierSlider.value);
    OnTeam1SightDistanceSliderEdit(team1SightDistanceMultiplierSlider.value);
    SaveTeam0SpecialAbility();
    SaveTeam1SpecialAbility();
    SaveTeam0HasVehicles();
    SaveTeam1HasVehicles();
    SaveTeam0HasArtillery();
    SaveTeam1HasArtillery();
    SaveReverseTeams();
  }

  /// <summary>
  /// Each button's label is the display name and its `GameObject` name is the scene name.
  /// `FindMapButtonIndex` matches on the label, and `OnMapButtonClick` loads by the `GameObject`
  /// name.
  /// </summary>
  private void PopulateMapButtons() {
    GameObject buttonParentContainer = mapSelectScrollView.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
    var lengthOfMaps = maps.Count;
    mapDescription.text = "Select a Battle...";
    suggestedSettingsText.text = "Suggested Settings: ";
    for (int i = 0; i < lengthOfMaps; i++) {
      var mapButton = Instantiate(mapButtonTemplate);
      mapButton.transform.SetParent(buttonParentContainer.transform, false);
      mapButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = mapNames[i];
      mapButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().alignment = TextAlignmentOptions.Center;
      mapButton.gameObject.name = maps[i].SceneName;
      // The listener takes no arguments; the handler finds which button was clicked through the
      // `EventSystem` selection instead.
      mapButton.onClick.AddListener(delegate { OnMapButtonClick(); });
    }
  }

  /// <summary>
  /// Restores every button's normal sprite, then finds the clicked button's list index by its
  /// label. It shows that map's description, settings text and thumbnail, and highlights the
  /// button. Vehicle toggles are set up before the suggested settings are applied. Then the
  /// bot-count warning and aggressiveness sliders are recalculated from the bot counts just filled
  /// in.
  /// </summary>
  private void OnMapButtonClick() {
    ResetMapButtonHighlights();
    GameObject mapButtonClicked = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
    var mapButtonIndex = FindMapButtonIndex(mapButtonClicked);
    currentlySelectedMapIndex = mapButtonIndex;
    mapDescription.text = mapButtonClicked.GetComponentInChildren<TextMeshProUGUI>().text + ": \n" +
                          mapDescriptions[mapButtonIndex];
    suggestedSettingsText.text = "Suggested Settings: " + suggestedSettings[mapButtonIndex];
    mapImageSprite.sprite = mapThumbnails[mapButtonIndex];
    mapButtonClicked.GetComponent<Image>().sprite = highlightedMapButtonSprite;
    currentlySelectedMap = mapButtonClicked.gameObject.name;
    SetVehicleToggleUsability(mapSettings[currentlySelectedMapIndex]);
    OnSuggestedSettingsButtonClick();
    SetBotCountWarningPanelVisibility();
    CalculateAndBiasCPUTimeForBotCount();
  }

  /// <summary>
  /// A team whose map has no vehicles gets its toggle disabled, switched off and hidden. A toggle
  /// that is off is switched on when the map suggests using vehicles. The "tanks" header is shown
  /// only while at least one team's map allows vehicles.
  /// </summary>
  public void SetVehicleToggleUsability(MapSettings mapSettings) {
    team0HasVehiclesToggle.enabled = mapSettings.team0HasVehicles;
    team1HasVehiclesToggle.enabled = mapSettings.team1HasVehicles;
    if (!mapSettings.team0HasVehicles) {
      team0HasVehiclesToggle.isOn = false;
    }

    if (!mapSettings.team1HasVehicles) {
      team1HasVehiclesToggle.isOn = false;
    }

    if (!team0HasVehiclesToggle.isOn && mapSettings.team0UseVehicles) {
      team0HasVehiclesToggle.isOn = true;
    }

    if (!team1HasVehiclesToggle.isOn && mapSettings.team1UseVehicles) {
      team1HasVehiclesToggle.isOn = true;
    }

    team0HasVehiclesToggle.gameObject.SetActive(mapSettings.team0HasVehicles);
    team1HasVehiclesToggle.gameObject.SetActive(mapSettings.team1HasVehicles);
    tanksHeaderText.gameObject.SetActive(mapSettings.team0HasVehicles || mapSettings.team1HasVehicles);
  }

  /// <summary>
  /// Walks the first `maps.Count` children of the button container and returns the first whose
  /// label equals the clicked button's label, or -1 if none does. With duplicate map names the
  /// first match wins.
  /// </summary>
  private int FindMapButtonIndex(GameObject mapButtonClicked) {
    GameObject buttonParentContainer = mapSelectScrollView.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
    var lengthOfMaps = maps.Count;
    for (int i = 0; i < lengthOfMaps; i++) {
      if (buttonParentContainer.transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text ==
          mapButtonClicked.GetComponentInChildren<TextMeshProUGUI>().text) {
        return i;
      }
    }

    return -1;
  }

  /// <summary>
  /// Same label match as for maps, over the first `presets.Count` children of the preset container.
  /// It returns -1 when nothing matches.
  /// </summary>
  private int FindPresetButtonIndex(GameObject presetButtonClicked) {
    GameObject buttonParentContainer = presetsScrollView.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
    var lengthOfPresets = presets.Count;
    for (int i = 0; i < lengthOfPresets; i++) {
      if (buttonParentContainer.transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text ==
          presetButtonClicked.GetComponentInChildren<TextMeshProUGUI>().text) {
        return i;
      }
    }

    return -1;
  }

  /// <summary>
  /// Resets every child of the container, not just `maps.Count` of them, to the template button's
  /// sprite.
  /// </summary>
  private void ResetMapButtonHighlights() {
    GameObject buttonParentContainer = mapSelectScrollView.GetComponentInChildren<VerticalLayoutGroup>().gameObject;

    for (int i = 0; i < buttonParentContainer.transform.childCount; i++) {
      var mapButton = buttonParentContainer.transform.GetChild(i).gameObject.GetComponent<Button>();
      mapButton.GetComponent<Image>().sprite = mapButtonTemplate.GetComponent<Image>().sprite;
    }
  }

  private void ResetPresetButtonHighlights() {
    GameObject buttonParentContainer = presetsScrollView.GetComponentInChildren<VerticalLayoutGroup>().gameObject;

    for (int i = 0; i < buttonParentContainer.transform.childCount; i++) {
      var presetButton = buttonParentContainer.transform.GetChild(i).gameObject.GetComponent<Button>();
      presetButton.GetComponent<Image>().sprite = presetButtonTemplate.GetComponent<Image>().sprite;
    }
  }

  /// <summary>
  /// Settings are saved on every click, even when no map is selected or a load is already running.
  /// Only the scene load itself is guarded.
  /// </summary>
  public void OnDeployButtonClick() {
    SaveAllBattleSettings();
    if (currentlySelectedMap != string.Empty && currentlySelectedMap != null && !sceneLoading) {
      sceneLoading = true;
      StartCoroutine(LoadSceneOnFade());
    }
  }

  /// <summary>
  /// Activates the overlay and flips the animator from "FadeIn" to "FadeOut". It waits until the
  /// overlay's alpha reads exactly 1 before loading the scene by name.
  /// </summary>
  private IEnumerator LoadSceneOnFade() {
    fadeOverlay.gameObject.SetActive(true);
    fadeAnimator.SetBool("FadeIn", false);
    fadeAnimator.SetBool("FadeOut", true);
    yield return new WaitUntil(() => fadeOverlay.color.a == 1);

    SceneManager.LoadScene(currentlySelectedMap);
  }

  private void SetAggressivenessSlidersForBothTeams(float team0Aggressiveness, float team1Aggressiveness) {
    team0AggressivenessMultiplierSlider.value = team0Aggressiveness;
    team1AggressivenessMultiplierSlider.value = team1Aggressiveness;
  }

  /// <summary>
  /// Lowers both aggressiveness sliders as the total bot count in the two fields grows. The checks
  /// run in ascending order and a later match overwrites an earlier one. Example: 40 bots meets the
  /// 8, 16, 24 and 32 thresholds but not 64, so both sliders end at 3. Below 8 bots the sliders are
  /// left unchanged. A field that does not parse counts as 0.
  /// </summary>
  public void CalculateAndBiasCPUTimeForBotCount() {
    // Exit if there are no settings
    if (currentlySelectedMapIndex < 0) {
      return;
    }

    var settings = mapSettings[currentlySelectedMapIndex];
    var suggestedBotCount = (int)(settings.team0BotCount * botCountMultiplier +
                                  botCountMultiplier * settings.team1BotCount);
    int team0CurrentBotCount = 0;
    int team1CurrentBotCount = 0;
    int.TryParse(team0BotCountInput.text, out team0CurrentBotCount);
    int.TryParse(team1BotCountInput.text, out team1CurrentBotCount);
    var totalCurrentBotCount = team0CurrentBotCount + team1CurrentBotCount;
    if (totalCurrentBotCount >= 8) {
      SetAggressivenessSlidersForBothTeams(10, 10);
    }

    if (totalCurrentBotCount >= 16) {
      SetAggressivenessSlidersForBothTeams(7.5f, 7.5f);
    }

    if (totalCurrentBotCount >= 24) {
      SetAggressivenessSlidersForBothTeams(5, 5);
    }

    if (totalCurrentBotCount >= 32) {
      SetAggressivenessSlidersForBothTeams(3, 3);
    }

    if (totalCurrentBotCount >= 64) {
      SetAggressivenessSlidersForBothTeams(2.5f, 2.5f);
    }

    if (totalCurrentBotCount >= 75) {
      SetAggressivenessSlidersForBothTeams(2, 2);
    }

    if (totalCurrentBotCount >= 100) {
      SetAggressivenessSlidersForBothTeams(1, 1);
    }
  }

  /// <summary>
  /// Text that is not an integer, or is negative, becomes 0. For example "abc" and "-5" both store
  /// 0. The cleaned value is written back to the field, and the warning panel is rechecked against
  /// the new total.
  /// </summary>
  public void OnTeam0BotCountEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = 0;
    }

    if (value < 0) {
      value = 0;
    }

    PlayerPrefs.SetInt("Team0BotCount", value);
    team0BotCountInput.text = value.ToString();
    SetBotCountWarningPanelVisibility();
  }

  public void OnTeam1BotCountEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = 0;
    }

    if (value < 0) {
      value = 0;
    }

    PlayerPrefs.SetInt("Team1BotCount", value);
    team1BotCountInput.text = value.ToString();
    SetBotCountWarningPanelVisibility();
  }

  /// <summary>
  /// Text that is not an integer falls back to `Global.team1TicketsGainedOnCaptureDefault`. A
  /// negative value is raised to 0.
  /// </summary>
  public void OnTeam1TicketsGainedEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team1TicketsGainedOnCaptureDefault;
    }

    if (value < 0) {
      value = 0;
    }

    PlayerPrefs.SetInt("team1TicketsGainedCount", value);
    team1TicketsGainedInput.text = value.ToString();
  }

  /// <summary>
  /// Text that is not an integer falls back to `Global.team0TicketsGainedOnCaptureDefault`. A
  /// negative value is raised to 0.
  /// </summary>
  public void OnTeam0TicketsGainedEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team0TicketsGainedOnCaptureDefault;
    }

    if (value < 0) {
      value = 0;
    }

    PlayerPrefs.SetInt("team0TicketsGainedCount", value);
    team0TicketsGainedInput.text = value.ToString();
  }

  /// <summary>
  /// Text that is not an integer falls back to the `Global` default, and the value is raised to at
  /// least the `Global` minimum. The result is written back so the field shows what was stored.
  /// </summary>
  public void OnTeam0RespawnDelayEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team0RespawnDelayDefault;
    }

    if (value < Global.team0RespawnDelayMinimum) {
      value = Global.team0RespawnDelayMinimum;
    }

    PlayerPrefs.SetInt("team0RespawnDelay", value);
    team0RespawnDelayInput.text = value.ToString();
  }

  /// <summary>
  /// Same rule as team 0: fall back to the `Global` default, raise to the `Global` minimum, then
  /// store and write back.
  /// </summary>
  public void OnTeam1RespawnDelayEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team1RespawnDelayDefault;
    }

    if (value < Global.team1RespawnDelayMinimum) {
      value = Global.team1RespawnDelayMinimum;
    }

    PlayerPrefs.SetInt("team1RespawnDelay", value);
    team1RespawnDelayInput.text = value.ToString();
  }

  /// <summary>
  /// Vehicle delay follows the same rule, using the tank respawn default and minimum from `Global`.
  /// </summary>
  public void OnTeam0VehicleRespawnDelayEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team0TankRespawnDelayDefault;
    }

    if (value < Global.team0TankRespawnDelayMinimum) {
      value = Global.team0TankRespawnDelayMinimum;
    }

    PlayerPrefs.SetInt("team0VehicleRespawnDelay", value);
    team0VehicleDelayInput.text = value.ToString();
  }

  /// <summary>
  /// Team 1 vehicle delay, using team 1's tank respawn default and minimum from `Global`.
  /// </summary>
  public void OnTeam1VehicleRespawnDelayEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team1TankRespawnDelayDefault;
    }

    if (value < Global.team1TankRespawnDelayMinimum) {
      value = Global.team1TankRespawnDelayMinimum;
    }

    PlayerPrefs.SetInt("team1VehicleRespawnDelay", value);
    team1VehicleDelayInput.text = value.ToString();
  }

  /// <summary>
  /// The slider's float is truncated to an int before being stored, e.g. 1.7 is stored as 1.
  /// </summary>
  public void OnTeamSliderValueChanged(float team) {
    PlayerPrefs.SetInt("Team", (int)team);
  }

  /// <summary>
  /// After the default and minimum rules, max tickets are raised to at least the current
  /// starting-ticket field. Example: starting "150" and input "100" stores 150. If the starting
  /// field does not parse, that check is skipped.
  /// </summary>
  public void OnTeam0MaxTicketCountEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team0MaxTicketCountDefault;
    }

    if (value < Global.team0MaxTicketCountMinimum) {
      value = Global.team0MaxTicketCountMinimum;
    }

    int team0CurrentStarting = 0;
    var startingParsed = int.TryParse(team0TicketCountInput.text, out team0CurrentStarting);
    if (startingParsed && value < team0CurrentStarting) {
      value = team0CurrentStarting;
    }

    PlayerPrefs.SetInt("Team0MaxTicketCount", value);
    team0MaxTicketCountInput.text = value.ToString();
  }

  /// <summary>
  /// Mirrors team 0: the value is raised to at least team 1's starting-ticket field when that field
  /// parses.
  /// </summary>
  public void OnTeam1MaxTicketCountEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team1MaxTicketCountDefault;
    }

    if (value < Global.team1MaxTicketCountMinimum) {
      value = Global.team1MaxTicketCountMinimum;
    }

    int team1CurrentStarting = 0;
    var startingParsed = int.TryParse(team1TicketCountInput.text, out team1CurrentStarting);
    if (startingParsed && value < team1CurrentStarting) {
      value = team1CurrentStarting;
    }

    PlayerPrefs.SetInt("Team1MaxTicketCount", value);
    team1MaxTicketCountInput.text = value.ToString();
  }

  /// <summary>
  /// After the default and minimum rules, starting tickets are capped at the current max-ticket
  /// field. Example: max "100" and input "150" stores 100. If the max field does not parse, no cap
  /// is applied.
  /// </summary>
  public void OnTeam0TicketCountEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team0StartingTicketCountDefault;
    }

    if (value < Global.team0StartingTicketCountMinimum) {
      value = Global.team0StartingTicketCountMinimum;
    }

    int team0CurrentMax = 0;
    var maxParsed = int.TryParse(team0MaxTicketCountInput.text, out team0CurrentMax);
    if (maxParsed && value > team0CurrentMax) {
      value = team0CurrentMax;
    }

    PlayerPrefs.SetInt("Team0TicketCount", value);
    team0TicketCountInput.text = value.ToString();
  }

  /// <summary>
  /// Mirrors team 0: the value is capped at team 1's max-ticket field when that field parses.
  /// </summary>
  public void OnTeam1TicketCountEdit(string input) {
    int value;
    var success = int.TryParse(input, out value);
    if (!success) {
      value = Global.team1StartingTicketCountDefault;
    }

    if (value < Global.team1StartingTicketCountMinimum) {
      value = Global.team1StartingTicketCountMinimum;
    }

    int team1CurrentMax = 0;
    var maxParsed = int.TryParse(team1MaxTicketCountInput.text, out team1CurrentMax);
    if (maxParsed && value > team1CurrentMax) {
      value = team1CurrentMax;
    }

    PlayerPrefs.SetInt("Team1TicketCount", value);
    team1TicketCountInput.text = value.ToString();
  }

  /// <summary>
  /// Booleans are stored as ints, and any nonzero value loads as true. Reverse mode defaults to off
  /// (0), while the artillery, vehicle and special-ability loads below default to on (1).
  /// </summary>
  private void LoadReverseMode() {
    int storedBoolValue = PlayerPrefs.GetInt("reverseTeams", 0);
    SetReverseTeams((storedBoolValue == 0 ? false : true));
  }

  public void SetReverseTeams(bool reverseTeams) {
    reverseTeamsToggle.isOn = reverseTeams;
  }

  public void SaveReverseTeams() {
    PlayerPrefs.SetInt("reverseTeams", reverseTeamsToggle.isOn ? 1 : 0);
  }

  private void LoadTeam0HasArtillery() {
    int storedBoolValue = PlayerPrefs.GetInt("team0HasArtillery", 1);
    SetTeam0HasArtillery((storedBoolValue == 0 ? false : true));
  }

  private void LoadTeam1HasArtillery() {
    int storedBoolValue = PlayerPrefs.GetInt("team1HasArtillery", 1);
    SetTeam1HasArtillery((storedBoolValue == 0 ? false : true));
  }

  /// <summary>
  /// The key is named "HasVehicles", but it drives the same toggle that the map's `UseVehicles`
  /// suggestion sets.
  /// </summary>
  private void LoadTeam0HasVehicles() {
    int storedBoolValue = PlayerPrefs.GetInt("team0HasVehicles", 1);
    SetTeam0UseVehicles((storedBoolValue == 0 ? false : true));
  }

  private void LoadTeam1HasVehicles() {
    int storedBoolValue = PlayerPrefs.GetInt("team1HasVehicles", 1);
    SetTeam1UseVehicles((storedBoolValue == 0 ? false : true));
  }

  public void SetTeam0UseVehicles(bool team0HasVehicles) {
    team0HasVehiclesToggle.isOn = team0HasVehicles;
  }

  public void SetTeam0HasArtillery(bool team0HasArtillery) {
    team0HasArtilleryToggle.isOn = team0HasArtillery;
  }

  public void SetTeam1HasArtillery(bool team1HasArtillery) {
    team1HasArtilleryToggle.isOn = team1HasArtillery;
  }

  private void SaveTeam0HasVehicles() {
    PlayerPrefs.SetInt("team0HasVehicles", team0HasVehiclesToggle.isOn ? 1 : 0);
  }

  public void SetTeam1UseVehicles(bool team1HasVehicles) {
    team1HasVehiclesToggle.isOn = team1HasVehicles;
  }

  private void SaveTeam1HasVehicles() {
    PlayerPrefs.SetInt("team1HasVehicles", team1HasVehiclesToggle.isOn ? 1 : 0);
  }

  private void SaveTeam0HasArtillery() {
    PlayerPrefs.SetInt("team0HasArtillery", team0HasArtilleryToggle.isOn ? 1 : 0);
  }

  private void SaveTeam1HasArtillery() {
    PlayerPrefs.SetInt("team1HasArtillery", team1HasArtilleryToggle.isOn ? 1 : 0);
  }

  public void SetTeam0SpecialAbility(bool team0SpecialAbility) {
    team0SpecialAbilityToggle.isOn = team0SpecialAbility;
  }

  private void SaveTeam0SpecialAbility() {
    PlayerPrefs.SetInt("team0SpecialAbility", team0SpecialAbilityToggle.isOn ? 1 : 0);
  }

  private void LoadTeam0SpecialAbility() {
    int storedBoolValue = PlayerPrefs.GetInt("team0SpecialAbility", 1);
    SetTeam0SpecialAbility((storedBoolValue == 0 ? false : true));
  }

  public void SetTeam1SpecialAbility(bool team1SpecialAbility) {
    team1SpecialAbilityToggle.isOn = team1SpecialAbility;
  }

  private void SaveTeam1SpecialAbility() {
    PlayerPrefs.SetInt("team1SpecialAbility", team1SpecialAbilityToggle.isOn ? 1 : 0);
  }

  private void LoadTeam1SpecialAbility() {
    int storedBoolValue = PlayerPrefs.GetInt("team1SpecialAbility", 1);
    SetTeam1SpecialAbility((storedBoolValue == 0 ? false : true));
  }

  public void OnTeam0AccuracySliderEdit(float value) {
    PlayerPrefs.SetFloat("team0AccuracyMultiplier", value);
  }

  public void OnTeam1AccuracySliderEdit(float value) {
    PlayerPrefs.SetFloat("team1AccuracyMultiplier", value);
  }

  public void OnTeam0AggressivenessSliderEdit(float value) {
    PlayerPrefs.SetFloat("team0AggressivenessMultiplier", value);
  }

  public void OnTeam1AggressivenessSliderEdit(float value) {
    PlayerPrefs.SetFloat("team1AggressivenessMultiplier", value);
  }

  public void OnTeam0SightDistanceSliderEdit(float value) {
    PlayerPrefs.SetFloat("team0SightDistanceMultiplier", value);
  }

  public void OnTeam1SightDistanceSliderEdit(float value) {
    PlayerPrefs.SetFloat("team1SightDistanceMultiplier", value);
  }

  /// <summary>
  /// Sets the selected index to the first button whose label equals the wrapper's map name. If none
  /// matches, the previous index is kept.
  /// </summary>
  public void FindAndSetCurrentlySelectedMapIndexBasedOnSceneWrapper(SceneWrapper sceneWrapper) {
    GameObject buttonParentContainer = mapSelectScrollView.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
    var lengthOfMaps = maps.Count;
    for (int i = 0; i < lengthOfMaps; i++) {
      if (buttonParentContainer.transform.GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text ==
          sceneWrapper.mapName) {
        currentlySelectedMapIndex = i;
        break;
      }
    }
  }

  /// <summary>
  /// Shows the warning panel when the two fields together ask for more bots than the scaled
  /// suggestion. The two suggested counts are scaled, summed, and then truncated once. Example: 32
  /// + 32 with a multiplier of 0.75 gives a suggestion of 48, so 49 or more bots shows the panel.
  /// </summary>
  public void SetBotCountWarningPanelVisibility() {
    // Exit if there are no settings
    if (currentlySelectedMapIndex < 0) {
      return;
    }

    var settings = mapSettings[currentlySelectedMapIndex];
    var suggestedBotCount = (int)(settings.team0BotCount * botCountMultiplier +
                                  botCountMultiplier * settings.team1BotCount);
    int team0CurrentBotCount = 0;
    int team1CurrentBotCount = 0;
    int.TryParse(team0BotCountInput.text, out team0CurrentBotCount);
    int.TryParse(team1BotCountInput.text, out team1CurrentBotCount);
    var totalCurrentBotCount = team0CurrentBotCount + team1CurrentBotCount;
    botCountWarningPanel.SetActive(suggestedBotCount < totalCurrentBotCount);
  }

  /// <summary>
  /// Does nothing without a name. The preset keeps the name as typed but is stored under its
  /// upper-cased form, so names differing only in case share one stored entry. Numeric fields are
  /// saved as raw text, not clamped values.
  /// </summary>
  public void OnSavePresetButtonClick() {
    if (presetName.text.Length == 0) {
      return;
    }

    var preset = new InstantActionPreset();
    preset.presetName = presetName.text;
    preset.team0BotCount = team0BotCountInput.text;
    preset.team1BotCount = team1BotCountInput.text;
    preset.team0Accuracy = team0AccuracyMultiplierSlider.value;
    preset.team1Accuracy = team1AccuracyMultiplierSlider.value;
    preset.team0Vision = team0SightDistanceMultiplierSlider.value;
    preset.team1Vision = team1SightDistanceMultiplierSlider.value;
    preset.team0cpuTime = team0AggressivenessMultiplierSlider.value;
    preset.team1cpuTime = team1AggressivenessMultiplierSlider.value;
    preset.team0special = team0SpecialAbilityToggle.isOn;
    preset.team1special = team1SpecialAbilityToggle.isOn;
    preset.team0Vehicles = team0HasVehiclesToggle.isOn;
    preset.team1Vehicles = team1HasVehiclesToggle.isOn;
    preset.team0MaxRedeploys = team0MaxTicketCountInput.text;
    preset.team1MaxRedeploys = team1MaxTicketCountInput.text;
    preset.team0StartingRedeploys = team0TicketCountInput.text;
    preset.team1StartingRedeploys = team1TicketCountInput.text;
    preset.team0ReploysOnCapture = team0TicketsGainedInput.text;
    preset.team1ReploysOnCapture = team1TicketsGainedInput.text;
    preset.team0RespawnDelay = team0RespawnDelayInput.text;
    preset.team1RespawnDelay = team1RespawnDelayInput.text;
    preset.team0VehicleDelay = team0VehicleDelayInput.text;
    preset.team1VehicleDelay = team1VehicleDelayInput.text;
    preset.team = teamSlider.value;
    preset.selectedTeam0Name = team0Dropdown.options[team0Dropdown.value].text;
    preset.selectedTeam1Name = team1Dropdown.options[team1Dropdown.value].text;
    preset.reverseTeams = reverseTeamsToggle.isOn;
    preset.team0HasArtillery = team0HasArtilleryToggle.isOn;
    preset.team1HasArtillery = team1HasArtilleryToggle.isOn;
    presetManager.SavePreset(presetName.text.ToUpper(), preset);
    LoadAllPresets();
  }

  /// <summary>
  /// Reloads presets from the manager and destroys the existing preset buttons. It then builds one
  /// button per preset in the order returned, and returns the number of presets loaded.
  /// </summary>
  public int LoadAllPresets() {
    presets = presetManager.LoadAllPresets();
    GameObject buttonParentContainer = presetsScrollView.GetComponentInChildren<VerticalLayoutGroup>().gameObject;
    var lengthOfPresets = presets.Count;
    // Unity's `Destroy` removes the objects at the end of the frame, not during this loop.
    foreach (Transform child in buttonParentContainer.transform) {
      GameObject.Destroy(child.gameObject);
    }

    for (int i = 0; i < lengthOfPresets; i++) {
      var presetButton = Instantiate(presetButtonTemplate);

      presetButton.transform.SetParent(buttonParentContainer.transform, false);
      presetButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = presets[i].presetName;
      presetButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().alignment = TextAlignmentOptions.Center;
      presetButton.gameObject.name = presets[i].presetName + "PresetButton";
      presetButton.onClick.AddListener(delegate { OnPresetButtonClick(); });
    }

    return (lengthOfPresets);
  }

  /// <summary>
  /// Reloading afterwards clears the buttons of the deleted presets from the list.
  /// </summary>
  public void DeleteAllPresets() {
    presetManager.DeleteAllPresets();
    LoadAllPresets();
  }

  /// <summary>
  /// ALLIED teams fill the team 0 dropdown and AXIS teams fill team 1; any other owner is left out.
  /// Each list is sorted by name. Later selections find teams by this option text, so a name
  /// missing from a list gives no match.
  /// </summary>
  private void SetTeamDropdowns() {
    var team0Options = new List<string>();
    var team1Options = new List<string>();
    team0Dropdown.ClearOptions();
    team1Dropdown.ClearOptions();
    foreach (var teamPair in allAvailableTeams.allTeamPrefabs) {
      if (teamPair.teamOwner == OwnerEnum.Owner.ALLIED) {
        team0Options.Add(teamPair.teamName);
      }

      if (teamPair.teamOwner == OwnerEnum.Owner.AXIS) {
        team1Options.Add(teamPair.teamName);
      }
    }

    team0Options.Sort((a, b) => a.CompareTo(b));
    team1Options.Sort((a, b) => a.CompareTo(b));
    team0Dropdown.AddOptions(team0Options);
    team1Dropdown.AddOptions(team1Options);
  }

  /// <summary>
  /// Applies the clicked preset through the same edit handlers used for manual input, so each value
  /// is clamped, written back and stored. Max tickets are applied before starting tickets for each
  /// team. So the max is first checked against the old starting field, then the new starting value
  /// is capped by the new max. Sliders are set afterwards from the preset values.
  /// </summary>
  private void OnPresetButtonClick() {
    ResetPresetButtonHighlights();
    GameObject presetButtonClicked = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
    var presetButtonIndex = FindPresetButtonIndex(presetButtonClicked);
    currentlySelectedPresetIndex = presetButtonIndex;
    var preset = presets[currentlySelectedPresetIndex];
    presetName.text = preset.presetName;
    OnTeam0BotCountEdit(preset.team0BotCount.ToString());
    OnTeam1BotCountEdit(preset.team1BotCount.ToString());
    OnTeam0SightDistanceSliderEdit(preset.team0Vision);
    OnTeam0AccuracySliderEdit(preset.team0Accuracy);
    OnTeam0AggressivenessSliderEdit(preset.team0cpuTime);
    SetTeam0SpecialAbility(preset.team0special);
    SetTeam0UseVehicles(preset.team0Vehicles);
    OnTeam0MaxTicketCountEdit(preset.team0MaxRedeploys);
    OnTeam0TicketCountEdit(preset.team0StartingRedeploys);
    OnTeam0TicketsGainedEdit(preset.team0ReploysOnCapture);
    OnTeam0RespawnDelayEdit(preset.team0RespawnDelay);
    OnTeam0VehicleRespawnDelayEdit(preset.team0VehicleDelay);
    OnTeam1SightDistanceSliderEdit(preset.team1Vision);
    OnTeam1AccuracySliderEdit(preset.team1Accuracy);
    OnTeam1AggressivenessSliderEdit(preset.team1cpuTime);
    SetTeam1SpecialAbility(preset.team1special);
    SetTeam1UseVehicles(preset.team1Vehicles);
    OnTeam1MaxTicketCountEdit(preset.team1MaxRedeploys);
    OnTeam1TicketCountEdit(preset.team1StartingRedeploys);
    OnTeam1TicketsGainedEdit(preset.team1ReploysOnCapture);
    OnTeam1RespawnDelayEdit(preset.team1RespawnDelay);
    OnTeam1VehicleRespawnDelayEdit(preset.team1VehicleDelay);
    SetReverseTeams(preset.reverseTeams);
    SetTeam0HasArtillery(preset.team0HasArtillery);
    SetTeam1HasArtillery(preset.team1HasArtillery);

    teamSlider.value = preset.team;
    team0AggressivenessMultiplierSlider.value = preset.team0cpuTime;
    team1AggressivenessMultiplierSlider.value = preset.team1cpuTime;
    team0SightDistanceMultiplierSlider.value = preset.team0Vision;
    team1SightDistanceMultiplierSlider.value = preset.team1Vision;
    team0AccuracyMultiplierSlider.value = preset.team0Accuracy;
    team1AccuracyMultiplierSlider.value = preset.team1Accuracy;
    // Team names are applied only when the preset recorded them. Otherwise the current dropdown
    // choice is kept.
    if (preset.selectedTeam0Name != null) {
      team0Dropdown.value = team0Dropdown.options.FindIndex(i => i.text.Equals(preset.selectedTeam0Name));
      OnTeam0DropdownChange(team0Dropdown.value);
    }

    if (preset.selectedTeam1Name != null) {
      team1Dropdown.value = team1Dropdown.options.FindIndex(i => i.text.Equals(preset.selectedTeam1Name));
      OnTeam1DropdownChange(team1Dropdown.value);
    }
  }

  /// <summary>
  /// Stores the option's display text, not its index, under "selectedTeam0".
  /// </summary>
  public void OnTeam0DropdownChange(int index) {
    Debug.Log("Setting selected team 0 to " + team0Dropdown.options[index].text);
    PlayerPrefs.SetString("selectedTeam0", team0Dropdown.options[index].text);
  }

  /// <summary>
  /// Stores the option's display text under "selectedTeam1", as team 0 does.
  /// </summary>
  public void OnTeam1DropdownChange(int index) {
    Debug.Log("Setting selected team 1 to " + team1Dropdown.options[index].text);
    PlayerPrefs.SetString("selectedTeam1", team1Dropdown.options[index].text);
  }
}
