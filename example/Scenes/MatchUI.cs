/*
 * Build makes the UIRoot canvas and then hangs each screen under it, filling every component field
 * with objects created by the same helpers. The HUD scoreboard is made first so the player HUD can
 * share the instance that UIRoot holds, while the end screen builds its own scoreboard and returns
 * it for endgameScoreboardUI. The next battle's scene and name come from the map's layout and end
 * up in a SceneWrapper on the end screen. The main menu prefab is passed through for the end
 * screen's menu loading.
 */
using Invector.CharacterController;
using RenveVex.KTP;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The match's UIRoot canvas as a map scene holds it: the player's HUD, the respawn (deploy)
/// screen, the end screen, the command rose, the two scoreboards and the fade overlay, every field
/// that the screens read wired as the inspector wires it.
/// </summary>
public static class MatchUI
{
    public static UIRoot Build(string nextBattleScene, string nextBattleName, GameObject mainMenuPrefab)
    {
        GameObject canvas = Canvas("UIRoot");
        UIRoot root = canvas.AddComponent<UIRoot>();
        root.neutralFlagIcon = new Sprite { name = "NeutralFlag" };
        root.tankCanvasImagesUIPrefab = TankCanvasImages();

        // Created before BuildPlayerUI so the HUD and UIRoot share this one scoreboard.
        root.scoreboardUI = Scoreboard("Scoreboard", canvas.transform);
        BuildPlayerUI(canvas.transform, root.scoreboardUI);
        BuildRespawnUI(canvas.transform);
        // The end screen's own scoreboard, separate from the HUD's.
        root.endgameScoreboardUI = BuildEndgameUI(canvas.transform, nextBattleScene, nextBattleName, mainMenuPrefab);
        BuildCommandRose(canvas.transform);
        return root;
    }

    /// <summary>
    /// Creates a child object carrying only an Image.
    /// </summary>
    static Image Img(string name, Transform parent)
    {
        return Obj(name, parent).AddComponent<Image>();
    }

    /// <summary>The tank HUD canvas that UIRoot keeps hidden until a tank needs it.</summary>
    static GameObject TankCanvasImages()
    {
        // A prefab rather than a scene object: its four image children are prefabs too, parented
        // without keeping world positions.
        GameObject prefab = Engine.Prefab("TankCanvasImages");
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<Canvas>();
        foreach (string name in new[] { "TankCrosshair", "TankSightOverlay", "Reloading_Circle", "Damage_Warning" })
        {
            GameObject image = Engine.Prefab(name);
            image.AddComponent<Image>();
            image.transform.SetParent(prefab.transform, false);
        }
        return prefab;
    }

    static BasicScoreboardUI Scoreboard(string name, Transform parent)
    {
        BasicScoreboardUI board = Obj(name, parent).AddComponent<BasicScoreboardUI>();
        // The scoreboard's panel and its three text columns are its children, so names, kills and
        // deaths are separate texts.
        GameObject panel = Obj(name + "Panel", board.transform);
        panel.AddComponent<Image>();
        board.scoreboardPanel = panel;
        board.scoreboardNamesText = Tmp("Names", panel.transform);
        board.scoreboardKillsText = Tmp("Kills", panel.transform);
        board.scoreboardDeathsText = Tmp("Deaths", panel.transform);
        return board;
    }

