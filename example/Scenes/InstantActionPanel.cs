/*
 * Adds the InstantAction component to a panel and builds every control it reads, wiring each
 * control's event to the matching InstantAction handler. The teams come from Teams.Build. The maps
 * come from the Maps table, turned into SceneWrapper objects; Airfield and Forest Crossing are
 * then given their own settings by their position in that table. Starting values are set before
 * listeners are attached, so building fires no handlers, with one exception: the reverse-teams
 * toggle.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The main menu's Instant Action panel: the maps with their suggested settings, the teams, every
/// battle setting, the presets and the deploy button, wired as the scene wires them.
/// </summary>
public static class InstantActionPanel
{
    /// <summary>The maps as (scene, name, description, suggested settings), deliberately not in name order.</summary>
    public static readonly string[][] Maps =
    {
        new[] { "Riverside", "Riverside", "Two villages face each other across a river.", "32 vs 32, tanks on both sides" },
        new[] { "Airfield", "Airfield", "An airfield held by the Axis.", "24 vs 32, more tickets for the defenders" },
        new[] { "ForestCrossing", "Forest Crossing", "A crossroads in a dense forest.", "16 vs 16, no Axis tanks" }
    };

    /// <summary>holder (null in the main menu scene) keeps the teams and maps objects of a prefab copy.</summary>
    public static void Build(GameObject panel, GameObject mainMenuPanel, Image fadeOverlay, Animator fadeAnimator, Transform holder = null)
    {
        Transform p = panel.transform;
        InstantAction ia = panel.AddComponent<InstantAction>();
        ia.allAvailableTeams = Teams.Build();
        // Reparented with worldPositionStays false, so its local transform is kept under the
        // holder.
        if (holder != null) ia.allAvailableTeams.transform.SetParent(holder, false);
        ia.mainMenuPanel = mainMenuPanel;
        ia.fadeOverlay = fadeOverlay;
        ia.fadeAnimator = fadeAnimator;
        // No demo scenes, but an empty list rather than null.
        ia.demoScenes = new List<SceneWrapper>();
        // The maps come after the teams because each map's default teams are taken from
        // allTeamPrefabs by index.
        ia.scenes = BuildMaps(ia.allAvailableTeams.allTeamPrefabs, holder);

        ia.mapSelectScrollView = ScrollView("MapSelectScrollView", p);
        ia.presetsScrollView = ScrollView("PresetsScrollView", p);
        ia.mapButtonTemplate = Template("MapButton");
        ia.presetButtonTemplate = Template("PresetButton");
        ia.highlightedMapButtonSprite = new Sprite { name = "HighlightedMapButton" };
        ia.mapDescription = Tmp("MapDescription", p);
        ia.suggestedSettingsText = Tmp("SuggestedSettingsText", p);
        ia.mapImageSprite = Obj("MapImage", p).AddComponent<Image>();
        ia.suggestedSettingsButton = Button("SuggestedSettingsButton", p, "Use Suggested Settings", ia.OnSuggestedSettingsButtonClick);

        // Runs from 0 to 1 and starts at 1. The listener is attached after the value is set, so
        // the starting value calls no handler.
        ia.teamSlider = Slider("TeamSlider", p, 0f, 1f, null, true);
        ia.teamSlider.value = 1f;
        ia.teamSlider.onValueChanged.AddListener(ia.OnTeamSliderValueChanged);
        // Each field gets its starting text, then its end-edit handler; the starting text does not
        // reach the handler.
        ia.team0BotCountInput = Field("Team0BotCountInput", p, ia.OnTeam0BotCountEdit, "32");
        ia.team1BotCountInput = Field("Team1BotCountInput", p, ia.OnTeam1BotCountEdit, "32");
        ia.team0RespawnDelayInput = Field("Team0RespawnDelayInput", p, ia.OnTeam0RespawnDelayEdit, "10");
        ia.team1RespawnDelayInput = Field("Team1RespawnDelayInput", p, ia.OnTeam1RespawnDelayEdit, "10");
        ia.team0VehicleDelayInput = Field("Team0VehicleDelayInput", p, ia.OnTeam0VehicleRespawnDelayEdit, "10");
        ia.team1VehicleDelayInput = Field("Team1VehicleDelayInput", p, ia.OnTeam1VehicleRespawnDelayEdit, "10");
        ia.team0TicketCountInput = Field("Team0TicketCountInput", p, ia.OnTeam0TicketCountEdit, "150");
        ia.team1TicketCountInput = Field("Team1TicketCountInput", p, ia.OnTeam1TicketCountEdit, "150");
        ia.team0MaxTicketCountInput = Field("Team0MaxTicketCountInput", p, ia.OnTeam0MaxTicketCountEdit, "250");
        ia.team1MaxTicketCountInput = Field("Team1MaxTicketCountInput", p, ia.OnTeam1MaxTicketCountEdit, "250");
        ia.team0TicketsGainedInput = Field("Team0TicketsGainedInput", p, ia.OnTeam0TicketsGainedEdit, "15");
        ia.team1TicketsGainedInput = Field("Team1TicketsGainedInput", p, ia.OnTeam1TicketsGainedEdit, "15");
        // The accuracy and sight-distance multipliers range from 0 to 2 and start at 1;
        // aggressiveness ranges from 0 to 10 and starts at 5.
        ia.team0AccuracyMultiplierSlider = Multiplier("Team0AccuracySlider", p, 0f, 2f, 1f, ia.OnTeam0AccuracySliderEdit);
        ia.team1AccuracyMultiplierSlider = Multiplier("Team1AccuracySlider", p, 0f, 2f, 1f, ia.OnTeam1AccuracySliderEdit);
        ia.team0SightDistanceMultiplierSlider = Multiplier("Team0SightDistanceSlider", p, 0f, 2f, 1f, ia.OnTeam0SightDistanceSliderEdit);
        ia.team1SightDistanceMultiplierSlider = Multiplier("Team1SightDistanceSlider", p, 0f, 2f, 1f, ia.OnTeam1SightDistanceSliderEdit);
        ia.team0AggressivenessMultiplierSlider = Multiplier("Team0AggressivenessSlider", p, 0f, 10f, 5f, ia.OnTeam0AggressivenessSliderEdit);
        ia.team1AggressivenessMultiplierSlider = Multiplier("Team1AggressivenessSlider", p, 0f, 10f, 5f, ia.OnTeam1AggressivenessSliderEdit);
        ia.tanksHeaderText = Tmp("TanksHeaderText", p, "Tanks");
        ia.team0Dropdown = TmpDropdown("Team0Dropdown", p, ia.OnTeam0DropdownChange);
        ia.team1Dropdown = TmpDropdown("Team1Dropdown", p, ia.OnTeam1DropdownChange);
        ia.team0SpecialAbilityToggle = Toggle("Team0SpecialAbilityToggle", p, ia.SetTeam0SpecialAbility);
        ia.team1SpecialAbilityToggle = Toggle("Team1SpecialAbilityToggle", p, ia.SetTeam1SpecialAbility);
        ia.team0HasVehiclesToggle = Toggle("Team0HasVehiclesToggle", p, ia.SetTeam0UseVehicles);
        ia.team1HasVehiclesToggle = Toggle("Team1HasVehiclesToggle", p, ia.SetTeam1UseVehicles);
        ia.team0HasArtilleryToggle = Toggle("Team0HasArtilleryToggle", p, ia.SetTeam0HasArtillery);
        ia.team1HasArtilleryToggle = Toggle("Team1HasArtilleryToggle", p, ia.SetTeam1HasArtillery);
        ia.reverseTeamsToggle = Toggle("ReverseTeamsToggle", p, ia.SetReverseTeams);
        // Set after the listener is attached, so if the toggle started on, SetReverseTeams(false)
        // runs here.
        ia.reverseTeamsToggle.isOn = false;

        ia.botCountWarningPanel = Obj("BotCountWarningPanel", p);
        // A child of the warning panel, so it shows and hides with it.
        Tmp("Warning", ia.botCountWarningPanel.transform, "More bots than this map suggests may slow the game down.");
        // Qualified with SceneKit because the local Field method would hide it.
        ia.presetName = SceneKit.Field("PresetNameInput", p);
        ia.savePresetButton = Button("SavePresetButton", p, "Save Preset", ia.OnSavePresetButtonClick);
        Button("DeleteAllPresetsButton", p, "Delete All Presets", ia.DeleteAllPresets);
        Button("DeployButton", p, "Deploy", ia.OnDeployButtonClick);
    }

    /// <summary>
    /// Each map gets a SceneWrapper on an object named after its scene, under a "Maps" object
    /// placed under holder. Fields not set here keep SceneWrapper's own values.
    /// </summary>
    static List<SceneWrapper> BuildMaps(List<BasicTeamPrefab> teams, Transform holder)
    {
        GameObject maps = Obj("Maps", holder);
        var wrappers = new List<SceneWrapper>();
        foreach (string[] map in Maps)
        {
            SceneWrapper wrapper = Obj(map[0], maps.transform).AddComponent<SceneWrapper>();
            wrapper.scene = SceneRef(map[0]);
            wrapper.mapName = map[1];
            wrapper.description = map[2];
            wrapper.suggestedSettings = map[3];
            wrapper.thumbnail = new Sprite { name = map[0] + "Thumbnail" };
            // By default both sides use the first two team prefabs. Airfield's settings below need
            // at least four prefabs.
            wrapper.team0Default = teams[0];
            wrapper.team1Default = teams[1];
            wrappers.Add(wrapper);
        }
        // These settings depend on the order of Maps: index 1 is Airfield and index 2 is Forest
        // Crossing, so reordering Maps moves them to other maps.
        SceneWrapper airfield = wrappers[1];
        airfield.team0BotCount = 24;
        airfield.team1StartingTickets = 200;
        airfield.team1MaxTickets = 300;
        airfield.team0Default = teams[2];
        airfield.team1Default = teams[3];
        SceneWrapper forest = wrappers[2];
        // Forest Crossing has 16 bots a side and 15-second respawns, and team 1 has both its
        // vehicle flags cleared.
        forest.team0BotCount = forest.team1BotCount = 16;
        forest.team1HasVehicles = forest.team1UseVehicles = false;
        forest.team0RespawnDelay = forest.team1RespawnDelay = 15;
        return wrappers;
    }

    static GameObject ScrollView(string name, Transform parent)
    {
        GameObject view = Obj(name, parent);
        // Buttons added to the list stack up under this Content child with a vertical layout.
        Obj("Content", view.transform).AddComponent<VerticalLayoutGroup>();
        return view;
    }

    /// <summary>A button prefab with an image and a TextMesh Pro label, as the map and preset lists copy.</summary>
    static Button Template(string name)
    {
        // Made with Engine.Prefab rather than as a scene object, with a second prefab parented
        // under it as the label.
        GameObject template = Engine.Prefab(name);
        template.AddComponent<Image>().sprite = new Sprite { name = name + "Sprite" };
        Button button = template.AddComponent<Button>();
        GameObject label = Engine.Prefab("Text");
        label.AddComponent<TextMeshProUGUI>();
        // worldPositionStays false keeps the label's local transform under the template.
        label.transform.SetParent(template.transform, false);
        return button;
    }

    static InputField Field(string name, Transform parent, UnityEngine.Events.UnityAction<string> onEndEdit, string text)
    {
        InputField field = SceneKit.Field(name, parent);
        // The text is set before the listener is added, so the starting text never calls
        // onEndEdit.
        field.text = text;
        field.onEndEdit.AddListener(onEndEdit);
        return field;
    }

    static Slider Multiplier(string name, Transform parent, float min, float max, float value, UnityEngine.Events.UnityAction<float> onChange)
    {
        Slider slider = Slider(name, parent, min, max);
        // As with Field, the starting value is set before onChange is attached and so does not
        // call it.
        slider.value = value;
        slider.onValueChanged.AddListener(onChange);
        return slider;
    }
}
