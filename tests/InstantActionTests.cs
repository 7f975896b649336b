/*
 * Tests the Instant Action panel of the main menu. Map buttons load each map's own values into the
 * team fields, each field parses and clamps its own input, presets are saved to disk, and Deploy
 * writes PlayerPrefs. Open sets the reported processor clock before loading the menu, because the
 * starting bot counts depend on it, and returns the panel component the tests read. Buttons lists
 * the names of a scroll view's entries in display order.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InstantActionTests : Game
{
    InstantAction Open(int mhz = 2800)
    {
        Engine.SetProcessorFrequency(mhz);
        Engine.LoadScene(MainMenuScene.Name);
        Run("frames 1", "click InstantActionButton");
        return Find<InstantAction>("InstantActionPanel");
    }

    static string[] Buttons(GameObject scrollView)
    {
        // The entries live under the scroll view's first child, the content object.
        Transform content = scrollView.transform.GetChild(0);
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name).ToArray();
    }

    [Fact]
    public void SetUpABattleFromAMapAndDeployIt()
    {
        InstantAction ia = Open();
        // Maps are listed alphabetically.
        Assert.Equal(new[] { "Airfield", "ForestCrossing", "Riverside" }, Buttons(ia.mapSelectScrollView));
        Assert.Equal(new[] { "Americans", "British" }, ia.team0Dropdown.options.Select(o => o.text));
        Assert.Equal(new[] { "Germans", "Italians" }, ia.team1Dropdown.options.Select(o => o.text));
        Assert.Equal("24", ia.team0BotCountInput.text);

        // Clicking a map writes its description and its own bot and ticket values into the fields,
        // and stores its team 1 choice at once.
        Run("click Airfield");
        Assert.Equal("Airfield: \nAn airfield held by the Axis.", ia.mapDescription.text);
        Assert.Equal(new[] { "18", "24", "200", "300" },
            new[] { ia.team0BotCountInput.text, ia.team1BotCountInput.text, ia.team1TicketCountInput.text, ia.team1MaxTicketCountInput.text });
        Assert.Equal("Italians", PlayerPrefs.GetString("selectedTeam1", ""));
        Assert.Equal(3f, ia.team0AggressivenessMultiplierSlider.value);
        Assert.False(ia.botCountWarningPanel.activeSelf);

        Run("set Team0BotCountInput 30", "set Team0RespawnDelayInput 2", "set Team0TicketCountInput 300", "set ReverseTeamsToggle on");
        // A bot count of 30 shows the warning, a respawn delay of 2 is raised to 5, and 300
        // tickets are cut to 250.
        Assert.True(ia.botCountWarningPanel.activeSelf);
        Assert.Equal("5", ia.team0RespawnDelayInput.text);
        Assert.Equal("250", ia.team0TicketCountInput.text);

        // The error count is taken before deploying, so the check afterward shows the Airfield
        // load logged nothing new.
        int errors = Engine.ErrorCount;
        Run("click DeployButton", "wait 1.1");
        Assert.Equal(30, PlayerPrefs.GetInt("Team0BotCount", 0));
        Assert.Equal(24, PlayerPrefs.GetInt("Team1BotCount", 0));
        Assert.Equal(250, PlayerPrefs.GetInt("Team0TicketCount", 0));
        Assert.Equal(300, PlayerPrefs.GetInt("Team1MaxTicketCount", 0));
        Assert.Equal(5, PlayerPrefs.GetInt("team0RespawnDelay", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("Team", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("reverseTeams", 0));
        Assert.Equal(3f, PlayerPrefs.GetFloat("team1AggressivenessMultiplier", 0f));
        Assert.Equal("British", PlayerPrefs.GetString("selectedTeam0", ""));
        Assert.Equal("Airfield", Engine.ActiveScene);
        Assert.Equal(errors, Engine.ErrorCount);
    }

    [Fact]
    public void PresetsAreSavedListedAppliedSkippedWhenDamagedAndDeleted()
    {
        InstantAction ia = Open();
        Run("click Riverside", "set Team0BotCountInput 40", "set Team1Dropdown Italians", "set PresetNameInput Big Battle", "click SavePresetButton");
        string folder = Path.Combine(Application.persistentDataPath, "savedPresets");
        // The preset is saved under its upper-cased name as a .txt file in savedPresets under
        // persistentDataPath.
        Assert.True(File.Exists(Path.Combine(folder, "BIG BATTLE.txt")));
        // Two files that are not a preset object are added to the folder: one is not JSON at all,
        // the other is a JSON array.
        File.WriteAllText(Path.Combine(folder, "BROKEN.txt"), "{ not json");
        File.WriteAllText(Path.Combine(folder, "LIST.txt"), "[1,2]");

        Restart(MainMenuScene.Name);
        Run("click InstantActionButton");
        ia = Find<InstantAction>("InstantActionPanel");
        // Only the valid preset gets a button, named in the case it was typed; the two bad files
        // are skipped without failing the list.
        Assert.Equal(new[] { "Big BattlePresetButton" }, Buttons(ia.presetsScrollView));
        Run("click Big BattlePresetButton");
        Assert.Equal("40", ia.team0BotCountInput.text);
        Assert.Equal("Italians", ia.team1Dropdown.options[ia.team1Dropdown.value].text);
        Assert.Equal(40, PlayerPrefs.GetInt("Team0BotCount", 0));

        // A frame passes after deleting, before the list is read again.
        Run("click DeleteAllPresetsButton", "frames 1");
        Assert.Empty(Buttons(ia.presetsScrollView));
        Assert.False(File.Exists(Path.Combine(folder, "BIG BATTLE.txt")));
    }

    [Theory]
    [InlineData(3600, "32")]
    [InlineData(3400, "27")]
    [InlineData(2999, "24")]
    [InlineData(2400, "19")]
    [InlineData(1999, "16")]
    public void TheProcessorClockScalesTheStartingBotCounts(int mhz, string bots)
    {
        // Team 1's count is read straight after the panel opens, before any map is clicked, so it
        // comes from the clock alone.
        Assert.Equal(bots, Open(mhz).team1BotCountInput.text);
    }

    [Fact]
    public void EachMapButtonKeepsItsOwnSettingsAfterSorting()
    {
        // At 3600 MHz the panel opens with 32 for team 1, as in the clock test.
        InstantAction ia = Open(3600);
        Run("click ForestCrossing");
        Assert.StartsWith("Forest Crossing: \nA crossroads", ia.mapDescription.text);
        Assert.Equal(new[] { "16", "15" }, new[] { ia.team1BotCountInput.text, ia.team1RespawnDelayInput.text });
        // Forest Crossing turns team 1's vehicles off and hides the toggle; Riverside turns them
        // on and shows it.
        Assert.False(ia.team1HasVehiclesToggle.isOn || ia.team1HasVehiclesToggle.gameObject.activeSelf);
        Assert.Equal(3f, ia.team1AggressivenessMultiplierSlider.value);

        Run("click Riverside");
        Assert.Equal(new[] { "32", "10" }, new[] { ia.team1BotCountInput.text, ia.team1RespawnDelayInput.text });
        Assert.True(ia.team1HasVehiclesToggle.isOn && ia.team1HasVehiclesToggle.gameObject.activeSelf);
        Assert.Equal(2.5f, ia.team1AggressivenessMultiplierSlider.value);
        Assert.Equal("Americans", ia.team0Dropdown.options[ia.team0Dropdown.value].text);
    }

    [Fact]
    public void FieldsFallBackAndClampAsEachHandlerSays()
    {
        InstantAction ia = Open();
        Run("set Team0BotCountInput many", "set Team1BotCountInput many", "set Team1RespawnDelayInput soon",
            "set Team1VehicleDelayInput 1", "set Team1TicketCountInput 100", "set Team1MaxTicketCountInput 50",
            "set Team0TicketsGainedInput -4");
        // Unparsable bot counts become 0 and an unparsable respawn delay becomes 10. A vehicle
        // delay of 1 is raised to 5, a maximum of 50 is raised to the 100 tickets, and -4 tickets
        // gained becomes 0.
        Assert.Equal(new[] { "0", "0", "10", "5", "100", "0" },
            new[] { ia.team0BotCountInput.text, ia.team1BotCountInput.text, ia.team1RespawnDelayInput.text,
                ia.team1VehicleDelayInput.text, ia.team1MaxTicketCountInput.text, ia.team0TicketsGainedInput.text });
        // Text that does not parse gives 15 for tickets gained, unlike the 0 that a negative
        // number gives.
        Run("set Team0TicketsGainedInput lots");
        Assert.Equal("15", ia.team0TicketsGainedInput.text);
    }

    [Fact]
    public void TheDeployedTogglesComeBackWhenTheMenuOpensAgain()
    {
        Open();
        // The toggles are stored on Deploy and read back when the restarted menu opens.
        Run("set Team0HasArtilleryToggle off", "set ReverseTeamsToggle on", "set Team1SpecialAbilityToggle off", "click DeployButton");
        Restart(MainMenuScene.Name);
        InstantAction ia = Engine.SceneComponents<InstantAction>().Single();
        Assert.False(ia.team0HasArtilleryToggle.isOn || ia.team1SpecialAbilityToggle.isOn);
        // A toggle that was not touched keeps its default, as team 1's artillery does.
        Assert.True(ia.reverseTeamsToggle.isOn && ia.team1HasArtilleryToggle.isOn);
    }
}
