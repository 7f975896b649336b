/*
 * Register maps each scene name to a factory that builds a fresh Layout and hands it to Build.
 * Build fills the scene in a fixed order: ground and tagged surfaces, teams, capture points,
 * health crates and sniper spots, pooled effects, the tank kit controller, the camera and the UI,
 * then training props or vehicles. It ends with the BotContainerController, wired to the teams and
 * tank controller built earlier. Objectives turns each Point into a trigger zone carrying a
 * BasicObjective with its spawn ring, camera pivot and flags. The training layout also overrides
 * the match root's bot, ticket and vehicle settings.
 */
using System.Collections.Generic;
using Invector.CharacterController;
using RenveVex.KTP;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The map scenes (one per map of the Instant Action panel) and the training scene, as their scene
/// files hold them: flat ground with its NavMesh surface, the capture points, the teams, the
/// match's UI, the gameplay camera, the effects pool, the tank kit's game controller and the
/// match root (BotContainerController). The maps share this builder and differ in their layouts.
/// </summary>
public static class MatchScene
{
    /// <summary>
    /// These names are both the registry keys and the nextScene links, so the maps form a loop:
    /// Riverside to Airfield to ForestCrossing and back to Riverside.
    /// </summary>
    public const string Riverside = "Riverside";
    public const string Airfield = "Airfield";
    public const string ForestCrossing = "ForestCrossing";

    /// <summary>One capture point of a layout.</summary>
    sealed class Point
    {
        /// <summary>
        /// Used both as the trigger zone's object name and as the objective's display name.
        /// </summary>
        public string name;
        public OwnerEnum.Owner owner;
        public Vector3 position;
        // A team's base is attacked by the other team only once every other point is taken.
        public bool baseOfTeam0;
        public bool baseOfTeam1;
        /// <summary>
        /// Takes effect only on a base: Objectives ANDs it with the matching baseOfTeam flag, so it
        /// is ignored on a neutral point.
        /// </summary>
        public bool defendsOnSpawn;

        public Point(string name, OwnerEnum.Owner owner, float x, float z)
        {
            this.name = name;
            this.owner = owner;
            // Points always lie at y = 0, and Objectives treats the world origin as the reference
            // its spawn points face.
            position = new Vector3(x, 0f, z);
        }
    }

    /// <summary>A surface that bullets tell apart by its tag (BasicProjectileImpact): Water, Stone or Metal.</summary>
    sealed class Surface
    {
        public string name;
        public string tag;
        public Vector3 center;
        /// <summary>
        /// size is the full box extent given to BoxCollider.size, centred on center; the River's
        /// centre y of -0.49 with height 1 puts its top at 0.01, just above the ground.
        /// </summary>
        public Vector3 size;

        public Surface(string name, string tag, Vector3 center, Vector3 size)
        {
            this.name = name;
            this.tag = tag;
            this.center = center;
            this.size = size;
        }
    }

    /// <summary>What differs between the maps.</summary>
    sealed class Layout
    {
        public float width;
        public float depth;
        /// <summary>
        /// Copied onto every objective; no layout here changes it.
        /// </summary>
        public float captureRate = 4f;
        public List<Point> points = new List<Point>();
        /// <summary>
        /// When both sniper lists are empty, Build creates no SniperSpots container at all;
        /// ForestCrossing and the training layout have none.
        /// </summary>
        public List<Vector3> team0SniperSpots = new List<Vector3>();
        public List<Vector3> team1SniperSpots = new List<Vector3>();
        public List<Surface> surfaces = new List<Surface>();
        /// <summary>
        /// nextScene must be a registered scene name, since the end screen loads it; nextName is
        /// only the map name shown for it.
        /// </summary>
        public string nextScene;
        public string nextName;
        /// <summary>
        /// Switches Build from vehicles to Training.Build and overrides the match root's bot,
        /// ticket and vehicle settings.
        /// </summary>
        public bool training;
        /// <summary>
        /// Only Riverside sets this.
        /// </summary>
        public bool hazards;
    }

