/*
 * Plays scenes through scripted input commands and checks what the pause, respawn, end, spectator,
 * tutorial and command screens do to time scale, cursor, settings and the scene that follows. Each
 * battle test first writes the match settings into PlayerPrefs and loads a map through Battle. It
 * then steps the engine with Run commands and reads scene objects back through Match and Screen.
 * RunUntil and Teleport step the engine themselves, so assertions after them see the state some
 * frames later.
 */
using System;
using System.Linq;
using Invector.CharacterController;
using TMPro;
using UnityEngine;
using Xunit;

public class ScreensTests : Game
{
    /// <summary>
    /// The match's single container. Single throws when the scene has none or several, so a test
    /// that reaches it in the wrong scene fails here rather than on a null.
    /// </summary>
    static BotContainerController Match
    {
        get { return Engine.SceneComponents<BotContainerController>().Single(); }
    }

    /// <summary>
    /// Looks a scene object up by exact name, and Single fails on a missing or repeated name.
    /// Screens are looked up while they are hidden, and the activeSelf checks rely on that.
    /// </summary>
    static GameObject Screen(string name)
    {
        return Engine.SceneObjects().Single(go => go.name == name);
    }

    /// <summary>A small battle on the map, with the settings that Instant Action saves.</summary>
    static void Battle(string map, int bots, int tickets = 10)
    {
        // Both teams get the same bot and ticket counts. These must be in PlayerPrefs before
        // LoadScene: the end-screen test shows a newly loaded match taking its ticket counts from
        // the stored prefs.
        foreach (string team in new[] { "Team0", "Team1" })
        {
            PlayerPrefs.SetInt(team + "BotCount", bots);
            PlayerPrefs.SetInt(team + "TicketCount", tickets);
            PlayerPrefs.SetInt(team + "MaxTicketCount", 250);
        }
        Engine.LoadScene(map);
        // One step after loading lets the new scene run a frame before the test looks at it.
        Engine.Step();
    }

    static bool RunUntil(Func<bool> done, float seconds)
    {
        // The deadline is in unscaled time, so the wait still ends when the game has set the time
        // scale to 0, as on the end screen. done() is checked once more after the loop, so a
        // condition met on the last step counts and false means a timeout.
        float end = Time.unscaledTime + seconds;
        while (!done() && Time.unscaledTime < end) Engine.Step();
        return done();
    }

    /// <summary>Puts the player at a place, as walking there would, and lets the triggers see it.</summary>
    static void Teleport(Vector3 position)
    {
        // Three steps after the move let the trigger colliders register the new position.
        Match.player.transform.position = position;
        Engine.Run(3);
    }