    static void BuildPlayerUI(Transform parent, BasicScoreboardUI scoreboard)
    {
        GameObject hud = Obj("PlayerHUD", parent);
        Transform p = hud.transform;
        BasicPlayerUI ui = hud.AddComponent<BasicPlayerUI>();
        ui.scoreboardUI = scoreboard;
        ui.reloadTimerImage = Img("ReloadTimer", p);
        ui.crosshair = Img("Crosshair", p);
        ui.scope = Img("Scope", p);
        GameObject objectiveStatus = Obj("ObjectiveStatus", p);
        objectiveStatus.AddComponent<Image>();
        ui.objectiveStatusFill = Img("ObjectiveStatusFill", objectiveStatus.transform);
        ui.objectiveNameText = Tmp("ObjectiveName", objectiveStatus.transform);
        // The objective status starts hidden, and its fill and name are hidden with it.
        objectiveStatus.SetActive(false);
        GameObject health = Obj("HealthIcon", p);
        health.AddComponent<Image>();
        ui.HealthIconFill = Img("HealthIconFill", health.transform);
        ui.HealthText = Tmp("Health", health.transform);
        ui.HitImage = Img("HitOverlay", p);
        // The hit and heal overlays start fully transparent, tinted red and green respectively.
        ui.HitImage.color = new Color(1f, 0f, 0f, 0f);
        ui.HealthImage = Img("HealOverlay", p);
        ui.HealthImage.color = new Color(0f, 1f, 0f, 0f);
        ui.specialAbilityIconFill = Img("SpecialAbilityIcon", p);
        ui.specialAbilityKeyText = Tmp("SpecialAbilityKey", p);
        ui.GrenadeIconFill = Img("GrenadeIcon", p);
        // The grenade label is a uGUI Text created by Label, not a TextMesh Pro text, and starts
        // with the word Grenade.
        ui.GrenadeText = Label("GrenadeLabel", p, "Grenade");
        ui.grenadeKeyText = Tmp("GrenadeKey", p);
        ui.commandIcon = Img("CommandIcon", p);
        ui.commandText = Tmp("CommandKey", p);
        ui.cameraIcon = Img("CameraIcon", p);
        ui.cameraText = Tmp("CameraKey", p);
        ui.AmmoText = Tmp("Ammo", p);
        ui.objectiveText = Tmp("ObjectiveMessage", p);
        // The timer is also a uGUI Text, and it starts empty.
        ui.timer = Label("Timer", p, "");
        ui.team0Icon = Img("Team0Icon", p);
        ui.team1Icon = Img("Team1Icon", p);
        ui.team0TicketCountText = Tmp("Team0Tickets", p);
        ui.team1TicketCountText = Tmp("Team1Tickets", p);
        ui.team0FlagCountText = Tmp("Team0Flags", p);
        ui.team1FlagCountText = Tmp("Team1Flags", p);
        ui.supplyCrateIcon = new Sprite { name = "SupplyCrateIcon" };
        ui.vehicleDepotIcon = new Sprite { name = "VehicleDepotIcon" };
        // The kill feed asset draws its lines here (the stand-in keeps them in Ticker.LiveItems).
        ui.gameFeedTicker = Obj("GameFeedTicker", p);
    }

    static void BuildRespawnUI(Transform parent)
    {
        GameObject screen = Obj("RespawnScreen", parent);
        Transform p = screen.transform;
        BasicRespawnUI ui = screen.AddComponent<BasicRespawnUI>();
        // The spectate camera is a prefab handed to the respawn screen, not a scene object.
        ui.spectateCameraPrefab = SpectateCameraPrefab();
        ui.classScrollPanel = ScrollPanel("ClassScrollPanel", p);
        ui.spawnScrollPanel = ScrollPanel("SpawnScrollPanel", p);
        ui.highlightedButtonImage = new Sprite { name = "HighlightedButton" };
        ui.classButtonTemplate = ButtonTemplate();
        // The deploy button gets no click handler here, while the spectate button is wired to the
        // screen's own handler.
        ui.deployButton = Button("DeployButton", p, "Deploy");
        ui.spectateButton = Button("SpectateButton", p, "Spectate", ui.OnSpectateButtonClick);
        // The field numbering is one higher than the object names: team1SelectButton holds the
        // team 0 button and team2SelectButton the team 1 button, as do the highlights.
        ui.team1SelectButton = Button("Team0SelectButton", p, "");
        ui.team2SelectButton = Button("Team1SelectButton", p, "");
        ui.team1SelectButtonHighlight = Img("Team0SelectHighlight", p);
        ui.team2SelectButtonHighlight = Img("Team1SelectHighlight", p);
        ui.team0TicketCountText = Tmp("Team0Tickets", p);
        ui.team1TicketCountText = Tmp("Team1Tickets", p);
        ui.objectiveText = Tmp("ObjectiveMessage", p);
        GameObject loadout = Obj("Loadout", p);
        Transform l = loadout.transform;
        // The loadout labels start with their prefixes, such as Primary:, while the stat texts
        // start with none.
        ui.primaryWeaponText = Tmp("PrimaryWeapon", l, "Primary: ");
        ui.primaryWeaponDmgText = Tmp("PrimaryDamage", l);
        ui.primaryWeaponCapText = Tmp("PrimaryCapacity", l);
        ui.primaryWeaponAccText = Tmp("PrimaryAccuracy", l);
        ui.primaryWeaponImage = Img("PrimaryWeaponImage", l);
        ui.secondaryWeaponText = Tmp("SecondaryWeapon", l, "Secondary: ");
        ui.secondaryWeaponDmgText = Tmp("SecondaryDamage", l);
        ui.secondaryWeaponCapText = Tmp("SecondaryCapacity", l);
        ui.secondaryWeaponAccText = Tmp("SecondaryAccuracy", l);
        ui.secondaryWeaponImage = Img("SecondaryWeaponImage", l);
        ui.equipmentText = Tmp("Equipment", l, "Equipment: ");
        ui.explosiveImage = Img("ExplosiveImage", l);
        ui.specialAbilityText = Tmp("SpecialAbility", l, "Special Ability: ");
        ui.specialAbilityImage = Img("SpecialAbilityImage", l);
        ui.healthText = Tmp("SoldierHealth", l, "Health: ");
        ui.speedText = Tmp("SoldierSpeed", l, "Speed: ");
    }