    /// <summary>
    /// Each lambda builds its layout anew on every load, so no Layout instance is shared between
    /// builds. The training scene registers under MainMenuScene's name for it, not under a constant
    /// here.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(Riverside, () => Build(RiversideLayout()));
        Engine.RegisterScene(Airfield, () => Build(AirfieldLayout()));
        Engine.RegisterScene(ForestCrossing, () => Build(ForestCrossingLayout()));
        Engine.RegisterScene(MainMenuScene.TrainingSceneName, () => Build(TrainingLayout()));
    }

    static Layout RiversideLayout()
    {
        // Three points on the z axis, 65 apart, with the bridge at the origin; each team's sniper
        // spots sit between its base and the bridge.
        Layout layout = new Layout { width = 220f, depth = 220f, nextScene = Airfield, nextName = "Airfield", hazards = true };
        layout.points.Add(new Point("West Village", OwnerEnum.Owner.ALLIED, 0f, -65f) { baseOfTeam0 = true });
        layout.points.Add(new Point("Bridge", OwnerEnum.Owner.NONE, 0f, 0f));
        layout.points.Add(new Point("East Village", OwnerEnum.Owner.AXIS, 0f, 65f) { baseOfTeam1 = true });
        layout.team0SniperSpots.Add(new Vector3(-20f, 0f, -32f));
        layout.team0SniperSpots.Add(new Vector3(20f, 0f, -32f));
        layout.team1SniperSpots.Add(new Vector3(-20f, 0f, 32f));
        layout.team1SniperSpots.Add(new Vector3(20f, 0f, 32f));
        // The river lies at ground level, so shots that miss short of it land in the water; the
        // walls stand behind each village, the wreck beside the bridge, clear of the spawn points.
        layout.surfaces.Add(new Surface("River", "Water", new Vector3(0f, -0.49f, 22f), new Vector3(220f, 1f, 8f)));
        layout.surfaces.Add(new Surface("WestVillageWall", "Stone", new Vector3(0f, 1f, -78f), new Vector3(24f, 2f, 1f)));
        layout.surfaces.Add(new Surface("EastVillageWall", "Stone", new Vector3(0f, 1f, 78f), new Vector3(24f, 2f, 1f)));
        layout.surfaces.Add(new Surface("Wreck", "Metal", new Vector3(14f, 1f, 0f), new Vector3(4f, 2f, 6f)));
        return layout;
    }

    static Layout AirfieldLayout()
    {
        // Four points on a diagonal: Runway starts out Axis-owned, so team 1 holds two points and
        // team 0 one at the start.
        Layout layout = new Layout { width = 300f, depth = 300f, nextScene = ForestCrossing, nextName = "Forest Crossing" };
        layout.points.Add(new Point("Landing Zone", OwnerEnum.Owner.ALLIED, -90f, -90f) { baseOfTeam0 = true });
        layout.points.Add(new Point("Hangars", OwnerEnum.Owner.NONE, -30f, 10f));
        layout.points.Add(new Point("Runway", OwnerEnum.Owner.AXIS, 30f, -10f));
        layout.points.Add(new Point("Control Tower", OwnerEnum.Owner.AXIS, 90f, 90f) { baseOfTeam1 = true });
        layout.team0SniperSpots.Add(new Vector3(-50f, 0f, -30f));
        layout.team0SniperSpots.Add(new Vector3(-20f, 0f, -45f));
        layout.team1SniperSpots.Add(new Vector3(50f, 0f, 30f));
        layout.team1SniperSpots.Add(new Vector3(60f, 0f, 60f));
        layout.surfaces.Add(new Surface("HangarWall", "Metal", new Vector3(-30f, 3f, 24f), new Vector3(20f, 6f, 1f)));
        layout.surfaces.Add(new Surface("TowerWall", "Stone", new Vector3(102f, 3f, 102f), new Vector3(8f, 6f, 8f)));
        return layout;
    }

    static Layout ForestCrossingLayout()
    {
        // A strip 240 wide and 120 deep; the Stream runs its full depth at x = 40, between
        // Crossroads and East Road.
        Layout layout = new Layout { width = 240f, depth = 120f, nextScene = Riverside, nextName = "Riverside" };
        layout.points.Add(new Point("West Road", OwnerEnum.Owner.ALLIED, -80f, 0f) { baseOfTeam0 = true });
        layout.points.Add(new Point("Crossroads", OwnerEnum.Owner.NONE, 0f, 0f));
        layout.points.Add(new Point("Clearing", OwnerEnum.Owner.NONE, 10f, 35f));
        layout.points.Add(new Point("East Road", OwnerEnum.Owner.AXIS, 80f, 0f) { baseOfTeam1 = true });
        layout.surfaces.Add(new Surface("Stream", "Water", new Vector3(40f, -0.49f, 0f), new Vector3(8f, 1f, 120f)));
        layout.surfaces.Add(new Surface("CrossroadsWall", "Stone", new Vector3(0f, 1f, -13f), new Vector3(16f, 2f, 1f)));
        layout.surfaces.Add(new Surface("EastRoadGate", "Metal", new Vector3(92f, 1.5f, 0f), new Vector3(1f, 3f, 10f)));
        return layout;
    }

    static Layout TrainingLayout()
    {
        Layout layout = new Layout { width = 160f, depth = 160f, nextScene = Riverside, nextName = "Riverside", training = true };
        // Both bases set defendsOnSpawn, so each team's defend-on-spawn flag is set on its own
        // camp.
        layout.points.Add(new Point("Training Camp", OwnerEnum.Owner.ALLIED, 0f, -50f) { baseOfTeam0 = true, defendsOnSpawn = true });
        layout.points.Add(new Point("Range", OwnerEnum.Owner.NONE, 0f, 0f));
        layout.points.Add(new Point("Target Camp", OwnerEnum.Owner.AXIS, 0f, 50f) { baseOfTeam1 = true, defendsOnSpawn = true });
        return layout;
    }

    static void Build(Layout layout)
    {
        // Build's order is load-bearing: the camera must exist before Training.Build finds it by
        // name, and the match root is added last.
        EventSystem();
        // Time runs from the start, also after a battle whose end or pause menu stopped it.
        Obj("TimeScale").AddComponent<SetTimeScaleAtStart>();
        Obj("Sun").AddComponent<Light>();
        // Flat ground whose NavMesh surface the match turns on.
        Ground(layout.width, layout.depth).enabled = false;
        foreach (Surface surface in layout.surfaces)
        {
            // Each surface is a bare box collider; the tag is what tells the impact code which
            // surface was hit.
            GameObject go = Obj(surface.name);
            go.tag = surface.tag;
            go.transform.position = surface.center;
            go.AddComponent<BoxCollider>().size = surface.size;
            // Only metal surfaces get the bullet ding.
            if (surface.tag == "Metal") SoldierProps.BulletDing(go);
        }
        // The returned container is reused for vehicle placement and for the match root's team
        // fields.
        BasicTeamPrefabsContainer teams = Teams.Build(true);
        Objectives(layout);
        // Each base gets a health crate offset by (8, 0, 8); the capture zone is 26 wide, reaching
        // 13 from its centre, so the crate lies inside its base's zone.
        foreach (Point point in layout.points) if (point.baseOfTeam0 || point.baseOfTeam1) Abilities.HealthCrate(point.position + new Vector3(8f, 0f, 8f));
        if (layout.team0SniperSpots.Count > 0 || layout.team1SniperSpots.Count > 0) SniperSpots(layout);
        Effects();
        // Built before the camera and UI; its object is handed to the match root at the end.
        GameObject tankController = TankGameController();
        GameObject mainMenuPrefab = MainMenuScene.Prefab();
        // The same main menu prefab feeds the camera's pause menu and the end screen's menu
        // loading.
        GameplayCamera(mainMenuPrefab);
        MatchUI.Build(layout.nextScene, layout.nextName, mainMenuPrefab);
        // The name passed to GameObject.Find must match the one GameplayCamera gives its object.
        if (layout.training) Training.Build(GameObject.Find("GameplayCamera"));
        else Vehicles.AddToMap(teams, layout.points.ConvertAll(p => p.position));
        if (layout.hazards) Hazards.Build();
        // Ambient gets only the width; a map's depth is not passed.
        Ambient.Build(layout.width);

        // The match root comes last: the objective, sniper spot and UI objects wake before it.
        BotContainerController match = Obj("BotContainer").AddComponent<BotContainerController>();
        match.allTeamWrappers = teams;
        match.team0Prefabs = teams.allTeamPrefabs[0];
        match.team1Prefabs = teams.allTeamPrefabs[1];
        match.tankGameController = tankController;
        // Both teams start with empty tank and artillery prefab lists.
        match.team0TankPrefabs = new List<GameObject>();
        match.team1TankPrefabs = new List<GameObject>();
        match.team0ArtilleryPrefabs = new List<GameObject>();
        match.team1ArtilleryPrefabs = new List<GameObject>();
        match.spawnProtectionDelay = 3f;
        if (layout.training)
        {
            // Training keeps these inspector values: a few friendly and enemy soldiers to practise on.
            match.isTraining = true;
            match.team0BotCount = 2;
            match.team1BotCount = 3;
            // The chained assignment sets both the starting and maximum tickets to 50.
            match.team0TicketCount = match.team0MaxTicketCount = 50;
            match.team1TicketCount = match.team1MaxTicketCount = 50;
            match.team0RespawnDelay = match.team1RespawnDelay = 10f;
            // Team 0 keeps its vehicles: the training tank is one, and the match would put it away.
            match.team1HasVehicles = false;
            match.team0HasArtillery = match.team1HasArtillery = false;
        }
    }

    static void Objectives(Layout layout)
    {
        GameObject container = Obj("Objectives");
        container.AddComponent<ObjectiveContainer>();
        // One clip of 44100 samples at 44100 Hz, in 2 channels, which is one second long, shared
        // by every objective in the scene.
        AudioClip sting = AudioClip.Create("CapturedSting", 44100, 2, 44100, false);
        foreach (Point point in layout.points)
        {
            // Each capture zone is a 26 by 6 by 26 trigger, parented under the Objectives
            // container.
            GameObject go = TriggerZone(point.name, point.position, new Vector3(26f, 6f, 26f), container.transform);

            BasicObjective objective = go.AddComponent<BasicObjective>();
            objective.objectiveName = point.name;
            objective.owner = point.owner;
            // Every point counts toward both teams' victory.
            objective.isRequiredForTeam0Win = true;
            objective.isRequiredForTeam1Win = true;
            // A point can be attacked by team 0 unless it is team 1's base, and the reverse: for
            // Riverside, the Bridge has both flags true, while West Village has team0Attack true
            // and team1Attack false.
            objective.team0Attack = !point.baseOfTeam1;
            objective.team1Attack = !point.baseOfTeam0;
            objective.team0DefendsOnSpawn = point.defendsOnSpawn && point.baseOfTeam0;
            objective.team1DefendsOnSpawn = point.defendsOnSpawn && point.baseOfTeam1;
            objective.captureRate = layout.captureRate;
            objective.capturedSting = sting;
            objective.botsCanDeploySandbags = true;

            // More spawn points than bots, so that waves never add points.
            Vector3 facing = point.position.magnitude > 1f ? -point.position.normalized : new Vector3(0f, 0f, 1f);
            // Two rings of 12: indices 0 to 11 at radius 4 and 12 to 23 at radius 8. Since the
            // angle step is 2π/12, the outer ring repeats the inner one's angles: i = 3 gives (0,
            // 0, 4) and i = 15 gives (0, 0, 8).
            for (int i = 0; i < 24; i++)
            {
                float angle = i * Mathf.PI * 2f / 12f;
                float radius = i < 12 ? 4f : 8f;
                GameObject spawn = Obj("SpawnPoint" + i, go.transform);
                spawn.transform.localPosition = new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
                // A world rotation, so all 24 spawns of a point look the same way whatever the
                // zone's own rotation.
                spawn.transform.rotation = Quaternion.LookRotation(facing);
                spawn.AddComponent<MeshRenderer>();
                objective.spawnPoints.Add(spawn);
            }
            GameObject pivot = Obj("CameraPivot", go.transform);
            pivot.transform.localPosition = new Vector3(0f, 14f, -20f);
            // The look direction is the exact negative of the pivot's offset, so with an
            // unrotated, unscaled zone the pivot looks down at the zone's centre.
            pivot.transform.rotation = Quaternion.LookRotation(new Vector3(0f, -14f, 20f));
            objective.cameraPivot = pivot;
            objective.iconAnchor = Obj("IconAnchor", go.transform);
            objective.iconAnchor.transform.localPosition = new Vector3(0f, 8f, 0f);
            // Both teams' flags occupy the same spot, 5 above the zone; each goes only to its own
            // team's list.
            GameObject team0Flag = Obj("Team0Flag", go.transform);
            team0Flag.transform.localPosition = new Vector3(0f, 5f, 0f);
            team0Flag.AddComponent<MeshRenderer>();
            objective.team0Flags.Add(team0Flag);
            GameObject team1Flag = Obj("Team1Flag", go.transform);
            team1Flag.transform.localPosition = new Vector3(0f, 5f, 0f);
            team1Flag.AddComponent<MeshRenderer>();
            objective.team1Flags.Add(team1Flag);
        }
    }

    static void SniperSpots(Layout layout)
    {
        GameObject container = Obj("SniperSpots");
        container.AddComponent<SniperSpotContainer>();
        // team is 0 or 1 and is written to each SniperSpot, so objects are named as in
        // SniperSpot1_0 for team 1's first spot.
        for (int team = 0; team < 2; team++)
        {
            List<Vector3> spots = team == 0 ? layout.team0SniperSpots : layout.team1SniperSpots;
            for (int i = 0; i < spots.Count; i++)
            {
                GameObject spot = Obj("SniperSpot" + team + "_" + i, container.transform);
                // A world position, so sniper spots are placed independently of the container.
                spot.transform.position = spots[i];
                spot.AddComponent<MeshRenderer>();
                spot.AddComponent<SniperSpot>().team = team;
            }
        }
    }

    /// <summary>The pooled impact effects: one wrapper per effect type, each a particle prefab.</summary>
    static void Effects()
    {
        GameObject effects = Obj("ProjectileImpacts");
        ParticleEffectWrapperList list = effects.AddComponent<ParticleEffectWrapperList>();
        // One wrapper per EffectType value, so a new enum value gets its own pooled effect with no
        // change here.
        foreach (EffectType type in System.Enum.GetValues(typeof(EffectType)))
        {
            // Named after the enum value, as in WOOD_DEBRISEffect.
            ParticleEffectWrapper wrapper = Obj(type + "Effect", effects.transform).AddComponent<ParticleEffectWrapper>();
            wrapper.effectType = type;
            wrapper.effect = ParticleEffect(type.ToString());
            SoldierProps.ImpactSound(wrapper.effect);
            // Wood debris is the only effect that gets a break sound on top of the impact sound.
            if (type == EffectType.WOOD_DEBRIS) SoldierProps.BreakSound(wrapper.effect);
            // Each effect type keeps 12 pooled instances.
            wrapper.instanceCount = 12;
            wrapper.scale = 1f;
            wrapper.particleHelper = true;
            list.particleEffectWrapperList.Add(wrapper);
        }
        // The impact handler sits on the same object as the list it reads.
        effects.AddComponent<BasicProjectileImpact>().particleEffectWrappers = list;
    }

    static GameObject ParticleEffect(string name)
    {
        // The prefab name combines the enum name with Particles; each effect plays once for half a
        // second, without looping.
        GameObject prefab = Engine.Prefab(name + "Particles");
        ParticleSystem particles = prefab.AddComponent<ParticleSystem>();
        var main = particles.main;
        main.duration = 0.5f;
        main.loop = false;
        main.startLifetimeMultiplier = 1f;
        return prefab;
    }

    /// <summary>The tank kit's game controller with what it reads: kill counter, message text, pause canvas and tank list.</summary>
    static GameObject TankGameController()
    {
        GameObject go = Obj("TankGameController");
        GameObject hud = Canvas("TankKitCanvas");
        hud.transform.SetParent(go.transform, false);
        Text counter = Label("KillCounter", hud.transform, "");
        // The counter script stays attached and referenced by the controller even though its text
        // is disabled below.
        counter.gameObject.AddComponent<KillCounter_CS>();
        // The infantry maps do not show the tank kit's kill counter.
        counter.enabled = false;
        Text message = Label("LargeText", hud.transform, "");
        message.gameObject.AddComponent<Message_Motion_CS>();
        // The pause and tank list objects are separate canvases parented under the controller; the
        // pause canvas is passed to the controller as its Canvas component.
        GameObject pause = Canvas("TankPauseCanvas");
        pause.transform.SetParent(go.transform, false);
        GameObject list = Canvas("TankListCanvas");
        list.transform.SetParent(go.transform, false);
        Tank_List_CS tankList = list.AddComponent<Tank_List_CS>();

        Game_Controller_CS controller = go.AddComponent<Game_Controller_CS>();
        controller.killCounterScript = counter.GetComponent<KillCounter_CS>();
        controller.largeText = message;
        controller.pauseCanvas = pause.GetComponent<Canvas>();
        controller.tankListScript = tankList;
        // The controller is told to show the cursor.
        controller.showCursor = true;
        go.AddComponent<Audio_Manager_CS>();
        return go;
    }

    /// <summary>
    /// The gameplay camera: it follows the player (or a spawn point's camera pivot) and carries
    /// the pause menu. Its children are the player's firespot, the 3D crosshair and the point that
    /// special abilities are aimed with (child 2).
    /// </summary>
    static void GameplayCamera(GameObject pauseMenuPrefab)
    {
        GameObject go = Obj("GameplayCamera");
        // The MainMenuCamera tag makes this object Camera.main.
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0f, 20f, -40f);
        go.AddComponent<Camera>();
        go.AddComponent<AudioListener>();
        // The post-processing profile is a new, empty one named GameplayProfile.
        go.AddComponent<PostProcessingBehaviour>().profile = new PostProcessingProfile { name = "GameplayProfile" };
        go.AddComponent<DetailDistanceIncrease>();
        go.AddComponent<vThirdPersonCamera>();
        go.AddComponent<BasicPauseMenu>().pauseMenuUIPrefab = pauseMenuPrefab;
        // The children are created in order, so firespot is child 0, the crosshair child 1 and the
        // aim point child 2; reordering these lines changes the indices.
        Obj("firespot", go.transform).transform.localPosition = new Vector3(0f, 0f, 1f);
        GameObject crosshair = Obj("Crosshair3D", go.transform);
        // The crosshair sits 10 ahead of the camera, the aim point 2 ahead and the firespot 1
        // ahead.
        crosshair.transform.localPosition = new Vector3(0f, 0f, 10f);
        crosshair.AddComponent<MeshRenderer>();
        Obj("SpecialAbilityAimPoint", go.transform).transform.localPosition = new Vector3(0f, 0f, 2f);
    }
}