    [Fact]
    public void EscPausesTheMatchResumeAppliesNewSettingsAndMainMenuLeavesIt()
    {
        // One bot a side. The player deploys as a rifleman at West Village before pausing.
        Battle(MatchScene.Riverside, 1);
        Run("click Rifleman", "click West Village", "click DeployButton", "wait 1");
        Run("key Escape");
        // While paused, time is stopped, the cursor is shown and the HUD is hidden.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.visible);
        Assert.False(Screen("PlayerHUD").activeSelf);
        // Settings changed while paused are field of view 80, detail distance 200 and jump rebound
        // to J. The asserts after resuming check that each one reached its component.
        Run("frames 1", "click SettingsButton", "click GraphicsAndAudioButton", "set NormalFovSlider 80", "set DetailDistanceSlider 200",
            "click SaveGraphicsButton", "click ControlsButton", "click Jump", "key J", "click CloseControlsButton");

        Run("key Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Screen("PlayerHUD").activeSelf);
        Assert.False(Cursor.visible);
        Assert.Equal(80f, UnityEngine.Object.FindObjectOfType<vThirdPersonCamera>().cameraFovOriginal);
        Assert.Equal(200f, UnityEngine.Object.FindObjectOfType<Terrain>().detailObjectDistance);
        Assert.Equal(KeyCode.J, Match.player.GetComponent<vThirdPersonInput>().jumpInput);

        Run("key Escape", "click MainMenuButton", "wait 1.1");
        Assert.Equal(MainMenuScene.Name, Engine.ActiveScene);
    }

    [Fact]
    public void ResumingOnTheRespawnScreenBringsItBackWithTheCursor()
    {
        // With no bots and no deploy the player is still on the respawn screen, so pausing and
        // resuming must bring that screen back rather than the HUD.
        Battle(MatchScene.Riverside, 0);
        Run("key Escape", "key Escape");
        Assert.True(Screen("RespawnScreen").activeSelf);
        Assert.True(Cursor.visible);
        Assert.Equal(1f, Time.timeScale);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheEndScreenLeadsToTheNextBattleWithItsSuggestedSettingsOrToTheMainMenu(bool next)
    {
        Battle(MatchScene.Riverside, 0, 5);
        // Raising every objective's team0Count to 30 ends the battle by capture, as the victory
        // text checked below reports, and time stops.
        foreach (BasicObjective objective in Engine.SceneComponents<BasicObjective>()) objective.team0Count = 30;
        Assert.True(RunUntil(() => Time.timeScale == 0f, 30f));
        // Resuming from the pause menu after the battle keeps time stopped.
        Run("key Escape", "key Escape");
        Assert.True(Screen("EndScreen").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        string shown = Run("show");
        Assert.Contains("EndScreen/Tickets: Allied Forces Victorious!", shown);
        Assert.Contains("EndScreen/VictoryType: Allied forces captured all control points", shown);
        Assert.Contains("NextBattleButton/NextBattleLabel: Continue to Airfield", shown);

        // Both exits must put the time scale back to 1, whether they load the next map or the
        // menu.
        Run(next ? "click NextBattleButton" : "click MainMenuButton", "frames 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(next ? MatchScene.Airfield : MainMenuScene.Name, Engine.ActiveScene);
        if (next)
        {
            // The next battle takes the end screen's suggested team 1 tickets, 200 of a 300
            // maximum, through PlayerPrefs, and the new match reads the same values. Team 0's bot
            // count carries over from the prefs.
            Assert.Equal(new[] { 200, 300 }, new[] { PlayerPrefs.GetInt("Team1TicketCount"), PlayerPrefs.GetInt("Team1MaxTicketCount") });
            Assert.Equal(new[] { 200, 300 }, new[] { Match.team1TicketCount, Match.team1MaxTicketCount });
            Assert.Equal(PlayerPrefs.GetInt("Team0BotCount"), Match.team0Bots.Count);
        }
    }

    [Fact]
    public void LeavingTheEndScreenOnceTimeHasStoppedKeepsTimeRunning()
    {
        Battle(MatchScene.Riverside, 0, 5);
        foreach (BasicObjective objective in Engine.SceneComponents<BasicObjective>()) objective.team0Count = 30;
        Assert.True(RunUntil(() => Time.timeScale == 0f, 30f));
        // Unlike the theory above, the menu button is clicked as soon as time stops, without
        // passing through the pause menu.
        Run("click MainMenuButton");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheSpectatorCameraFliesWithTheKeysAndBackspaceReturnsToTheRespawnScreen()
    {
        Battle(MatchScene.Riverside, 0);
        // With no bots the player sits on the respawn screen, where spectating swaps the
        // third-person camera for a spectator camera.
        Run("click SpectateButton");
        SpectateCamera spectator = UnityEngine.Object.FindObjectOfType<SpectateCamera>();
        Vector3 start = spectator.transform.position;
        Assert.False(Screen("RespawnScreen").activeSelf);
        Assert.False(UnityEngine.Object.FindObjectOfType<vThirdPersonCamera>().enabled);

        // Holding W for 50 frames must carry the camera 10 m, checked to one decimal place.
        Run("hold W 50");
        Assert.Equal(10f, Vector3.Distance(start, spectator.transform.position), 1);
        // Backspace destroys the spectator camera and brings back the respawn screen and the
        // third-person camera.
        Run("key Backspace", "frames 1");
        Assert.True(Screen("RespawnScreen").activeSelf);
        Assert.True(UnityEngine.Object.FindObjectOfType<vThirdPersonCamera>().enabled);
        Assert.Null(UnityEngine.Object.FindObjectOfType<SpectateCamera>());
    }

    [Fact]
    public void TrainingZonesShowTheirLessonTheTankRangeAndTheSupplyTentAct()
    {
        // The training scene is loaded directly, so no Battle prefs apply, and the player deploys
        // at the training camp.
        Engine.LoadScene(MainMenuScene.TrainingSceneName);
        Run("frames 1", "click Rifleman", "click Training Camp", "click DeployButton", "frames 1");
        // There must be exactly one zone per TutorialType value, so a new enum value needs a new
        // zone in the scene.
        Assert.Equal(Enum.GetValues(typeof(TutorialType)).Length, Engine.SceneComponents<TutorialZone>().Count());
        GameObject canvas = Screen("TutorialCanvas");
        TutorialZone shooting = GameObject.Find("SHOOTINGZone").GetComponent<TutorialZone>();

        Teleport(shooting.transform.position);
        Assert.True(canvas.activeSelf);
        Assert.Equal("Shooting", Find<TextMeshProUGUI>("TutorialTitle").text);
        Assert.StartsWith("Fire: Left Mouse Button\nAim: Right Mouse Button\nReload: R\nChange Weapon: B\n", Find<TextMeshProUGUI>("TutorialDescription").text);
        Assert.False(shooting.indicator.activeSelf);
        // Pausing hides the tutorial canvas, and resuming shows it again while the player is still
        // inside the zone.
        Run("key Escape");
        Assert.False(canvas.activeSelf);
        Run("key Escape", "frames 1");
        Assert.True(canvas.activeSelf);

        // A point outside every zone hides the lesson.
        Teleport(new Vector3(-20f, 0f, -60f));
        Assert.False(canvas.activeSelf);

        // South of the training tank the player walks up to it (its lesson shows), gets in and drives into the range.
        GameObject target = Screen("TankTarget0");
        Teleport(new Vector3(-60f, 0f, 10f));
        Run("hold W 100");
        Assert.StartsWith("Enter/Exit: E\n", Find<TextMeshProUGUI>("TutorialDescription").text);
        // Before the player drives in, neither the tank indicator nor the range target is shown.
        // Driving 300 frames into the range shows the target.
        Assert.False(Screen("TankIndicator").activeSelf || target.activeSelf);
        Run("key E", "hold W 300");
        Assert.True(target.activeSelf);
        Run("key E", "frames 2");

        // Out of the spawn protection, the supply tent takes the player back to the respawn screen.
        Teleport(GameObject.Find("SupplyTent").transform.position);
        // The respawn screen may take several frames to appear, so up to 5 s are allowed.
        Assert.True(RunUntil(() => Screen("RespawnScreen").activeSelf, 5f));
    }

    [Theory]
    [InlineData(3)]
    [InlineData(0)]
    public void HoldingTheCommandKeyShowsTheRoseWhoseOrdersReachTheFriendlyBotsNearby(int friendlies)
    {
        // The error count is read before the battle, so the final check catches any error logged
        // while commanding.
        int errors = Engine.ErrorCount;
        PlayerPrefs.SetInt("Team1BotCount", 2);
        Battle(MatchScene.Riverside, friendlies);
        Run("click Rifleman", "click West Village", "click DeployButton", "frames 5", "press X");
        Assert.True(Screen("CommandRose").activeSelf);
        Assert.True(Cursor.visible);
        var bots = Match.team0Bots.Select(b => b.GetComponent<BasicBotController>()).ToList();
        // With no friendlies the bot list is empty, every Assert.All over it passes trivially, and
        // range stays 0. With three, range keeps the first bot's shoot range, which every bot is
        // checked against at the end.
        float range = friendlies > 0 ? bots[0].shootRange : 0f;

        Run("click RecruitButton");
        Assert.All(bots, bot => Assert.True(bot.followingPlayer && bot.beingCommanded));
        // Only friendly bots are commanded. The enemy bots must stay untouched.
        Assert.All(Match.team1Bots, bot => Assert.False(bot.GetComponent<BasicBotController>().beingCommanded));
        Run("click HoldPositionButton");
        Assert.Equal("Current Order: Hold", Find<TextMeshProUGUI>("CurrentOrder").text);
        Assert.All(bots, bot => Assert.True(bot.movingToCommandedPosition && !bot.followingPlayer));
        // Markers are the nodes with an enabled renderer. Each must follow one commanded bot, in
        // the bots' order, and be coloured red.
        var markers = Engine.SceneComponents<CommandedSoliderNodeController>().Where(n => n.GetComponent<MeshRenderer>().enabled).ToList();
        Assert.Equal(bots.Select(b => b.gameObject), markers.Select(n => n.objectToFollow));
        Assert.All(markers, node => Assert.Equal(Color.red, node.GetComponent<MeshRenderer>().material.color));
        Run("click TakeCoverButton");
        Assert.All(bots, bot => Assert.True(bot.GetComponent<vThirdPersonController>().isCrouching));
        Run("click GetUpButton", "click MoveToPositionButton");
        Assert.All(bots, bot => Assert.False(bot.GetComponent<vThirdPersonController>().isCrouching));
        // The move order spawns a move-to icon clone, which must be active.
        Assert.True(GameObject.Find("MoveToIcon(Clone)").activeInHierarchy);

        Run("click DismissButton", "release X");
        Assert.All(bots, bot => Assert.False(bot.beingCommanded));
        // Recruit, hold and move doubled the ranges once; the dismissal gives them back.
        Assert.All(bots, bot => Assert.Equal(range, bot.shootRange));
        Assert.False(Screen("CommandRose").activeSelf);
        Assert.Equal(errors, Engine.ErrorCount);
    }
}