    static GameObject ScrollPanel(string name, Transform parent)
    {
        GameObject panel = Obj(name, parent);
        panel.AddComponent<Image>();
        // Each scroll panel has a Content child with a vertical layout group.
        Obj("Content", panel.transform).AddComponent<VerticalLayoutGroup>();
        return panel;
    }

    /// <summary>The class and spawn buttons' prefab: an image button with a TextMesh Pro label.</summary>
    static Button ButtonTemplate()
    {
        // The template is a prefab whose Button is returned; its TextMesh Pro label is a child
        // named Text.
        GameObject template = Engine.Prefab("ListButton");
        template.AddComponent<Image>().sprite = new Sprite { name = "ListButtonSprite" };
        Button button = template.AddComponent<Button>();
        GameObject label = Engine.Prefab("Text");
        label.AddComponent<TextMeshProUGUI>();
        label.transform.SetParent(template.transform, false);
        return button;
    }

    /// <summary>The free camera that the respawn screen's Spectate button flies.</summary>
    static GameObject SpectateCameraPrefab()
    {
        GameObject prefab = Engine.Prefab("SpectateCamera");
        Camera camera = prefab.AddComponent<Camera>();
        prefab.AddComponent<AudioListener>();
        // The SpectateCamera script is given the Camera on the same prefab.
        prefab.AddComponent<SpectateCamera>().cam = camera;
        return prefab;
    }

    static BasicScoreboardUI BuildEndgameUI(Transform parent, string nextBattleScene, string nextBattleName, GameObject mainMenuPrefab)
    {
        GameObject screen = Obj("EndScreen", parent);
        Transform p = screen.transform;
        BasicEngameUI ui = screen.AddComponent<BasicEngameUI>();
        // The victory clips are one second long at 44100 Hz in 2 channels, one for each team.
        ui.music = new AudioMixerGroup { name = "Music" };
        ui.team0VictoryMusic = AudioClip.Create("Team0Victory", 44100, 2, 44100, false);
        ui.team1VictoryMusic = AudioClip.Create("Team1Victory", 44100, 2, 44100, false);
        ui.scoreboard = Scoreboard("EndScoreboard", p);
        ui.defaultSettingForNextBattleToggle = Toggle("SuggestedSettingsForNextBattleToggle", p);
        // The toggle for suggested next-battle settings starts on.
        ui.defaultSettingForNextBattleToggle.isOn = true;
        ui.mainMenuPrefabForInvasiveLoading = mainMenuPrefab;
        ui.ticketsText = Tmp("Tickets", p);
        ui.playerStatsText = Tmp("PlayerStats", p);
        ui.victoryTypeText = Tmp("VictoryType", p);
        // team0FlagImage is named WinnerFlag and team1FlagImage LoserFlag.
        ui.team0FlagImage = Img("WinnerFlag", p);
        ui.team1FlagImage = Img("LoserFlag", p);
        // The main menu button is kept only through its click handler; no field holds it.
        Button("MainMenuButton", p, "Main Menu", ui.OnMainMenuButtonClick);
        Button next = Button("NextBattleButton", p, "", ui.OnNextBattleButtonClick);
        // The next battle label is a child of its button and starts with no text.
        ui.nextBattleButtonText = Tmp("NextBattleLabel", next.transform);
        ui.mainMenuScene = SceneRef(MainMenuScene.Name);
        SceneWrapper wrapper = Obj("NextBattle", p).AddComponent<SceneWrapper>();
        // The wrapper points at the layout's next scene, so the buttons follow the map loop.
        wrapper.scene = SceneRef(nextBattleScene);
        wrapper.mapName = nextBattleName;
        ui.nextBattleWrapper = wrapper;
        // The fade overlay is parented to the UIRoot canvas rather than the end screen, and
        // FadeOverlay fills the animator field through its out parameter.
        ui.fadeOverlay = FadeOverlay(parent, out ui.fadeAnimator);
        return ui.scoreboard;
    }

    static void BuildCommandRose(Transform parent)
    {
        GameObject rose = Obj("CommandRose", parent);
        Transform p = rose.transform;
        BasicCommandRoseUI ui = rose.AddComponent<BasicCommandRoseUI>();
        ui.followMeButton = Button("FollowMeButton", p, "Follow Me");
        ui.moveToPositionButton = Button("MoveToPositionButton", p, "Move There");
        ui.holdPositionsButton = Button("HoldPositionButton", p, "Hold Position");
        ui.dismissButton = Button("DismissButton", p, "Dismiss");
        ui.takeCoverButton = Button("TakeCoverButton", p, "Take Cover");
        ui.getUpButton = Button("GetUpButton", p, "Get Up");
        // Two separate Get Up buttons are created with the same label.
        ui.getUpButton1 = Button("GetUpButton1", p, "Get Up");
        ui.recruitButton = Button("RecruitButton", p, "Recruit");
        ui.currentOrderText = Tmp("CurrentOrder", p);
    }
}
