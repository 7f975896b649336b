/*
 * Exercises the title screen and the main menu panels. Each test loads a scene, feeds text
 * commands to Run, and then reads UI fields, PlayerPrefs, screen and quality settings and the
 * audio mixer. The settings tests follow one pattern: change values through a panel, check what is
 * applied at once, Restart the main menu scene, and check that the values come back. Logged
 * captures console output for actions, such as opening links, whose only visible effect is what
 * they print.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class FrontEndTests : Game
{
    /// <summary>
    /// Searches all scene objects, inactive ones included, so a closed panel is still found; Single
    /// throws unless exactly one object has that name.
    /// </summary>
    static bool IsOpen(string panel)
    {
        return Engine.SceneObjects().Single(go => go.name == panel).activeSelf;
    }

    static float Mixer(string parameter)
    {
        // Reads the exposed parameter through the settings panel's master mixer.
        Find<SettingsMenu>("GraphicsAndAudioPanel").audioMixerMaster.GetFloat(parameter, out float value);
        return value;
    }

    static string Logged(params string[] commands)
    {
        // Console output goes to a StringWriter only while the commands run; the finally restores
        // the old writer even when a command throws, so later output is not swallowed.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Run(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    static void OpenMainMenu()
    {
        Engine.LoadScene(MainMenuScene.Name);
        // One frame runs so the freshly loaded menu has started before a test reads or clicks it.
        Run("frames 1");
    }

    [Fact]
    public void TitleHidesTheCursorAndLoadsTheMainMenuAfterFiveSecondsAndTheFade()
    {
        Engine.LoadScene(TitleScene.Name);
        Run("frames 1");
        // The title hides the cursor within its first frame.
        Assert.False(Cursor.visible);
        Run("wait 5.5");
        // The title is still showing 5.5 seconds in, because the fade after the five seconds has
        // not finished; one more second brings the main menu, with the cursor back.
        Assert.Equal(TitleScene.Name, Engine.ActiveScene);
        Run("wait 1");
        Assert.Equal(MainMenuScene.Name, Engine.ActiveScene);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void AnyKeyOnTheTitleLoadsTheMainMenuAtOnce()
    {
        Engine.LoadScene(TitleScene.Name);
        // Return stands in for any key, and 1.1 seconds covers the switch.
        Run("key Return", "wait 1.1");
        Assert.Equal(MainMenuScene.Name, Engine.ActiveScene);
    }

    [Fact]
    public void MainMenuClosesItsPanelsRemovesItsOwnButtonAndShowsOneBackground()
    {
        OpenMainMenu();
        string[] panels = { "InstantActionPanel", "TypesOfSettingsPanel", "GraphicsAndAudioPanel", "GameplaySettingsPanel", "ControlsPanel", "CreditsPanel" };
        Assert.All(panels, panel => Assert.False(IsOpen(panel)));
        Assert.Null(GameObject.Find("MainMenuButton"));
        // Exactly one active object's name starts with Background, leaving out the Backgrounds
        // container itself.
        Assert.Single(Engine.SceneObjects(), go => go.name.StartsWith("Background") && go.activeSelf && go.name != "Backgrounds");

        // Panels open on top of one another and close one at a time, so clicking through them
        // checks what each button opens and closes.
        Run("click SettingsButton", "click ControlsButton");
        Assert.True(IsOpen("TypesOfSettingsPanel") && IsOpen("ControlsPanel"));
        Run("click CloseControlsButton", "click CloseSettingsTypesButton", "click CreditsButton");
        Assert.False(IsOpen("ControlsPanel") || IsOpen("TypesOfSettingsPanel"));
        Assert.True(IsOpen("CreditsPanel"));
        Run("click CloseCreditsButton", "click InstantActionButton");
        Assert.False(IsOpen("CreditsPanel"));
        Assert.True(IsOpen("InstantActionPanel"));
    }

    [Fact]
    public void MainMenuLinksWorkshopTrainingAndQuit()
    {
        OpenMainMenu();
        // The link and Workshop buttons are checked only by what they print to the console.
        string log = Logged("click NewsButton", "click DiscordButton", "click WorkshopBrowseButton", "click WorkshopUploadButton");
        Assert.Contains("OpenURL: https://example.com/news", log);
        Assert.Contains("OpenURL: https://example.com/discord", log);
        Assert.Contains("steam_ugc_browse", log);
        Assert.Contains("steam_ugc_upload", log);

        // The error count is taken before training loads, so the equality below means the load
        // logged no new error.
        int errors = Engine.ErrorCount;
        Run("click TrainingButton", "wait 1.1");
        Assert.Equal(1, PlayerPrefs.GetInt("Team", 0));
        Assert.Equal(MainMenuScene.TrainingSceneName, Engine.ActiveScene);
        Assert.Equal(errors, Engine.ErrorCount);

        // Restarts the main menu, since the training scene is active at this point.
        Restart(MainMenuScene.Name);
        Run("click QuitButton");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void GraphicsAndAudioSettingsApplySaveAndComeBackAfterARestart()
    {
        OpenMainMenu();
        Run("click SettingsButton", "click GraphicsAndAudioButton");
        SettingsMenu s = Find<SettingsMenu>("GraphicsAndAudioPanel");
        Assert.Equal(new[] { "120", "60", "30", "150", "50" },
            new[] { s.corpseDelayInput.text, s.normalFovText.text, s.aimedFovText.text, s.detailDistanceText.text, s.detailDensityText.text });
        // Defaults are master volume 0 on the mixer, full screen, and quality level 5.
        Assert.Equal(0f, Mixer("Master_Volume"));
        Assert.True(Screen.fullScreen);
        Assert.Equal(5, QualitySettings.GetQualityLevel());

        // Each set command feeds a value to the named control as if the player had changed it.
        Run("set MasterVolumeSlider 0.1", "set CorpseDelayInput 900", "set FullscreenToggle off", "set VSyncToggle off",
            "set QualityDropdown 2", "set MotionBlurToggle on", "set NormalFovSlider 75.9", "set ResolutionDropdown 0",
            "set DetailDensitySlider 0.257");
        // 0.1 on the slider comes out as -20 on the mixer, which is the value of 20·log10(0.1).
        Assert.Equal(-20f, Mixer("Master_Volume"), 3);
        // A corpse delay of 900 is stored as 600, and a density of 0.257 shows as 25.
        Assert.Equal("600", s.corpseDelayInput.text);
        Assert.Equal("25", s.detailDensityText.text);
        Assert.False(Screen.fullScreen);
        Assert.Equal(0, QualitySettings.vSyncCount);
        // Resolution entry 0 gives a screen 1280 wide.
        Assert.Equal(1280, Screen.width);
        // Save closes the panel; after the Restart each value must come back from storage, not
        // from the live menu.
        Run("click SaveGraphicsButton");
        Assert.False(IsOpen("GraphicsAndAudioPanel"));

        Restart(MainMenuScene.Name);
        Run("click SettingsButton", "click GraphicsAndAudioButton");
        s = Find<SettingsMenu>("GraphicsAndAudioPanel");
        Assert.Equal("600", s.corpseDelayInput.text);
        // The field of view of 75.9 comes back shown as 75.
        Assert.Equal("75", s.normalFovText.text);
        Assert.Equal(-20f, Mixer("Master_Volume"), 3);
        Assert.True(s.motionBlurToggle.isOn);
        Assert.False(s.fullscreenToggle.isOn || Screen.fullScreen);
        Assert.Equal(2, s.qualityDropdown.value);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(0, s.resolutionDropdown.value);
        Assert.Equal(1280, Screen.width);
    }

    [Theory]
    [InlineData("abc", "120")]
    [InlineData("0", "1")]
    public void CorpseDelayFallsBackOrClampsAsWritten(string typed, string stored)
    {
        OpenMainMenu();
        // Text that does not parse falls back to 120, and 0 is raised to 1; the field and the
        // stored CorpseDurationDelay both show the result.
        Run("click SettingsButton", "click GraphicsAndAudioButton", "set CorpseDelayInput " + typed);
        Assert.Equal(stored, Find<InputField>("CorpseDelayInput").text);
        Assert.Equal(int.Parse(stored), PlayerPrefs.GetInt("CorpseDurationDelay", -1));
    }

    [Fact]
    public void ASavedResolutionThatTheScreenLacksFallsBackToTheLastOne()
    {
        // No listed resolution matches the stored string. The screen starts at 1280 by 720, so the
        // width read after the menu opens is the one the menu chose.
        PlayerPrefs.SetString("ResolutionString", "1 x 1 @ 1Hz");
        Screen.SetResolution(1280, 720, true);
        OpenMainMenu();
        // The menu falls back to the last entry of Screen.resolutions.
        Assert.Equal(Screen.resolutions.Last().width, Screen.width);
    }

    [Fact]
    public void GameplaySettingsApplySaveAndComeBackAfterARestart()
    {
        OpenMainMenu();
        Run("click SettingsButton", "click GameplaySettingsButton");
        GameplaySettingsMenu g = Find<GameplaySettingsMenu>("GameplaySettingsPanel");
        Assert.Equal("DEFAULT NAME", g.playerNameInput.text);
        Assert.Equal("1.00x", g.damageMultiplierValueText.text);
        Assert.Equal("5.00/10", g.weaponAccuracyValueText.text);

        // All the changes are made and saved in one run of commands.
        Run("set PlayerNameInput john", "set DamageMultiplierSlider 1.5", "set CorpseMultiplierSlider 2.5",
            "set FriendlyFireToggle off", "set ObjectiveTextFontSizeSlider 30", "click SaveGameplayButton");
        // The field keeps the name as typed while the stored display name is upper case, and after
        // the restart the field shows the stored upper-case form.
        Assert.Equal("john", g.playerNameInput.text);
        Assert.Equal("JOHN", PlayerPrefs.GetString("playerDisplayName", ""));
        Assert.Equal("1.50x", g.damageMultiplierValueText.text);
        // A corpse multiplier of 2.5 shows its warning text, yet after the restart the slider
        // holds 2, not 2.5.
        Assert.Equal("2.5x as many corpses as bots - NOT RECOMMENDED!!!", g.corpseMultiplierValueText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("friendlyFire", 1));
        Assert.False(IsOpen("GameplaySettingsPanel"));

        Restart(MainMenuScene.Name);
        Run("click SettingsButton", "click GameplaySettingsButton");
        g = Find<GameplaySettingsMenu>("GameplaySettingsPanel");
        Assert.Equal("JOHN", g.playerNameInput.text);
        Assert.False(g.friendlyFireToggle.isOn);
        Assert.Equal(1.5f, g.damageMultiplierSlider.value);
        Assert.Equal(2f, g.corsepMultiplierSlider.value);
        Assert.Equal(30f, g.objectiveTextFontSizeSlider.value);
    }

    [Fact]
    public void AnEmptyPlayerNameIsKeptEmptyRatherThanTheDefault()
    {
        OpenMainMenu();
        // The name is set and then cleared by a set with no value; after a restart the field is
        // empty, not DEFAULT NAME.
        Run("click SettingsButton", "click GameplaySettingsButton", "set PlayerNameInput john", "set PlayerNameInput");
        Restart(MainMenuScene.Name);
        Run("click SettingsButton", "click GameplaySettingsButton");
        Assert.Equal("", Find<InputField>("PlayerNameInput").text);
    }

    [Fact]
    public void ControlsRebindOnTheNextKeySaveSlidersAndTogglesAndReset()
    {
        OpenMainMenu();
        Run("click SettingsButton", "click ControlsButton");
        Controls c = Find<Controls>("ControlsPanel");
        Assert.Equal("W", c.forward.text);
        Assert.Equal("3.0", c.xText.text);

        // Clicking Forward waits for the next key. UpArrow is then shown and written to
        // PlayerPrefs at once, with no save button.
        Run("click Forward", "key UpArrow", "set XSensitivitySlider 5", "set AimToggle off");
        Assert.Equal("UpArrow", c.forward.text);
        Assert.Equal("UpArrow", PlayerPrefs.GetString("Forward", ""));
        // Sensitivity is shown with one decimal, so 5 reads 5.0.
        Assert.Equal("5.0", c.xText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("aimToggle", 1));

        Restart(MainMenuScene.Name);
        Run("click SettingsButton", "click ControlsButton");
        c = Find<Controls>("ControlsPanel");
        Assert.Equal("UpArrow", c.forward.text);
        Assert.Equal(5f, c.xSensitivitySlider.value);
        Assert.False(c.aimToggle.isOn);

        // Reset restores W both on screen and in PlayerPrefs.
        Run("click ResetControlsButton");
        Assert.Equal("W", c.forward.text);
        Assert.Equal("W", PlayerPrefs.GetString("Forward", ""));
    }

    [Fact]
    public void ARebindTakesTheFirstHeldKeyInKeyCodeOrder()
    {
        OpenMainMenu();
        Run("click SettingsButton", "click ControlsButton", "click Jump");
        // Z and B are held in the same frame, and B wins because it comes before Z in KeyCode
        // order.
        Input.Press(KeyCode.Z);
        Input.Press(KeyCode.B);
        Engine.Step();
        Assert.Equal("B", Find<Controls>("ControlsPanel").jump.text);
    }
}
