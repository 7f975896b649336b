/*
 * Builds the main menu from code, both as its own scene and as a prefab that matches use.
 * BuildMenu is shared by both: it creates MainMenu, the menu buttons and six panels, the Instant
 * Action panel, and the graphics and audio, gameplay and controls settings components, wiring each
 * control to its handler. holder decides where the objects that sit beside the canvas go, and
 * onMainMenu decides whether the Main Menu button gets its remover. Only the scene adds an event
 * system, the background selector and the time-scale reset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The main menu scene: the menu's buttons, its six panels with the settings menus on them, the
/// backgrounds and the audio mixer whose volumes the settings set.
/// </summary>
public static class MainMenuScene
{
    /// <summary>
    /// The name Player registers Build under; it is also stored as the menu's mainMenuScene
    /// reference.
    /// </summary>
    public const string Name = "MainMenu";
    /// <summary>
    /// Used here only as the training button's scene reference.
    /// </summary>
    public const string TrainingSceneName = "Training";

    public static void Build()
    {
        GameObject canvas = Canvas("Canvas");
        // The scene gets an EventSystem for UI input; Prefab adds none.
        EventSystem();

        GameObject backgrounds = Obj("Backgrounds");
        MainMenuBackgroundSelector selector = backgrounds.AddComponent<MainMenuBackgroundSelector>();
        // Adds three background objects, in order, both as children of Backgrounds and to the
        // selector's list.
        for (int i = 1; i <= 3; i++) selector.mainMenuBackgrounds.Add(Obj("Background" + i, backgrounds.transform));

        // With no holder, MainMenu and the Instant Action teams and maps sit at the scene root.
        BuildMenu(canvas, null, true);
        // Time runs again when the menu is reached from a stopped or paused match.
        Obj("TimeScale").AddComponent<SetTimeScaleAtStart>();
    }

    /// <summary>
    /// The main menu's prefab (its canvas with the menu, the panels and the settings menus), which
    /// a match uses as its pause menu and for the end screen's next-battle settings. Its "Main
    /// Menu" button stays: only the main menu scene removes it.
    /// </summary>
    public static GameObject Prefab()
    {
        // The prefab canvas is given its RectTransform, Canvas and CanvasScaler here, then passed
        // as holder as well.
        GameObject canvas = Engine.Prefab("MainMenuCanvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        // Because the canvas is also the holder, MainMenu, the teams and the maps become children
        // of the prefab and are copied with it.
        BuildMenu(canvas, canvas.transform, false);
        return canvas;
    }

    /// <summary>The menu on its canvas; holder (null in the scene) keeps the objects that sit beside the canvas.</summary>
    static void BuildMenu(GameObject canvas, Transform holder, bool onMainMenu)
    {
        // A new mixer for each menu, with the three volume parameters exposed at 0; SettingsMenu
        // receives it below.
        AudioMixer mixer = new AudioMixer { name = "MasterMixer" };
        foreach (string parameter in new[] { "Master_Volume", "SE_Volume", "Music_Volume" }) mixer.Expose(parameter, 0f);

        // MainMenu sits beside the canvas rather than on it: at the scene root, or under holder in
        // the prefab.
        MainMenu menu = Obj("MainMenu", holder).AddComponent<MainMenu>();
        menu.updateNewsURL = "https://example.com/news";
        menu.discordInviteURL = "https://example.com/discord";
        menu.mainMenuScene = SceneRef(Name);
        menu.trainingScene = SceneRef(TrainingSceneName);

        // MainButtons holds the top-level buttons and is the object passed on as mainMenuPanel to
        // Instant Action and the graphics and audio settings.
        GameObject buttons = Obj("MainButtons", canvas.transform);
        // Six panels directly under the canvas, each with an Image. Their names end in "Panel", so
        // Player's show lists the active ones.
        menu.instantActionPanel = Panel("InstantActionPanel", canvas);
        menu.typesOfSettingsPanel = Panel("TypesOfSettingsPanel", canvas);
        menu.graphicsAndAudioPanel = Panel("GraphicsAndAudioPanel", canvas);
        menu.gameplaySettingsPanel = Panel("GameplaySettingsPanel", canvas);
        menu.controlsPanel = Panel("ControlsPanel", canvas);
        menu.creditsPanel = Panel("CreditsPanel", canvas);

        Button("InstantActionButton", buttons.transform, "Instant Action", menu.OpenInstantActionPanel);
        menu.trainingButton = Button("TrainingButton", buttons.transform, "Training", menu.OnTrainingClick).gameObject;
        Button("SettingsButton", buttons.transform, "Settings", menu.OpenTypesOfSettingsPanel);
        Button("CreditsButton", buttons.transform, "Credits", menu.OpenCreditsPanel);
        Button("NewsButton", buttons.transform, "Update News", menu.OnUpdateNewsButton);
        Button("DiscordButton", buttons.transform, "Discord", menu.OnDiscordButton);
        Button("WorkshopBrowseButton", buttons.transform, "Browse Workshop", menu.OnWorkshopBrowserButton);
        Button("WorkshopUploadButton", buttons.transform, "Upload To Workshop", menu.OnWorkshopUploadButton);
        Button("QuitButton", buttons.transform, "Quit", menu.OnQuitButtonClick);
        Button mainMenuButton = Button("MainMenuButton", buttons.transform, "Main Menu", menu.OnMainMenuClick);
        // The remover sits on the button itself and is given the menu, which also keeps the button
        // in mainMenuButton below.
        if (onMainMenu) mainMenuButton.gameObject.AddComponent<DeleteMainMenuButtonOnMainMenu>().mainMenu = menu;
        menu.mainMenuButton = mainMenuButton.gameObject;

        // FadeOverlay returns the overlay image and hands its animator back through the out
        // parameter.
        menu.fadeOverlay = FadeOverlay(canvas.transform, out menu.fadeAnimator);
        // The fade plays on unscaled time, so that it also ends in a paused match (the pause menu).
        menu.fadeAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        // Instant Action shares the menu's fade and receives the holder, so in the prefab its
        // teams and maps also live inside the prefab.
        InstantActionPanel.Build(menu.instantActionPanel, buttons, menu.fadeOverlay, menu.fadeAnimator, holder);
        // The Back button is added after Build, directly on the panel.
        Button("CloseInstantActionButton", menu.instantActionPanel.transform, "Back", menu.CloseInstantActionPanel);

        Transform types = menu.typesOfSettingsPanel.transform;
        // These buttons open the three settings panels, whose components are built below.
        Button("GraphicsAndAudioButton", types, "Graphics And Audio", menu.OpenSettingsPanel);
        Button("GameplaySettingsButton", types, "Gameplay", menu.OpenGameplaySettingsPanel);
        Button("ControlsButton", types, "Controls", menu.OpenControlsPanel);
        Button("CloseSettingsTypesButton", types, "Back", menu.CloseTypesOfSettingsPanel);

        // The graphics and audio settings get the main buttons and the mixer created above.
        BuildSettingsMenu(menu.graphicsAndAudioPanel, buttons, mixer);
        BuildGameplaySettingsMenu(menu.gameplaySettingsPanel);
        // Controls gets the menu so its Back button can close the panel through MainMenu.
        BuildControls(menu.controlsPanel, menu);

        Label("CreditsText", menu.creditsPanel.transform, "Made by the game's developers.");
        Button("CloseCreditsButton", menu.creditsPanel.transform, "Back", menu.CloseCreditsPanel);

        // The overlay is hidden last, after MainMenu and Instant Action hold their references to
        // it.
        menu.fadeOverlay.gameObject.SetActive(false);
    }

    static GameObject Panel(string name, GameObject canvas)
    {
        GameObject panel = Obj(name, canvas.transform);
        panel.AddComponent<Image>();
        return panel;
    }

    static void BuildSettingsMenu(GameObject panel, GameObject mainMenuPanel, AudioMixer mixer)
    {
        Transform p = panel.transform;
        SettingsMenu s = panel.AddComponent<SettingsMenu>();
        s.mainMenuPanel = mainMenuPanel;
        s.audioMixerMaster = mixer;
        s.resolutionDropdown = Dropdown("ResolutionDropdown", p, s.SetResolution);
        s.qualityDropdown = Dropdown("QualityDropdown", p);
        // The options are the quality level names in QualitySettings order, so an option's index
        // equals its quality level.
        s.qualityDropdown.AddOptions(QualitySettings.names.ToList());
        s.qualityDropdown.onValueChanged.AddListener(s.SetQuality);
        s.fullscreenToggle = Toggle("FullscreenToggle", p, s.SetFullscreen);
        s.vSyncToggle = Toggle("VSyncToggle", p, s.SetVsync);
        s.renderCasingsToggle = Toggle("RenderCasingsToggle", p, s.SetRenderBotCasings);
        s.ragdollToggle = Toggle("RagdollToggle", p, s.SetRagdolls);
        s.motionBlurToggle = Toggle("MotionBlurToggle", p, s.SetMotionBlur);
        s.depthOfFieldToggle = Toggle("DepthOfFieldToggle", p, s.SetDepthOfField);
        s.ambientOcclusionToggle = Toggle("AmbientOcclusionToggle", p, s.SetAmbientOcclusion);
        s.antiAliasingToggle = Toggle("AntiAliasingToggle", p, s.SetAntiAliasing);
        s.bulletImpactToggle = Toggle("BulletImpactToggle", p, s.SetBulletImpacts);
        s.corpseDelayInput = Field("CorpseDelayInput", p, s.OnCorpseDelayEditAndSave);
        s.detailDistanceSlider = Slider("DetailDistanceSlider", p, 0f, 250f, s.OnDetailDistanceEditAndSave);
        s.detailDistanceText = Tmp("DetailDistanceText", p);
        s.detailDensitySlider = Slider("DetailDensitySlider", p, 0f, 1f, s.OnDetailDensityEditAndSave);
        s.detailDensityText = Tmp("DetailDensityText", p);
        // The volume sliders start at 0.0001 rather than 0, so the volume handlers never receive
        // zero.
        s.masterVolumeSlider = Slider("MasterVolumeSlider", p, 0.0001f, 1f, s.SetMasterVolume);
        s.soundEffectsVolumeSlider = Slider("SoundEffectsVolumeSlider", p, 0.0001f, 1f, s.SetSoundEffectsVolume);
        s.musicVolumeSlider = Slider("MusicVolumeSlider", p, 0.0001f, 1f, s.SetMusicVolume);
        // Normal field of view runs from 50 to 90 and aimed from 10 to 50, each with a text beside
        // it.
        s.normalFovSlider = Slider("NormalFovSlider", p, 50f, 90f, s.OnNormalFovSliderChange);
        s.normalFovText = Tmp("NormalFovText", p);
        s.aimedFovSlider = Slider("AimedFovSlider", p, 10f, 50f, s.OnAimedFovSliderChange);
        s.aimedFovText = Tmp("AimedFovText", p);
        Button("SaveGraphicsButton", p, "Save And Close", s.CloseSettingsPanelAndSaveSettings);
    }

    static void BuildGameplaySettingsMenu(GameObject panel)
    {
        Transform p = panel.transform;
        GameplaySettingsMenu g = panel.AddComponent<GameplaySettingsMenu>();
        // Objective text size runs from 10 to 40, damage multiplier from 0.1 to 5, weapon accuracy
        // from 0 to 10 and the corpse multiplier from 0 to 5.
        g.objectiveTextFontSizeSlider = Slider("ObjectiveTextFontSizeSlider", p, 10f, 40f, g.SetAndSaveObjectiveTextFontSize);
        g.killCamToggle = Toggle("KillCamToggle", p, g.SetKillcam);
        g.drawObjectiveIconsToggle = Toggle("DrawObjectiveIconsToggle", p, g.SetDrawObjectiveIcons);
        g.drawObjectiveIconsTextToggle = Toggle("DrawObjectiveIconsTextToggle", p, g.SetDrawObjectiveIconsText);
        g.tracerToggle = Toggle("TracerToggle", p, g.SetTracer);
        g.supplyCrateToggle = Toggle("SupplyCrateToggle", p, g.SetSupplyIcons);
        g.vehicleDepotToggle = Toggle("VehicleDepotToggle", p, g.SetVehicleDepotIcons);
        g.gameFeedToggle = Toggle("GameFeedToggle", p, g.SetGameFeed);
        g.friendlyFireToggle = Toggle("FriendlyFireToggle", p, g.SetFriendlyFireToggle);
        g.damageMultiplierValueText = Tmp("DamageMultiplierValueText", p);
        g.weaponAccuracyValueText = Tmp("WeaponAccuracyValueText", p);
        g.corpseMultiplierValueText = Tmp("CorpseMultiplierValueText", p);
        g.damageMultiplierSlider = Slider("DamageMultiplierSlider", p, 0.1f, 5f, g.OnDamageMultiplierSliderValueChanged);
        g.weaponAccuracySlider = Slider("WeaponAccuracySlider", p, 0f, 10f, g.OnWeaponAccuracySliderValueChanged);
        g.corsepMultiplierSlider = Slider("CorpseMultiplierSlider", p, 0f, 5f, g.OnCorpseMultiplierSliderValueChanged);
        g.playerNameInput = Field("PlayerNameInput", p, g.OnPlayerNameEdit);
        Button("SaveGameplayButton", p, "Save And Close", g.CloseGameplaySettingsPanelAndSaveSettings);
    }

    /// <summary>The key-binding buttons are named after the bindings, as Controls.OnGUI reads them.</summary>
    static readonly string[] bindings =
    {
        "Forward", "Back", "Left", "Right", "Jump", "Sprint", "Crouch", "Prone", "Reload", "ThrowGrenade", "Action",
        "Fire", "Aim", "PreviousWeapon", "NextWeapon", "SpecialAbility", "CameraViewToggle", "Bayonet", "Command",
        "TankMGFire", "TankSight"
    };

    static void BuildControls(GameObject panel, MainMenu menu)
    {
        Transform p = panel.transform;
        Controls c = panel.AddComponent<Controls>();
        // Mouse sensitivity runs from 0.1 to 10 per axis, the scope multiplier from 0.1 to 2, the
        // tank multiplier from 0.1 to 3 and smoothing from 0 to 100.
        c.xSensitivitySlider = Slider("XSensitivitySlider", p, 0.1f, 10f, c.OnSensitivityXSliderValueChanged);
        c.ySensitivitySlider = Slider("YSensitivitySlider", p, 0.1f, 10f, c.OnSensitivityYSliderValueChanged);
        c.scopeSensitivityMultiplierSlider = Slider("ScopeSensitivityMultiplierSlider", p, 0.1f, 2f, c.OnScopeSensitivityMultiplierSliderValueChanged);
        c.tankSensitivityMultiplierSlider = Slider("TankSensitivityMultiplierSlider", p, 0.1f, 3f, c.OnTankSensitivityMultiplierSliderValueChanged);
        c.smoothingSlider = Slider("SmoothingSlider", p, 0f, 100f, c.OnSmoothingSliderValueChanged);
        c.xText = Tmp("XText", p);
        c.yText = Tmp("YText", p);
        c.smoothingText = Tmp("SmoothingText", p);
        c.scopeMultiplierText = Tmp("ScopeMultiplierText", p);
        c.tankMultiplierText = Tmp("TankMultiplierText", p);
        c.crouchToggle = Toggle("CrouchToggle", p, c.SetCrouchToggle);
        c.proneToggle = Toggle("ProneToggle", p, c.SetProneToggle);
        c.aimToggle = Toggle("AimToggle", p, c.SetAimToggle);
        c.crosshair3DToggle = Toggle("Crosshair3DToggle", p, c.SetCrosshair3DToggle);
        c.invertYAxisToggle = Toggle("InvertYAxisToggle", p, c.SetInvertYAxisToggle);
        c.mouseSmoothingToggle = Toggle("MouseSmoothingToggle", p, c.SetMouseSmoothingToggle);
        // Collects each binding button's label by binding name, for the Controls fields assigned
        // below.
        var labels = new Dictionary<string, Text>();
        foreach (string binding in bindings)
        {
            // Created with empty text and no handler; the click handler is added next.
            Button button = Button(binding, p, "");
            // foreach gives each iteration its own variable, so each lambda captures its own
            // button and passes it to ChangeKey.
            button.onClick.AddListener(() => c.ChangeKey(button.gameObject));
            // The true argument also finds the label when it is inactive.
            labels[binding] = button.GetComponentInChildren<Text>(true);
        }
        // These lookups use the same names as the bindings array. A name removed there makes its
        // lookup throw KeyNotFoundException, and a name added there needs its own assignment here.
        c.forward = labels["Forward"];
        c.back = labels["Back"];
        c.left = labels["Left"];
        c.right = labels["Right"];
        c.jump = labels["Jump"];
        c.sprint = labels["Sprint"];
        c.crouch = labels["Crouch"];
        c.prone = labels["Prone"];
        c.reload = labels["Reload"];
        c.throwGrenade = labels["ThrowGrenade"];
        c.action = labels["Action"];
        c.fire = labels["Fire"];
        c.aim = labels["Aim"];
        c.previousWeapon = labels["PreviousWeapon"];
        c.nextWeapon = labels["NextWeapon"];
        c.specialAbility = labels["SpecialAbility"];
        c.cameraViewToggle = labels["CameraViewToggle"];
        c.bayonet = labels["Bayonet"];
        c.command = labels["Command"];
        c.tankmgfire = labels["TankMGFire"];
        c.tanksight = labels["TankSight"];
        // Reset and Back come after the binding buttons. Back closes the panel through MainMenu.
        Button("ResetControlsButton", p, "Reset", c.OnResetControlsButtonClick);
        Button("CloseControlsButton", p, "Back", menu.CloseControlsPanel);
    }
}
