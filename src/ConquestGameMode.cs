/*
 * Runs a conquest match between two bot teams, team 0 (allied) and team 1 (axis), plus an optional
 * player, with all shared state held on a BotContainerController. StartGameMode sets things up in
 * a fixed order: settings from PlayerPrefs, nav meshes, tank spawners and vehicles, team reversal,
 * UI hookups, objective lists, then bot creation, targeting, a forced first spawn wave and
 * objective assignment. UpdateGameMode then loops once per frame until gameOver, running timed
 * respawn waves and tank respawns, the countdown, the win check and the UI counts. Kill and
 * capture events come in through Team0BotKilled, Team1BotKilled, ChangeObjectiveStatus and
 * AdjustTicketCount, which spend or grant tickets and reassign objectives. Tickets gate respawns,
 * and a side loses when its required objectives are taken or its bots are all dead with no tickets
 * left.
 */
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// InitializeBotContainerController and InitializeObjectiveContainerIfAny must both run before
/// StartGameMode, since almost every method here dereferences botContainer and the objective setup
/// reads objectiveContainer.
/// </summary>
public class ConquestGameMode : MonoBehaviour, GameModeStrategy
{
    /// <summary>
    /// Found by InitializeObjectiveContainerIfAny; its direct children carry the BasicObjective
    /// components that InitializeObjectiveLists sorts into the owner lists.
    /// </summary>
    private ObjectiveContainer objectiveContainer;
    /// <summary>
    /// Shared match state: bot lists, ticket counts, timers, settings and UI references all live on
    /// this container, so other components reading it see what this class writes.
    /// </summary>
    private BotContainerController botContainer;
    /// <summary>
    /// Rebuilt by GenerateScoreBoard after each death and handed out by
    /// GetScoreBoardPrimitiveContainer; it stays null until the first death.
    /// </summary>
    private ScoreBoardPrimitiveContainer scoreboardPrimitiveContainer;
    /// <summary>
    /// Filled by InitializeTankSpawners after any team reversal; RespawnTanks spawns at every entry
    /// of a side's list at once.
    /// </summary>
    private List<BasicTankSpawner> alliedTankSpawners = new List<BasicTankSpawner>();
    private List<BasicTankSpawner> axisTankSpawners = new List<BasicTankSpawner>();

    public void InitializeBotContainerController(BotContainerController botContainerController)
    {
        this.botContainer = botContainerController;
    }

    /// <summary>
    /// The order matters: LoadSettings comes first because the bot counts, vehicle flags and
    /// reverseTeams it reads drive the later steps; spawners and objectives are reversed before the
    /// objective lists are built, so the lists follow the final owners; bots must exist before
    /// injection and targeting; and gameStarted is set only after the forced first wave, so
    /// CheckWinCondition never runs while every bot is still counted as dead.
    /// </summary>
    public void StartGameMode()
    {
        LoadSettings();
        TurnOnAllNavMeshses();
        InitializeLoadedResources();
        InitializeTankSpawners();
        InitializeVehicles();
        HandleReverseModeObjectives();
        HandleReverseModeSniperSpots();
        RespawnTanks();
        InitializeUIRootHookup();
        InitializePlayerUIHookup();
        InitializeRespawnUIHookup();
        InitializeEndgameUIHookup();
        InitializeObjectiveLists();
        InitializeBots();
        InjectBotsWithBotContainer();
        InjectBotsStatsWithGameMode();
        PopulateTeam0Targets();
        PopulateTeam1Targets();
        // Forcing both waves spawns the bots created above even though no respawn delay has
        // elapsed and regardless of tickets.
        RespawnWaves(forceTeam0Respawn: true, forceTeam1Respawn: true);
        SetTeam0Objectives();
        SetTeam1Objectives();
        StartGame();
        // Runs for the rest of this object's life; see StartBotAITicks.
        StartCoroutine(StartBotAITicks());
    }

    /// <summary>
    /// Copies the container's gameMode reference onto each bot's BasicBotStats; bots without that
    /// component are skipped.
    /// </summary>
    private void InjectBotsStatsWithGameMode()
    {
        foreach(vThirdPersonController cc in botContainer.team0Bots)
        {
            BasicBotStats stats = cc.gameObject.GetComponent<BasicBotStats>();

            if(stats != null)
            {
                stats.gameMode = botContainer.gameMode;
            }
        }

        foreach (vThirdPersonController cc in botContainer.team1Bots)
        {
            BasicBotStats stats = cc.gameObject.GetComponent<BasicBotStats>();

            if (stats != null)
            {
                stats.gameMode = botContainer.gameMode;
            }
        }
    }

    /// <summary>
    /// Stores the scene's UIRoot on the container and hands it the container; the scene needs a
    /// UIRoot for this to work.
    /// </summary>
    private void InitializeUIRootHookup()
    {
        this.botContainer.uiRoot = FindObjectOfType<UIRoot>();
        this.botContainer.uiRoot.InjectBotContainerDepednencies(this.botContainer);
    }

    /// <summary>
    /// Training matches keep sniper spots as placed; otherwise reverseTeams flips their teams when
    /// a sniper spot container exists.
    /// </summary>
    private void HandleReverseModeSniperSpots()
    {
        if(this.botContainer.isTraining)
        {
            return;
        }

        if (botContainer.reverseTeams && this.botContainer.sniperSpotContainer != null)
        {
            this.botContainer.sniperSpotContainer.ReverseSniperSpotTeams();
        }
    }

    /// <summary>
    /// Gathers every BasicTankSpawner in the scene, flipping ALLIED and AXIS when teams are
    /// reversed outside training, then sorts them into the allied and axis lists. Spawners with any
    /// other team value end up in neither list.
    /// </summary>
    private void InitializeTankSpawners()
    {
        var tankSpawns = FindObjectsOfType<BasicTankSpawner>();

        if(!this.botContainer.isTraining && this.botContainer.reverseTeams)
        {
            foreach(BasicTankSpawner tankSpawn in tankSpawns)
            {
                if(tankSpawn.team == OwnerEnum.Owner.ALLIED)
                {
                    tankSpawn.team = OwnerEnum.Owner.AXIS;
                    // The continue after each swap keeps a spawner just set to AXIS from matching
                    // the AXIS check below and being flipped back to ALLIED.
                    continue;
                }

                if(tankSpawn.team == OwnerEnum.Owner.AXIS)
                {
                    tankSpawn.team = OwnerEnum.Owner.ALLIED;
                    continue;
                }
            }
        }

        foreach(BasicTankSpawner tankSpawn in tankSpawns)
        {
            if(tankSpawn.team == OwnerEnum.Owner.ALLIED)
            {
                this.alliedTankSpawners.Add(tankSpawn);
            }

            if(tankSpawn.team == OwnerEnum.Owner.AXIS)
            {
                this.axisTankSpawners.Add(tankSpawn);
            }
        }
    }

    /// <summary>
    /// Gives each bot's BasicBotController a reference to the container; bots without that
    /// component are left alone.
    /// </summary>
    private void InjectBotsWithBotContainer()
    {
        foreach(vThirdPersonController cc in this.botContainer.team0Bots)
        {
            BasicBotController botController = cc.gameObject.GetComponent<BasicBotController>();

            if(botController != null)
            {
                botController.container = this.botContainer;
            }
        }

        foreach(vThirdPersonController cc in this.botContainer.team1Bots)
        {
            BasicBotController botController = cc.gameObject.GetComponent<BasicBotController>();

            if (botController != null)
            {
                botController.container = this.botContainer;
            }
        }
    }

    /// <summary>
    /// Spreads tick-rate updates over frames: one bot is checked per frame, team 0 first, then a
    /// one-second pause before the next pass. With 40 bots a pass takes 40 frames plus one second.
    /// Reading Count on each step lets the lists grow while the coroutine runs; null entries still
    /// use up their frame.
    /// </summary>
    private IEnumerator StartBotAITicks()
    {
        while (true)
        {
            for(int i = 0; i < this.botContainer.team0Bots.Count; i++)
            {
                vThirdPersonController cc = this.botContainer.team0Bots[i];

                if (cc != null)
                {
                    AdjustBotTickRatesBasedOnDistanceToPlayer(cc);
                }

                yield return null;
            }

            for(int i = 0; i < this.botContainer.team1Bots.Count; i++)
            {
                vThirdPersonController cc = this.botContainer.team1Bots[i];

                if (cc != null)
                {
                    AdjustBotTickRatesBasedOnDistanceToPlayer(cc);
                }

                yield return null;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Bots more than 30 units from the player get ReduceTickRate, those at 30 or closer get
    /// IncreaseTickRate, and exactly one branch runs per call. With no player the distance is
    /// treated as infinite, so every bot ticks slowly.
    /// </summary>
    private void AdjustBotTickRatesBasedOnDistanceToPlayer(vThirdPersonController cc)
    {
        BasicBotController basicBotController = cc.GetComponent<BasicBotController>();

        float distanceToPlayer = this.botContainer.player == null ? float.PositiveInfinity : Vector3.Distance(basicBotController.gameObject.transform.position, this.botContainer.player.gameObject.transform.position);

        // far away bots, tick much slower
        if (distanceToPlayer > 30.0f)
        {
            basicBotController.ReduceTickRate();
        }

        // close bots, tick at normal rate
        if (distanceToPlayer <= 30.0f)
        {
            basicBotController.IncreaseTickRate();
        }
    }

    /// <summary>
    /// Runs one game step per frame until gameOver is set; the flag is checked before each step, so
    /// the frame in which CheckWinCondition ends the game is the last. The waves here are not
    /// forced, so they wait for each team's respawn timer, an owned objective and tickets.
    /// </summary>
    public IEnumerator UpdateGameMode()
    {
        while(!botContainer.gameOver)
        {
            RespawnWaves(forceTeam0Respawn: false, forceTeam1Respawn: false);
            RespawnTanks();
            BroadcastTimeRemaining();
            CheckWinCondition();
            UpdateFlagCountOnPlayerUI();
            ClearDefendingIfOutOfTickets();
            yield return null;
        }
    }

    /// <summary>
    /// Loads the names that SetBotProperties draws through ParseBotNames.GetUniqueBotName, so it
    /// must run before InitializeBots.
    /// </summary>
    private void InitializeLoadedResources()
    {
        ParseBotNames.LoadBotNamesFromFile();
    }

    /// <summary>
    /// Rebuilds each team 0 bot's target list from scratch as the GameObjects of all non-null team
    /// 1 bots, including inactive ones waiting to respawn. Clearing first drops any player added
    /// earlier by AddPlayerToEnemyTargetList, which is why SpawnPlayerUsingRespawnUI adds the
    /// player back afterwards.
    /// </summary>
    public void PopulateTeam0Targets()
    {
        foreach (vThirdPersonController cc in this.botContainer.team0Bots)
        {
            if (cc == null)
            {
                continue;
            }

            BasicBotController botController = cc.GetComponent<BasicBotController>();

            if (botController != null)
            {
                botController.targets.Clear();

                foreach(vThirdPersonController tempBot in this.botContainer.team1Bots)
                {
                    if (tempBot != null)
                    {
                        botController.targets.Add(tempBot.gameObject);
                    }
                };
            }
        }
    }

    /// <summary>
    /// Mirror of PopulateTeam0Targets: each team 1 bot gets every non-null team 0 bot as a target.
    /// </summary>
    public void PopulateTeam1Targets()
    {
        foreach (vThirdPersonController cc in this.botContainer.team1Bots)
        {
            if (cc == null)
            {
                continue;
            }

            BasicBotController botController = cc.GetComponent<BasicBotController>();

            if (botController != null)
            {
                botController.targets.Clear();

                foreach (vThirdPersonController tempBot in this.botContainer.team0Bots)
                {
                    if (tempBot != null)
                    {
                        botController.targets.Add(tempBot.gameObject);
                    }
                };
            }
        }
    }

    /// <summary>
    /// Spawns one tank at each spawner of a side whose vehicles are enabled, without the timer and
    /// ticket checks that RespawnTanks applies.
    /// </summary>
    private void InitializeVehiclesNew()
    {
        if (this.botContainer.team0HasVehicles)
        {
            foreach (BasicTankSpawner tankSpawner in this.alliedTankSpawners)
            {
                tankSpawner.SpawnTank(this.botContainer);
            }
        }

        if (this.botContainer.team1HasVehicles)
        {
            foreach (BasicTankSpawner tankSpawner in this.axisTankSpawners)
            {
                tankSpawner.SpawnTank(this.botContainer);
            }
        }
    }

    /// <summary>
    /// Deactivates each scene vehicle whose side has vehicles turned off; relationship 0 is team 0
    /// and 1 is team 1. Vehicles of enabled sides, and any with another relationship value, are
    /// left as they are.
    /// </summary>
    private void InitializeVehicles()
    {
        BasicVehicle[] vehicles = FindObjectsOfType<BasicVehicle>();

        foreach(BasicVehicle v in vehicles)
        {
            if(v.idcs.relationship == 0 && !this.botContainer.team0HasVehicles)
            {
                // Using the root hides the whole vehicle hierarchy, not only the object holding
                // BasicVehicle.
                v.gameObject.transform.root.gameObject.SetActive(false);
                continue;
            }

            if(v.idcs.relationship == 1 && !this.botContainer.team1HasVehicles)
            {
                v.gameObject.transform.root.gameObject.SetActive(false);
                continue;
            }
        }
    }

    /// <summary>
    /// Enables every NavMeshSurface attached directly to a Terrain so bots can path on the map,
    /// then sets Unity's per-frame pathfinding budget to 500 iterations so more queued path
    /// requests finish each frame.
    /// </summary>
    private void TurnOnAllNavMeshses()
    {
        Terrain[] foundTerrains = (Terrain[])FindObjectsOfType(typeof(Terrain));
        var surfaces = new List<NavMeshSurface>();

        for (int i = 0; i < foundTerrains.Length; i++)
        {
            // our maps are governed by navmeshsurfaces
            NavMeshSurface[] comps = foundTerrains[i].GetComponents<NavMeshSurface>();

            for (int j = 0; j < comps.Length; j++)
            {
                if (comps[j] != null)
                {
                    comps[j].enabled = true;
                }
            }
        }

        NavMesh.pathfindingIterationsPerFrame = 500;
    }

    private void StartGame()
    {
        this.botContainer.gameStarted = true;
    }

    /// <summary>
    /// Runs every frame: once a side has no tickets, every bot of the other side stops defending,
    /// since the ticket-less side can only respawn in a forced wave. Spawning also skips the defend
    /// flag while the enemy has no tickets.
    /// </summary>
    private void ClearDefendingIfOutOfTickets()
    {
        if (this.botContainer.team1TicketCount == 0)
        {
            foreach (vThirdPersonController tempBot in this.botContainer.team0Bots)
            {
                if(tempBot == null)
                {
                    continue;
                }

                BasicBotController controller = tempBot.GetComponent<BasicBotController>();

                if (controller != null)
                {
                    controller.defending = false;
                }
            }
        }

        if (this.botContainer.team0TicketCount == 0)
        {
            foreach (vThirdPersonController tempBot in this.botContainer.team1Bots)
            {
                if (tempBot == null)
                {
                    continue;
                }

                BasicBotController controller = tempBot.GetComponent<BasicBotController>();

                if (controller != null)
                {
                    controller.defending = false;
                }
            }
        }
    }

    /// <summary>
    /// Creates every bot up front under the container's transform at the origin, from a random
    /// prefab in the team's list, and parks it: inactive, kinematic, in the waiting-to-spawn list
    /// and counted as dead. The forced first wave in StartGameMode then activates them. The prefab
    /// lists must not be empty, since Random.Range(0, 0) returns 0 and indexing an empty list
    /// throws.
    /// </summary>
    private void InitializeBots()
    {
        for (int i = 0; i < this.botContainer.team0BotCount; i++)
        {
            GameObject bot = Instantiate(this.botContainer.team0Prefabs.teamPrefabs[Random.Range(0, this.botContainer.team0Prefabs.teamPrefabs.Count)], Vector3.zero, Quaternion.Euler(Vector3.zero), this.botContainer.gameObject.transform);

            this.botContainer.team0BotsWaitingToSpawn.Add(bot.GetComponent<vThirdPersonController>());
            this.botContainer.team0Bots.Add(bot.GetComponent<vThirdPersonController>());
            // deadTeam0 counts bots not currently alive: it starts at team0BotCount, drops by one
            // per spawn and rises on each death, and the win check compares it with team0BotCount.
            this.botContainer.deadTeam0++;

            SetBotProperties(bot.GetComponent<vThirdPersonController>(), bot.GetComponent<BasicBotController>(), bot.GetComponent<BasicDeath>());
            bot.gameObject.SetActive(false);

            // SetDifficultySettings scales the prefab's own values in place, so applying it twice
            // to one bot would compound them.
            SetDifficultySettings(bot);

            bot.GetComponent<Rigidbody>().isKinematic = true;
        }

        for (int i = 0; i < this.botContainer.team1BotCount; i++)
        {
            GameObject bot = Instantiate(this.botContainer.team1Prefabs.teamPrefabs[Random.Range(0, this.botContainer.team1Prefabs.teamPrefabs.Count)], Vector3.zero, Quaternion.Euler(Vector3.zero), this.botContainer.gameObject.transform);

            this.botContainer.team1BotsWaitingToSpawn.Add(bot.GetComponent<vThirdPersonController>());
            this.botContainer.team1Bots.Add(bot.GetComponent<vThirdPersonController>());

            this.botContainer.deadTeam1++;

            SetBotProperties(bot.GetComponent<vThirdPersonController>(), bot.GetComponent<BasicBotController>(), bot.GetComponent<BasicDeath>());
            bot.gameObject.SetActive(false);

            SetDifficultySettings(bot);

            bot.GetComponent<Rigidbody>().isKinematic = true;
        }
    }

    /// <summary>
    /// Like the other UI hookups, finds the UIRoot again and stores the component from the object
    /// it returns.
    /// </summary>
    public void InitializeRespawnUIHookup()
    {
        this.botContainer.respawnUI = FindObjectOfType<UIRoot>().getBasicRespawnUI().GetComponent<BasicRespawnUI>();
    }

    public void InitializeEndgameUIHookup()
    {
        this.botContainer.endgameUI = FindObjectOfType<UIRoot>().getEndgameUI().GetComponent<BasicEngameUI>();
    }

    /// <summary>
    /// Besides storing the player UI, gives it this game mode and the objective container, so
    /// objectiveContainer must already be set; then starts the UI.
    /// </summary>
    public void InitializePlayerUIHookup()
    {
        this.botContainer.playerUI = FindObjectOfType<UIRoot>().getBasicPlayerUI().GetComponent<BasicPlayerUI>();
        this.botContainer.playerUI.gamemode = this;
        this.botContainer.playerUI.objectiveContainer = this.objectiveContainer;
        this.botContainer.playerUI.StartPlayerUIFromGameMode();
    }

    /// <summary>
    /// Adds each side's bot count to its tickets. Example: 100 tickets and 20 bots give 120.
    /// </summary>
    private void BiasTicketCountToAccountForInitialSpawn()
    {
        this.botContainer.team0TicketCount += botContainer.team0BotCount;
        this.botContainer.team1TicketCount += botContainer.team1BotCount;
    }

    /// <summary>
    /// timeRemaining is reset to timeLimit before any early return, so every match starts its
    /// countdown. Training matches, and editor runs with ignorePlayerPrefsOverride, keep the values
    /// already on the container. Otherwise each setting comes from PlayerPrefs with a Global or
    /// literal default; flags are stored as ints and only 1 reads as true, so 0 or any other number
    /// is false. Bot counts default to 0 when unset.
    /// </summary>
    private void LoadSettings()
    {
        this.botContainer.timeRemaining = this.botContainer.timeLimit;
        if (this.botContainer.ignorePlayerPrefsOverride && Application.isEditor)
        {
            return;
        }

        if(this.botContainer.isTraining)
        {
            return;
        }

        this.botContainer.team0BotCount = PlayerPrefs.GetInt("Team0BotCount", 0);
        this.botContainer.team1BotCount = PlayerPrefs.GetInt("Team1BotCount", 0);
        this.botContainer.team0TicketCount = PlayerPrefs.GetInt("Team0TicketCount", Global.team0StartingTicketCountDefault);
        this.botContainer.team1TicketCount = PlayerPrefs.GetInt("Team1TicketCount", Global.team1StartingTicketCountDefault);
        this.botContainer.team0MaxTicketCount = PlayerPrefs.GetInt("Team0MaxTicketCount", Global.team0MaxTicketCountDefault);
        this.botContainer.team1MaxTicketCount = PlayerPrefs.GetInt("Team1MaxTicketCount", Global.team1MaxTicketCountDefault);
        this.botContainer.team0RespawnDelay = PlayerPrefs.GetInt("team0RespawnDelay", Global.team0RespawnDelayDefault);
        this.botContainer.team1RespawnDelay = PlayerPrefs.GetInt("team1RespawnDelay", Global.team1RespawnDelayDefault);
        this.botContainer.team0TankRespawnDelay = PlayerPrefs.GetInt("team0VehicleRespawnDelay", Global.team0TankRespawnDelayDefault);
        this.botContainer.team1TankRespawnDelay = PlayerPrefs.GetInt("team1VehicleRespawnDelay", Global.team1TankRespawnDelayDefault);
        this.botContainer.team0TicketsGainedOnCapture = PlayerPrefs.GetInt("team0TicketsGainedCount", Global.team0TicketsGainedOnCaptureDefault);
        this.botContainer.team1TicketsGainedOnCapture = PlayerPrefs.GetInt("team1TicketsGainedCount", Global.team1TicketsGainedOnCaptureDefault);
        this.botContainer.team0UseSpecialAbility = PlayerPrefs.GetInt("team0SpecialAbility", 1) == 1 ? true : false;
        this.botContainer.team1UseSpecialAbility = PlayerPrefs.GetInt("team1SpecialAbility", 1) == 1 ? true : false;
        this.botContainer.team0AccuracyMultiplier = PlayerPrefs.GetFloat("team0AccuracyMultiplier", 1.0f);
        this.botContainer.team0AggressivenessMultipler = PlayerPrefs.GetFloat("team0AggressivenessMultiplier", 1.0f);
        this.botContainer.team0SightDistanceMultiplier = PlayerPrefs.GetFloat("team0SightDistanceMultiplier", 1.0f);
        this.botContainer.team1AccuracyMultiplier = PlayerPrefs.GetFloat("team1AccuracyMultiplier", 1.0f);
        this.botContainer.team1AggressivenessMultipler = PlayerPrefs.GetFloat("team1AggressivenessMultiplier", 1.0f);
        this.botContainer.team1SightDistanceMultiplier = PlayerPrefs.GetFloat("team1SightDistanceMultiplier", 1.0f);
        this.botContainer.team0HasVehicles = PlayerPrefs.GetInt("team0HasVehicles", 1) == 1 ? true : false;
        this.botContainer.team1HasVehicles = PlayerPrefs.GetInt("team1HasVehicles", 1) == 1 ? true : false;
        this.botContainer.damageMultiplier = PlayerPrefs.GetFloat("damageMultiplier", 1.0f);
        this.botContainer.friendlyFire = PlayerPrefs.GetInt("friendlyFire", 1) == 1 ? true : false;
        this.botContainer.reverseTeams = PlayerPrefs.GetInt("reverseTeams", 0) == 1 ? true : false;
        this.botContainer.team0HasArtillery = PlayerPrefs.GetInt("team0HasArtillery", 1) == 1 ? true : false;
        this.botContainer.team1HasArtillery = PlayerPrefs.GetInt("team1HasArtillery", 1) == 1 ? true : false;

        LoadVisualSettings();
    }

    /// <summary>
    /// The corpse delay defaults to 120 seconds and is used both for bot bodies in SetBotProperties
    /// and as the delay before a dead player's object is destroyed.
    /// </summary>
    public void LoadVisualSettings()
    {
        this.botContainer.botRenderCasings = PlayerPrefs.GetInt("RenderBotCasings", 0) == 1 ? true : false;
        this.botContainer.bodyDecayDelay = PlayerPrefs.GetInt("CorpseDurationDelay", 120);
        this.botContainer.useRagdolls = PlayerPrefs.GetInt("UseRagdolls", 1) == 1 ? true : false;
    }

    /// <summary>
    /// Adds the capture bonus to the owner's side only, then clamps both sides into 0 to their max
    /// and updates the UIs. NONE adds nothing but still clamps. Example: max 200, tickets 195,
    /// bonus 10 gives 205, clamped to 200.
    /// </summary>
    internal void AdjustTicketCount(int ticketsGainedOnCapture, OwnerEnum.Owner owner)
    {
        if (owner == OwnerEnum.Owner.ALLIED)
        {
            this.botContainer.team0TicketCount += ticketsGainedOnCapture;
        }

        if (owner == OwnerEnum.Owner.AXIS)
        {
            this.botContainer.team1TicketCount += ticketsGainedOnCapture;
        }

        this.botContainer.team0TicketCount = Mathf.Clamp(this.botContainer.team0TicketCount, 0, this.botContainer.team0MaxTicketCount);
        this.botContainer.team1TicketCount = Mathf.Clamp(this.botContainer.team1TicketCount, 0, this.botContainer.team1MaxTicketCount);

        BroadcastTicketCountChange();
    }

    /// <summary>
    /// The body runs once, guarded by tanksFound. Each scene vehicle with relationship 0 goes to
    /// team 0 and any other value to team 1, and gets an empty GameObject at its position and
    /// rotation as a spawn marker. Both tank respawn timers then start at now plus the side's
    /// delay.
    /// </summary>
    private void FindAllTanks()
    {
        if (this.botContainer.tanksFound == true)
        {
            return;
        }

        BasicVehicle[] vehicles = FindObjectsOfType<BasicVehicle>();

        foreach(BasicVehicle v in vehicles)
        {
            if(v.idcs.relationship == 0)
            {
                this.botContainer.team0Tanks.Add(v);
                GameObject team0TankSpawn = new GameObject("Allied Tank Spawn");
                team0TankSpawn.transform.position = v.transform.position;
                team0TankSpawn.transform.rotation = v.transform.rotation;
                this.botContainer.team0TankSpawns.Add(team0TankSpawn);
            }
            else
            {
                this.botContainer.team1Tanks.Add(v);
                GameObject team1TankSpawn = new GameObject("Axis Tank Spawn");
                team1TankSpawn.transform.position = v.transform.position;
                team1TankSpawn.transform.rotation = v.transform.rotation;
                this.botContainer.team1TankSpawns.Add(team1TankSpawn);
            }
        }

        this.botContainer.timeToNextTeam0TankRespawn = Time.time + this.botContainer.team0TankRespawnDelay;
        this.botContainer.timeToNextTeam1TankRespawn = Time.time + this.botContainer.team1TankRespawnDelay;

        this.botContainer.tanksFound = true;
    }

    /// <summary>
    /// Counts down by the frame time; at 60 frames per second each call takes about 0.0167 s off.
    /// The player UI is updated only when it exists.
    /// </summary>
    private void BroadcastTimeRemaining()
    {
        this.botContainer.timeRemaining -= Time.deltaTime;

        if (this.botContainer.playerUI != null)
        {
            this.botContainer.playerUI.UpdateTimeRemaining(this.botContainer.timeRemaining);
        }
    }

    /// <summary>
    /// A side respawns tanks only when it has vehicles or artillery enabled, its timer has passed
    /// and it still has tickets; then every spawner of that side spawns and the timer restarts at
    /// now plus the tank delay. Example: delay 90 and a spawn at 100 s mean the next attempt is at
    /// 190 s or later, checked each frame.
    /// </summary>
    private void RespawnTanks()
    {
        if (botContainer.team0HasVehicles || botContainer.team0HasArtillery)
        {
            if (Time.time >= this.botContainer.timeToNextTeam0TankRespawn && this.botContainer.team0TicketCount > 0)
            {
                foreach (BasicTankSpawner tankSpawner in this.alliedTankSpawners)
                {
                    tankSpawner.SpawnTank(this.botContainer);
                }

                this.botContainer.timeToNextTeam0TankRespawn = Time.time + this.botContainer.team0TankRespawnDelay;
            }
        }

        if(botContainer.team1HasVehicles || botContainer.team1HasArtillery)
        {
            if (Time.time >= this.botContainer.timeToNextTeam1TankRespawn && this.botContainer.team1TicketCount > 0)
            {
                foreach (BasicTankSpawner tankSpawner in this.axisTankSpawners)
                {
                    tankSpawner.SpawnTank(this.botContainer);
                }

                this.botContainer.timeToNextTeam1TankRespawn = Time.time + this.botContainer.team1TankRespawnDelay;
            }
        }
    }

    /// <summary>
    /// Same call as in the kill handlers with the argument order reversed, linking a respawned
    /// player's stats with the record saved in playerStats at death.
    /// </summary>
    internal void CopyPlayerStats(GameObject newPlayer)
    {
        BasicBotStats.CopyStatsValue(newPlayer.GetComponent<BasicBotStats>(), this.botContainer.playerStats);
    }

    /// <summary>
    /// The condition reads as (timer passed and the team owns at least one objective) or forced,
    /// since &amp;&amp; binds tighter than ||. A wave first destroys that team's dead player
    /// object, spawns ready bots, reassigns objectives for the whole team and refreshes ticket
    /// displays, then restarts the timer.
    /// </summary>
    private void RespawnWaves(bool forceTeam0Respawn, bool forceTeam1Respawn)
    {
        if (Time.time > this.botContainer.timeToNextTeam0Respawn && this.botContainer.team0Objectives.Count > 0 || forceTeam0Respawn)
        {
            DestroyPlayerIfDead(team: 0);
            SpawnTeam0BotsAtObjectives(forceRespawn: forceTeam0Respawn);
            SetTeam0Objectives();
            BroadcastTicketCountChange();

            this.botContainer.timeToNextTeam0Respawn = Time.time + this.botContainer.team0RespawnDelay;
        }

        if(Time.time > this.botContainer.timeToNextTeam1Respawn && this.botContainer.team1Objectives.Count > 0 || forceTeam1Respawn)
        {
            DestroyPlayerIfDead(team: 1);
            SpawnTeam1BotsAtObjectives(forceRespawn: forceTeam1Respawn);
            SetTeam1Objectives();
            BroadcastTicketCountChange();

            this.botContainer.timeToNextTeam1Respawn = Time.time + this.botContainer.team1RespawnDelay;
        }

        // Runs on every call, wave or not, handing the container's GameObject to the tank
        // controller; tankGameController must carry a Game_Controller_CS.
        this.botContainer.tankGameController.GetComponent<RenveVex.KTP.Game_Controller_CS>().AddBotsToTankPropLists(this.botContainer.gameObject);
    }

    /// <summary>
    /// Only a dead player on the given team is affected; its GameObject is destroyed after
    /// bodyDecayDelay seconds, so the body lingers like a bot corpse.
    /// </summary>
    private void DestroyPlayerIfDead(int team)
    {
        if(this.botContainer.player != null && this.botContainer.player.isDead && this.botContainer.player.Team == team)
        {
            Destroy(this.botContainer.player.gameObject, this.botContainer.bodyDecayDelay);
        }
    }

    /// <summary>
    /// Pushes current and max tickets for both sides to the player UI, and to the respawn UI only
    /// while its object is active.
    /// </summary>
    private void BroadcastTicketCountChange()
    {
        if(this.botContainer.playerUI != null)
        {
            this.botContainer.playerUI.UpdateTicketCounts(this.botContainer.team0TicketCount, this.botContainer.team1TicketCount, this.botContainer.team0MaxTicketCount, this.botContainer.team1MaxTicketCount, this.botContainer.team0TeamName, this.botContainer.team1TeamName);
        }

        if(this.botContainer.respawnUI != null && this.botContainer.respawnUI.gameObject.activeSelf)
        {
            this.botContainer.respawnUI.UpdateTicketCounts(this.botContainer.team0TicketCount, this.botContainer.team1TicketCount, this.botContainer.team0MaxTicketCount, this.botContainer.team1MaxTicketCount);
        }
    }

    /// <summary>
    /// Picks a new attack objective for every non-null team 0 bot; training matches leave
    /// objectives alone.
    /// </summary>
    private void SetTeam0Objectives()
    {
        if(this.botContainer.isTraining)
        {
            return;
        }

        for(int i = 0; i < this.botContainer.team0Bots.Count; i++)
        {
            if(this.botContainer.team0Bots[i] != null)
            {
                AssignAttackObjectiveToTeam0Bot(this.botContainer.team0Bots[i]);
            }
        }
    }

    /// <summary>
    /// Used when a team 0 bot has no enemy or neutral objective it may attack. Any team 1 objective
    /// that team 0 may attack and that is still axis or neutral means objectives remain. The last
    /// objective in list order that team 0 may not attack and that is not airborne becomes the
    /// final one. If none remain and one exists, it is opened to team 0, added to the list and the
    /// bot stops defending; otherwise the list comes back empty.
    /// </summary>
    private List<BasicObjective> GetFinalObjectiveIfNoObjectivesLeftForTeam0(List<BasicObjective> currentObjectives, BasicBotController agent)
    {
        BasicObjective finalObjective = null;

        bool stillObjectivesLeftForTeam1 = false;

        for(int i = 0; i < this.botContainer.team1Objectives.Count; i++)
        {
            if(this.botContainer.team1Objectives[i].team0Attack)
            {
                if (this.botContainer.team1Objectives[i].owner == OwnerEnum.Owner.AXIS || this.botContainer.team1Objectives[i].owner == OwnerEnum.Owner.NONE)
                {
                    // still stuff we control for team1, release
                    stillObjectivesLeftForTeam1 = true;
                }
            }

            // else is objective and for axis
            if(!this.botContainer.team1Objectives[i].team0Attack && !this.botContainer.team1Objectives[i].airborne)
            {
                finalObjective = this.botContainer.team1Objectives[i];
            }
        }

        if(!stillObjectivesLeftForTeam1 && finalObjective != null)
        {
            Debug.Log(finalObjective.objectiveName + " is final objective for team0");
            
            // This change stays on the objective, so later sorts for every team 0 bot include it.
            finalObjective.team0Attack = true;
            currentObjectives.Add(finalObjective);
            agent.defending = false;
        }

        return currentObjectives;
    }

    /// <summary>
    /// Mirror of the team 0 version, scanning team 0's objectives for team 1: an attackable allied
    /// or neutral one means some remain, otherwise the last non-airborne objective team 1 may not
    /// attack is opened with team1Attack.
    /// </summary>
    private List<BasicObjective> GetFinalObjectiveIfNoObjectivesLeftForTeam1(List<BasicObjective> currentObjectives, BasicBotController agent)
    {
        BasicObjective finalObjective = null;

        bool stillObjectivesLeftForTeam0 = false;

        for (int i = 0; i < this.botContainer.team0Objectives.Count; i++)
        {
            if (this.botContainer.team0Objectives[i].team1Attack)
            {
                if (this.botContainer.team0Objectives[i].owner == OwnerEnum.Owner.ALLIED || this.botContainer.team0Objectives[i].owner == OwnerEnum.Owner.NONE)
                {
                    stillObjectivesLeftForTeam0 = true;
                }
            }

            if (!this.botContainer.team0Objectives[i].team1Attack && !this.botContainer.team0Objectives[i].airborne)
            {
                finalObjective = this.botContainer.team0Objectives[i];
            }
        }

        if(!stillObjectivesLeftForTeam0 && finalObjective != null)
        {
            Debug.Log(finalObjective.objectiveName + " is final objective for team1");

            finalObjective.team1Attack = true;
            currentObjectives.Add(finalObjective);
            agent.defending = false;
        }

        return currentObjectives;
    }

    private void SetTeam1Objectives()
    {
        if (this.botContainer.isTraining)
        {
            return;
        }

        for (int i = 0; i < this.botContainer.team1Bots.Count; i++)
        {
            if (this.botContainer.team1Bots[i] != null)
            {
                AssignAttackObjectiveToTeam1Bot(this.botContainer.team1Bots[i]);
            }
        }
    }

    /// <summary>
    /// Sorts the objectives this bot may attack by distance, falls back to the final objective when
    /// none are left, then picks at random among the nearest half. Example: 5 objectives give 5 / 2
    /// = 2, so index 0 or 1, the two nearest. With one objective the half is 0 and Random.Range(0,
    /// 0) returns 0, so that one is still picked. With none, the bot's target is cleared to null.
    /// The target is a spawn from GetRandomSpawn, not the objective itself.
    /// </summary>
    private void AssignAttackObjectiveToTeam0Bot(vThirdPersonController team0Bot)
    {
        BasicBotController botController = team0Bot.GetComponent<BasicBotController>();
        List<BasicObjective> objectives = SortObjectivesRelativeToBot(botController.gameObject.GetComponent<vThirdPersonController>());

        objectives = (objectives.Count == 0) ? GetFinalObjectiveIfNoObjectivesLeftForTeam0(objectives, botController) : objectives;

        var objectivesToCutFrom = objectives.Count / 2;
        objectivesToCutFrom = Mathf.Clamp(objectivesToCutFrom, 0, objectives.Count);

        if (objectives != null && objectives.Count > 0)
        {
            var objectiveToGoTo = objectives[UnityEngine.Random.Range(0, objectivesToCutFrom)].GetComponent<BasicObjective>();

            botController.AgentSetObjectiveTarget(objectiveToGoTo.GetRandomSpawn().gameObject);
        }
        else
        {
            botController.AgentSetObjectiveTarget(null);
        }
    }

    /// <summary>
    /// Same selection as for team 0, using team 1's final-objective fallback.
    /// </summary>
    private void AssignAttackObjectiveToTeam1Bot(vThirdPersonController team1Bot)
    {
        BasicBotController botController = team1Bot.GetComponent<BasicBotController>();
        List<BasicObjective> objectives = SortObjectivesRelativeToBot(botController.gameObject.GetComponent<vThirdPersonController>());

        objectives = (objectives.Count == 0) ? GetFinalObjectiveIfNoObjectivesLeftForTeam1(objectives, botController) : objectives;

        var objectivesToCutFrom = objectives.Count / 2;
        objectivesToCutFrom = Mathf.Clamp(objectivesToCutFrom, 0, objectives.Count);

        if (objectives != null && objectives.Count > 0)
        {
            var objectiveToGoTo = objectives[UnityEngine.Random.Range(0, objectivesToCutFrom)].GetComponent<BasicObjective>();

            botController.AgentSetObjectiveTarget(objectiveToGoTo.GetRandomSpawn().gameObject);
        }
        else
        {
            botController.AgentSetObjectiveTarget(null);
        }
    }

    /// <summary>
    /// Sorts each direct child of the objective container that has a BasicObjective into the
    /// neutral, team 0 or team 1 list by its current owner, after reversal has run, and adds every
    /// one to allObjectives. Each also gets both sides' capture bonuses; children without the
    /// component are skipped.
    /// </summary>
    private void InitializeObjectiveLists()
    {
        for (int i = 0; i < this.objectiveContainer.transform.childCount; i++)
        {
            BasicObjective objective = this.objectiveContainer.transform.GetChild(i).GetComponent<BasicObjective>();

            if (objective != null)
            {
                objective.SetTicketsOnCapture(botContainer.team0TicketsGainedOnCapture, botContainer.team1TicketsGainedOnCapture);

                if(objective.owner == OwnerEnum.Owner.NONE)
                {
                    this.botContainer.neutralObjectives.Add(objective);
                }

                if (objective.owner == OwnerEnum.Owner.ALLIED)
                {
                    this.botContainer.team0Objectives.Add(objective);
                }

                if (objective.owner == OwnerEnum.Owner.AXIS)
                {
                    this.botContainer.team1Objectives.Add(objective);
                }

                this.botContainer.allObjectives.Add(objective);
            }
        }
    }

    /// <summary>
    /// Spawns as many waiting team 0 bots as are ready. If more bots wait than the team has spawn
    /// points, bot i is matched to index i and an extra point is added to the objective when i is
    /// past its last child; otherwise the index is random within the children and never adds one.
    /// The spawn itself comes from GetRandomSpawn. Spawned bots are removed only after the loop, so
    /// indices into the waiting list stay valid while it runs.
    /// </summary>
    private void SpawnTeam0BotsAtObjectives(bool forceRespawn)
    {
        bool extraSpawnPointsRequired = botContainer.team0BotsWaitingToSpawn.Count > botContainer.GetTotalSpawnPointsAvailableForTeam0();
        List<vThirdPersonController> teamBotsSpawned = new List<vThirdPersonController>();

        for (int i = 0; i < botContainer.team0BotsWaitingToSpawn.Count && this.botContainer.team0Objectives.Count > 0; i++)
        {
            // The objective is chosen at random per bot from the team's own objectives. A forced
            // first wave can come while the team owns none; its bots then wait for a later wave.
            BasicObjective objectiveToSpawnAt = this.botContainer.team0Objectives[UnityEngine.Random.Range(0, this.botContainer.team0Objectives.Count)];

            // destroyed objectives can ruin a map
            if(objectiveToSpawnAt == null)
            {
                continue;
            }

            int index = extraSpawnPointsRequired == false ? UnityEngine.Random.Range(0, objectiveToSpawnAt.gameObject.transform.childCount) : i;

            int childCount = objectiveToSpawnAt.gameObject.transform.childCount;

            // add support for extra spawn points
            if (index > childCount - 1)
            {
                // Example: an objective with 4 children and bot i = 6 gets one new child, within 2
                // units of the objective across the ground plane and 5 units above it.
                GameObject spawnPoint = new GameObject("Extra Spawn Point");
                spawnPoint.transform.parent = objectiveToSpawnAt.gameObject.transform;
                var vector = UnityEngine.Random.insideUnitSphere * 2.0f;
                spawnPoint.transform.position = objectiveToSpawnAt.gameObject.transform.position + new Vector3(vector.x, 0.0f, vector.z);
                spawnPoint.transform.position += Vector3.up * 5.0f;
            }

            Transform spawnAt = objectiveToSpawnAt.GetRandomSpawn();

            float spawnOffset = objectiveToSpawnAt.airborne ? 5.0f : 0.25f;
            // The jitter is added to a copy of the spawn position, so the stored point stays put.
            // Airborne spawns vary by up to 5 units per axis and ground spawns by up to 0.25.
            Vector3 spawnPosition = spawnAt.position + new Vector3(UnityEngine.Random.Range(-spawnOffset, spawnOffset), 0.0f, UnityEngine.Random.Range(-spawnOffset, spawnOffset));

            // ChangeObjectiveStatus keeps this list to allied-owned objectives, and the owner is
            // checked again here; a failing check leaves the bot waiting.
            if (objectiveToSpawnAt != null && objectiveToSpawnAt.owner == OwnerEnum.Owner.ALLIED)
            {
                // Without tickets only a forced wave spawns bots; the ticket is spent at death,
                // not at spawning.
                if (this.botContainer.team0TicketCount > 0 || forceRespawn)
                {
                    BasicBotController botController = this.botContainer.team0BotsWaitingToSpawn[i].GetComponent<BasicBotController>();

                    // Waiting bots are appended as they die, so the first bot whose respawn time
                    // has not come ends the wave with break and the bots after it wait too.
                    if (Time.time >= botController.nextTimeToSpawn)
                    {
                        this.botContainer.team0BotsWaitingToSpawn[i].gameObject.SetActive(true);
                        this.botContainer.team0BotsWaitingToSpawn[i].gameObject.transform.SetPositionAndRotation(spawnPosition, spawnAt.rotation);
                        this.botContainer.team0BotsWaitingToSpawn[i].Revive();
                        this.botContainer.team0BotsWaitingToSpawn[i].GetComponent<BasicDeath>().Revive();

                        // The spawned bot defends this objective, seeks a tank if the objective is
                        // a team 0 tank spawn, and is made airborne when the objective is.
                        botController.shouldSeekTankToDrive = objectiveToSpawnAt.team0TankSpawn;
                        botController.defenseObjective = objectiveToSpawnAt;
                        botController.Revive();
                        botController.Airborne(objectiveToSpawnAt.airborne);
                        botController.assignedObjective = objectiveToSpawnAt;

                        // Defending is set from the objective only while the enemy still has
                        // tickets and the bot is not banzai; otherwise it keeps its previous
                        // value.
                        if (this.botContainer.team1TicketCount > 0 && botController.banzai == false)
                        {
                            botController.defending = objectiveToSpawnAt.team0DefendsOnSpawn;
                        }

                        this.botContainer.deadTeam0--;
                        teamBotsSpawned.Add(this.botContainer.team0BotsWaitingToSpawn[i]);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < teamBotsSpawned.Count; i++)
        {
            this.botContainer.team0BotsWaitingToSpawn.Remove(teamBotsSpawned[i]);
        }
    }

    /// <summary>
    /// Mirror of SpawnTeam0BotsAtObjectives for team 1, with axis-owned objectives and team 1
    /// tickets.
    /// </summary>
    private void SpawnTeam1BotsAtObjectives(bool forceRespawn)
    {
        bool extraSpawnPointsRequired = botContainer.team1BotsWaitingToSpawn.Count > botContainer.GetTotalSpawnPointsAvailableForTeam1();
        List<vThirdPersonController> teamBotsSpawned = new List<vThirdPersonController>();

        for (int i = 0; i < botContainer.team1BotsWaitingToSpawn.Count && this.botContainer.team1Objectives.Count > 0; i++)
        {
            BasicObjective objectiveToSpawnAt = this.botContainer.team1Objectives[UnityEngine.Random.Range(0, this.botContainer.team1Objectives.Count)];

            if(objectiveToSpawnAt == null)
            {
                continue;
            }

            int index = extraSpawnPointsRequired == false ? UnityEngine.Random.Range(0, objectiveToSpawnAt.gameObject.transform.childCount) : i;

            int childCount = objectiveToSpawnAt.gameObject.transform.childCount;

            // add support for extra spawn points
            if (index > childCount - 1)
            {
                GameObject spawnPoint = new GameObject("Extra Spawn Point");
                spawnPoint.transform.parent = objectiveToSpawnAt.gameObject.transform;
                var vector = UnityEngine.Random.insideUnitSphere * 2.0f;
                spawnPoint.transform.position = objectiveToSpawnAt.gameObject.transform.position + new Vector3(vector.x, 0.0f, vector.z);
                spawnPoint.transform.position += Vector3.up * 5.0f;
            }

            Transform spawnAt = objectiveToSpawnAt.GetRandomSpawn();

            // Team 1 airborne spawns spread up to 10 units per axis, twice team 0's 5; ground
            // spawns use 0.25 for both teams.
            float spawnOffset = objectiveToSpawnAt.airborne ? 10.0f : 0.25f;
            Vector3 spawnPosition = spawnAt.position + new Vector3(UnityEngine.Random.Range(-spawnOffset, spawnOffset), 0.0f, UnityEngine.Random.Range(-spawnOffset, spawnOffset));

            if (objectiveToSpawnAt != null && objectiveToSpawnAt.owner == OwnerEnum.Owner.AXIS)
            {
                if (this.botContainer.team1TicketCount > 0 || forceRespawn)
                {
                    BasicBotController botController = this.botContainer.team1BotsWaitingToSpawn[i].GetComponent<BasicBotController>();

                    if (Time.time >= botController.nextTimeToSpawn)
                    {
                        this.botContainer.team1BotsWaitingToSpawn[i].gameObject.SetActive(true);
                        this.botContainer.team1BotsWaitingToSpawn[i].gameObject.transform.SetPositionAndRotation(spawnPosition, spawnAt.rotation);
                        this.botContainer.team1BotsWaitingToSpawn[i].Revive();
                        this.botContainer.team1BotsWaitingToSpawn[i].GetComponent<BasicDeath>().Revive();

                        botController.shouldSeekTankToDrive = objectiveToSpawnAt.team1TankSpawn;
                        botController.defenseObjective = objectiveToSpawnAt;
                        botController.Revive();
                        botController.Airborne(objectiveToSpawnAt.airborne);
                        botController.assignedObjective = objectiveToSpawnAt;


                        if (this.botContainer.team0TicketCount > 0 && botController.banzai == false)
                        {
                            botController.defending = objectiveToSpawnAt.team1DefendsOnSpawn;
                        }

                        this.botContainer.deadTeam1--;
                        teamBotsSpawned.Add(this.botContainer.team1BotsWaitingToSpawn[i]);
                    }
					else
					{
                        break;
					}
                }
            }
        }

        for (int i = 0; i < teamBotsSpawned.Count; i++)
        {
            this.botContainer.team1BotsWaitingToSpawn.Remove(teamBotsSpawned[i]);
        }
    }

    /// <summary>
    /// Moves the objective into exactly one of the three owner lists: removing it from all first
    /// works whatever list held it, and Remove on a list that lacks it does nothing. Every bot on
    /// both teams then gets a new objective, since the owned and attackable sets have changed, and
    /// the capture message is shown.
    /// </summary>
    public void ChangeObjectiveStatus(BasicObjective objective, OwnerEnum.Owner newOwner)
    {
        this.botContainer.neutralObjectives.Remove(objective);
        this.botContainer.team0Objectives.Remove(objective);
        this.botContainer.team1Objectives.Remove(objective);

        if (newOwner == OwnerEnum.Owner.NONE)
        {
            this.botContainer.neutralObjectives.Add(objective);
        }

        if (newOwner == OwnerEnum.Owner.ALLIED)
        {
            this.botContainer.team0Objectives.Add(objective);
        }

        if (newOwner == OwnerEnum.Owner.AXIS)
        {
            this.botContainer.team1Objectives.Add(objective);
        }

        SetTeam0Objectives();
        SetTeam1Objectives();

        SendUIObjectiveMessage(objective.gameObject, newOwner);
    }

    /// <summary>
    /// Builds the capture text for the new owner and shows it for 5 seconds on each UI whose object
    /// is active; both playerUI and respawnUI must already be set by the hookups in StartGameMode.
    /// A ticket bonus above zero adds a second line, called Redeploys. An owner outside the three
    /// values leaves the text empty.
    /// </summary>
    public void SendUIObjectiveMessage(GameObject objective, OwnerEnum.Owner newOwner)
    {
        BasicObjective objectiveToParse = objective.GetComponent<BasicObjective>();

        string uiText = string.Empty;

        if (newOwner == OwnerEnum.Owner.NONE)
        {
            uiText = objectiveToParse.objectiveName + " is now neutral";
        }

        if (newOwner == OwnerEnum.Owner.ALLIED)
        {
            uiText = "The " + this.botContainer.team0TeamName + " forces have captured " + objectiveToParse.objectiveName + ".";

            if (objectiveToParse.team0ticketsGainedOnCapture > 0)
            {
                uiText += "\n + " + objectiveToParse.team0ticketsGainedOnCapture + " Redeploys for " + this.botContainer.team0TeamName + " Forces";
            }
        }

        if (newOwner == OwnerEnum.Owner.AXIS)
        {
            uiText = "The " + this.botContainer.team1TeamName + " forces have captured " + objectiveToParse.objectiveName + ".";

            if (objectiveToParse.team1ticketsGainedOnCapture > 0)
            {
                uiText += "\n + " + objectiveToParse.team1ticketsGainedOnCapture + " Redeploys for " + this.botContainer.team1TeamName + " Forces";
            }
        }

        if (this.botContainer.playerUI.gameObject.activeSelf)
        {
            this.botContainer.playerUI.UpdateObjectiveForSeconds(uiText, 5.0f);
        }

        if (this.botContainer.respawnUI.gameObject.activeSelf)
        {
            this.botContainer.respawnUI.UpdateObjectiveForSeconds(uiText, 5.0f);
        }
    }

    /// <summary>
    /// Counts owned objectives per side each frame; neutral ones count only toward the total.
    /// Example: 7 objectives, 3 allied and 2 axis, send 3, 2 and 7.
    /// </summary>
    private void UpdateFlagCountOnPlayerUI()
    {
        int team0FlagCount = 0;
        int team1FlagCount = 0;

        foreach (BasicObjective obj in this.botContainer.allObjectives)
        {
            if (obj.owner == OwnerEnum.Owner.ALLIED)
            {
                team0FlagCount++;
            }

            if (obj.owner == OwnerEnum.Owner.AXIS)
            {
                team1FlagCount++;
            }
        }

        this.botContainer.playerUI.UpdateFlagCounts(team0FlagCount, team1FlagCount, this.botContainer.allObjectives.Count);
    }

    /// <summary>
    /// Does nothing until gameStarted. Team 1 is checked first, so if both sides meet a condition
    /// in the same frame team 1 wins and Team0Wins is not evaluated. A win fills the end-game UI
    /// with tickets, names, the victory type set by the Wins method and the winner index, sets
    /// gameOver to end UpdateGameMode's loop, stops the player's input and shows the message for 5
    /// seconds.
    /// </summary>
    public void CheckWinCondition()
    {
        if(this.botContainer.gameStarted == false)
        {
            return;
        }

        string updateText = string.Empty;

        if (Team1Wins() == true)
        {
            updateText = this.botContainer.team1TeamName + " forces have claimed victory!";
            var stats = GetCurrentPlayerStats();
            this.botContainer.endgameUI.PopulateEndGameText(this.botContainer.team0TicketCount, this.botContainer.team1TicketCount, this.botContainer.team0TeamName, this.botContainer.team1TeamName, this.botContainer.victoryType, 1, stats);
            this.botContainer.gameOver = true;
            DisablePlayerInput();
        }
        else if (Team0Wins() == true)
        {
            updateText = this.botContainer.team0TeamName + " forces have claimed victory!";
            var stats = GetCurrentPlayerStats();
            this.botContainer.endgameUI.PopulateEndGameText(this.botContainer.team0TicketCount, this.botContainer.team1TicketCount, this.botContainer.team0TeamName, this.botContainer.team1TeamName, this.botContainer.victoryType, 0, stats);
            this.botContainer.gameOver = true;
            DisablePlayerInput();
        }

        if (updateText != string.Empty)
        {
            this.botContainer.playerUI.UpdateObjectiveForSeconds(updateText, 5.0f);
            if (this.botContainer.respawnUI.gameObject.activeSelf)
                this.botContainer.respawnUI.UpdateObjectiveForSeconds(updateText, 5.0f);
        }
    }

    /// <summary>
    /// Stops and disables the player's third-person input at game end; without a player or an input
    /// component nothing happens.
    /// </summary>
    private void DisablePlayerInput()
    {
        if (this.botContainer.player == null)
        {
            return;
        }

        vThirdPersonInput input = this.botContainer.player.GetComponent<vThirdPersonInput>();

        if(input != null)
        {
            input.StopMovement();
            input.enabled = false;
        }
    }

    /// <summary>
    /// Capture is checked before elimination, so when both hold the recorded victory type is
    /// FLAGSCAPTURED. Each check writes victoryType on the container as a side effect.
    /// </summary>
    public bool Team0Wins()
    {
        if(Team0OwnsAllRequiredObjectives())
        {
            this.botContainer.victoryType = VictoryType.FLAGSCAPTURED;
            return true;
        }

        if(isAllTeam1DeadWithNoTickets())
        {
            this.botContainer.victoryType = VictoryType.ENEMIESKILLED;
            return true;
        }

        return false;
    }

    public bool Team1Wins()
    {
        if (Team1OwnsAllRequiredObjectives())
        {
            this.botContainer.victoryType = VictoryType.FLAGSCAPTURED;
            return true;
        }

        if (isAllTeam0DeadWithNoTickets())
        {
            this.botContainer.victoryType = VictoryType.ENEMIESKILLED;
            return true;
        }

        return false;
    }

	/// <summary>
	/// Team 0 counts as eliminated when every bot is dead, team 0 has no tickets, and the player is
	/// absent, dead on team 0, or on team 1. If the player is on team 0 the result is
	/// playerHasDied, so a team 0 player who has never died keeps the team alive. Example: 20 of 20
	/// bots dead, 0 tickets and no player give true.
	/// </summary>
	private bool isAllTeam0DeadWithNoTickets()
	{
		if (this.botContainer.deadTeam0 == this.botContainer.team0BotCount)
		{
			if ((this.botContainer.player == null) || ((this.botContainer.player != null && this.botContainer.player.Team == 0 && this.botContainer.player.isDead) || (this.botContainer.player != null && this.botContainer.player.Team == 1)))
			{
				if (this.botContainer.team0TicketCount == 0)
				{
					return (this.botContainer.player != null && this.botContainer.player.Team == 0) ? this.botContainer.playerHasDied : true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Mirror for team 1; the player counts against team 1 only when on team 1.
	/// </summary>
	private bool isAllTeam1DeadWithNoTickets()
    {
        if (this.botContainer.deadTeam1 == this.botContainer.team1BotCount)
        {
            if((this.botContainer.player == null) || ((this.botContainer.player != null && this.botContainer.player.Team == 1 && this.botContainer.player.isDead) || (this.botContainer.player != null && this.botContainer.player.Team == 0)))
            {
                if (this.botContainer.team1TicketCount == 0)
                {
                    return (this.botContainer.player != null && this.botContainer.player.Team == 1) ? this.botContainer.playerHasDied : true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True unless some objective required for a team 1 win is not axis-owned. With no objectives,
    /// or none marked required, it returns true at once.
    /// </summary>
    private bool Team1OwnsAllRequiredObjectives()
    {
        for (int i = 0; i < this.botContainer.allObjectives.Count; i++)
        {
            if (this.botContainer.allObjectives[i].owner != OwnerEnum.Owner.AXIS && this.botContainer.allObjectives[i].isRequiredForTeam1Win)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True unless some objective required for a team 0 win is not allied-owned; with none required
    /// it returns true.
    /// </summary>
    private bool Team0OwnsAllRequiredObjectives()
    {
        for (int i = 0; i < this.botContainer.allObjectives.Count; i++)
        {
            if (this.botContainer.allObjectives[i].owner != OwnerEnum.Owner.ALLIED && this.botContainer.allObjectives[i].isRequiredForTeam0Win)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Starts from the enemy-owned objectives for the bot's team plus all neutral ones, drops those
    /// its team may not attack, and orders the rest nearest first with a bubble sort on distance. A
    /// bot whose Team is neither 0 nor 1 gets only the neutral objectives, unfiltered. Entries
    /// equal to null are skipped in the swaps and filtered out at the end.
    /// </summary>
    public List<BasicObjective> SortObjectivesRelativeToBot(vThirdPersonController bot)
    {
        var sortedObjectives = new List<BasicObjective>();
        var objectivesToRemove = new List<BasicObjective>();

        if(bot.Team == 0)
        {
            sortedObjectives = new List<BasicObjective>(this.botContainer.team1Objectives);
        }

        if(bot.Team == 1)
        {
            sortedObjectives = new List<BasicObjective>(this.botContainer.team0Objectives);
        }

        sortedObjectives.AddRange(this.botContainer.neutralObjectives);

        for(int i = 0; i < sortedObjectives.Count; i++)
        {
            if(sortedObjectives[i].team0Attack == false && bot.Team == 0 || sortedObjectives[i].team1Attack == false && bot.Team == 1)
            {
                objectivesToRemove.Add(sortedObjectives[i]);
            }
        }

        for(int i = 0; i < objectivesToRemove.Count; i++)
        {
            sortedObjectives.Remove(objectivesToRemove[i]);
        }

        for(int i = 0; i < sortedObjectives.Count; i++)
        {
            for(int j = 0; j < sortedObjectives.Count - 1; j++)
            {
                if ((sortedObjectives[j] == null) || (sortedObjectives[j + 1] == null)) {
                    continue;
                }

                // Example: distances 30, 10, 20 become 10, 20, 30; each pass moves the farthest
                // remaining objective to the end.
                if(Vector3.Distance(bot.transform.position, sortedObjectives[j].transform.position) > Vector3.Distance(bot.transform.position, sortedObjectives[j+1].transform.position))
                {
                    BasicObjective tempObjective = sortedObjectives[j];
                    sortedObjectives[j] = sortedObjectives[j + 1];
                    sortedObjectives[j + 1] = tempObjective;
                }
            }
        }

        return sortedObjectives.Where(item => item != null).ToList<BasicObjective>();
    }

    /// <summary>
    /// Only stores the player on the container; targeting is handled by AddPlayerToEnemyTargetList.
    /// </summary>
    public void AddPlayerToTeamList(vThirdPersonController player)
    {
        this.botContainer.player = player;
    }

    /// <summary>
    /// Appends the player to the targets of every bot of the other team: a team 0 player goes to
    /// team 1 bots and any other team to team 0 bots. It adds without checking for an existing
    /// entry; the PopulateTeam calls before it in SpawnPlayerUsingRespawnUI clear the lists.
    /// </summary>
    public void AddPlayerToEnemyTargetList(vThirdPersonController player, GameObject oldPlayer)
    {
        if(player.Team == 0)
        {
            foreach(vThirdPersonController tempBot in this.botContainer.team1Bots)
            {
                if(tempBot == null)
                {
                    continue;
                }

                BasicBotController controller = tempBot.GetComponent<BasicBotController>();

                if(controller != null)
                {
                    controller.targets.Add(player.gameObject);
                }
            }
        }
        else
        {
            foreach (vThirdPersonController tempBot in this.botContainer.team0Bots)
            {
                if (tempBot == null)
                {
                    continue;
                }

                BasicBotController controller = tempBot.GetComponent<BasicBotController>();

                if (controller != null)
                {
                    controller.targets.Add(player.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Posts a 5-second ticker line naming killer and victim, blue when the killer is on team 0 and
    /// red otherwise, or a white PERISHED line when there is no damage source.
    /// </summary>
    private void AddTickerMessage(vThirdPersonController cc)
    {
        if (cc.damageSource != null)
        {
            Ticker.Ticker.AddItem(cc.damageSource.displayName + " KILLED " + cc.displayName, 5.0f, cc.damageSource.Team == 0 ? Color.blue : Color.red);
        }
        else
        {
            Ticker.Ticker.AddItem(cc.displayName + " PERISHED.", 5.0f, Color.white);
        }
    }

    /// <summary>
    /// Handles a team 0 death for a bot or the player. An enabled BasicBotController marks a bot:
    /// it goes back into the waiting list with its respawn time set to now plus the team delay, and
    /// deadTeam0 rises. An enabled vThirdPersonInput marks the player, whose stats are saved into
    /// playerStats and playerHasDied is set. Either way the body is swapped for a ragdoll, one
    /// ticket is spent and the UI, ticker and scoreboard are refreshed.
    /// </summary>
    public void Team0BotKilled(GameObject bot)
    {
        vThirdPersonController cc = bot.GetComponent<vThirdPersonController>();
        BasicBotController botController = cc.GetComponent<BasicBotController>();
        vThirdPersonInput inputController = cc.GetComponent<vThirdPersonInput>();

        if (botController.enabled)
        {
            this.botContainer.team0BotsWaitingToSpawn.Add(cc);
            botController.nextTimeToSpawn = Time.time + this.botContainer.team0RespawnDelay;
            this.botContainer.deadTeam0++;
        }

        if (inputController.enabled)
        {
            BasicBotStats.CopyStatsValue(this.botContainer.playerStats, bot.GetComponent<BasicBotStats>());
            this.botContainer.playerHasDied = true;
        }

        this.botContainer.bodyPool.ReplaceBotWithRagdoll(bot);

        // Clamping to 0 and the current count keeps tickets from going negative. Example: 3
        // becomes 2, while 0 gives -1 and is clamped back to 0.
        this.botContainer.team0TicketCount = Mathf.Clamp(this.botContainer.team0TicketCount - 1, 0, this.botContainer.team0TicketCount);

        BroadcastTicketCountChange();

        AddTickerMessage(cc);
        GenerateScoreBoard();
    }

    /// <summary>
    /// Mirror of Team0BotKilled for team 1, with team 1's respawn delay, waiting list and tickets.
    /// </summary>
    public void Team1BotKilled(GameObject bot)
    {
        vThirdPersonController cc = bot.GetComponent<vThirdPersonController>();
        BasicBotController botController = cc.GetComponent<BasicBotController>();
        vThirdPersonInput inputController = cc.GetComponent<vThirdPersonInput>();

        if (botController.enabled)
        {
            botController.nextTimeToSpawn = Time.time + this.botContainer.team1RespawnDelay;
            this.botContainer.team1BotsWaitingToSpawn.Add(cc);
            this.botContainer.deadTeam1++;
        }

        if (inputController.enabled)
        {
            BasicBotStats.CopyStatsValue(this.botContainer.playerStats, bot.GetComponent<BasicBotStats>());
            this.botContainer.playerHasDied = true;
        }

        this.botContainer.bodyPool.ReplaceBotWithRagdoll(bot);

        this.botContainer.team1TicketCount = Mathf.Clamp(this.botContainer.team1TicketCount - 1, 0, this.botContainer.team1TicketCount);

        BroadcastTicketCountChange();

        AddTickerMessage(cc);
        GenerateScoreBoard();
    }

    /// <summary>
    /// Applies per-match settings to a new bot: a unique name from ParseBotNames, copied to its
    /// stats for the scoreboard, the corpse delay, the team's special ability flag, casings,
    /// ragdoll use and friendly fire. Airborne starts false; each spawn sets it from the objective.
    /// </summary>
    private void SetBotProperties(vThirdPersonController cc, BasicBotController botController, BasicDeath botDeath)
    {
        cc.displayName = ParseBotNames.GetUniqueBotName();

        botController.airborne = false;
        botController.bodyDecay = this.botContainer.bodyDecayDelay;
        botController.useSpecialAbility = (cc.Team == 0) ? this.botContainer.team0UseSpecialAbility : this.botContainer.team1UseSpecialAbility;

        if (this.botContainer.botRenderCasings)
        {
            cc.EnableCasingsOnWeapons();
        }

        botDeath.useRagdoll = this.botContainer.useRagdolls;
        cc.friendlyFire = this.botContainer.friendlyFire;
        cc.GetComponent<BasicBotStats>().displayName = cc.displayName;
    }

    /// <summary>
    /// Scales the prefab's AI values by the team's multipliers, all read in LoadSettings with
    /// default 1. Example with accuracy 2 and aggressiveness 2: aimAccuracy 0.5 becomes 0.5 * 10 /
    /// 2 = 2.5, targetUpdateDelay halves, timeDelayForAIUpdate is 1 / 2 = 0.5 s, proneLength is 11
    /// - 2 = 9 and specialAbilityRandomChance 10 - 2 = 8. The int casts truncate, so aggressiveness
    /// 2.7 gives proneLikeliness 2. maxSteeringAngleBeforeMovement is clamped to 0 to 90 degrees.
    /// </summary>
    private void SetDifficultySettings(GameObject bot)
    {
        vThirdPersonController cc = bot.GetComponent<vThirdPersonController>();
        BasicBotController botController = bot.GetComponent<BasicBotController>();

        cc.damageMultiplier = botContainer.damageMultiplier;

        if (cc.Team == 0)
        {
            botController.aimAccuracy = botController.aimAccuracy * 10.0f / botContainer.team0AccuracyMultiplier;  // accuracy
            botController.stoppingPercentageForShooting = botController.stoppingPercentageForShooting / this.botContainer.team0AggressivenessMultipler; // firing range
            // For any nonzero sight multiplier m, m / (m / 3) equals 3, so the radius grows by 3
            // times the extra multiplier times the crowd-based vision multiplier. Example: 40 bots
            // give 0.75, so 3 * 0.75 = 2.25 times the extra multiplier.
            botController.detectRadius *= (this.botContainer.team0SightDistanceMultiplier / (this.botContainer.team0SightDistanceMultiplier / 3.0f)) * this.botContainer.botDetectRangeExtraMultiplier * DetermineVisionMultiplier(cc.Team);
            botController.shootRange *= (this.botContainer.team0SightDistanceMultiplier / (this.botContainer.team0SightDistanceMultiplier / 3.0f)) * this.botContainer.botShootRangeExtraMultiplier * DetermineVisionMultiplier(cc.Team);
            botController.targetUpdateDelay = botController.targetUpdateDelay / this.botContainer.team0AggressivenessMultipler;
            botController.maxSteeringAngleBeforeMovement = botController.maxSteeringAngleBeforeMovement * this.botContainer.team0AggressivenessMultipler;
            botController.maxSteeringAngleBeforeMovement = Mathf.Clamp(botController.maxSteeringAngleBeforeMovement, 0.0f, 90.0f);
            botController.rotationSpeed = this.botContainer.team0AggressivenessMultipler;
            botController.proneLength = 11.0f - this.botContainer.team0AggressivenessMultipler;
            botController.proneLikeliness = (int)this.botContainer.team0AggressivenessMultipler;
            botController.fallBackChance = (int)this.botContainer.team0AggressivenessMultipler;
            botController.alertAlliesToEnemyRadius = this.botContainer.team0AggressivenessMultipler * 2;
            botController.specialAbilityRandomChance = 10 - (int)this.botContainer.team0AggressivenessMultipler;
            botController.viewConeAngle = DetermineViewConeAngle(0);
            botController.numberOfFramesBetweenRayCasts = DetermineNumberOfFramesBetweenRayCasts(0);
            botController.timeDelayForAIUpdate = 1.0f / this.botContainer.team0AggressivenessMultipler;
			// shootingWaitDelay is multiplied, not replaced, by a factor taken from the total bot
			// count.
			botController.shootingWaitDelay *= DetermineShootingWaitDelay(0);
        }

        if (cc.Team == 1)
        {
            botController.aimAccuracy = botController.aimAccuracy * 10.0f / botContainer.team1AccuracyMultiplier;  // accuracy
            botController.stoppingPercentageForShooting = botController.stoppingPercentageForShooting / this.botContainer.team1AggressivenessMultipler; // firing range
            botController.detectRadius *= (this.botContainer.team1SightDistanceMultiplier / (this.botContainer.team1SightDistanceMultiplier / 3.0f)) * this.botContainer.botDetectRangeExtraMultiplier * DetermineVisionMultiplier(cc.Team);
            botController.shootRange *= (this.botContainer.team1SightDistanceMultiplier / (this.botContainer.team1SightDistanceMultiplier / 3.0f)) * this.botContainer.botShootRangeExtraMultiplier * DetermineVisionMultiplier(cc.Team);
            botController.targetUpdateDelay = botController.targetUpdateDelay / this.botContainer.team1AggressivenessMultipler;
            botController.maxSteeringAngleBeforeMovement = botController.maxSteeringAngleBeforeMovement * this.botContainer.team1AggressivenessMultipler;
            botController.maxSteeringAngleBeforeMovement = Mathf.Clamp(botController.maxSteeringAngleBeforeMovement, 0.0f, 90.0f);
            botController.rotationSpeed = this.botContainer.team1AggressivenessMultipler;
            botController.proneLength = 11.0f - this.botContainer.team1AggressivenessMultipler;
            botController.proneLikeliness = (int)this.botContainer.team1AggressivenessMultipler;
            botController.fallBackChance = (int)this.botContainer.team1AggressivenessMultipler;
            botController.alertAlliesToEnemyRadius = this.botContainer.team1AggressivenessMultipler * 2;
            botController.specialAbilityRandomChance = 10 - (int)this.botContainer.team1AggressivenessMultipler;
            botController.viewConeAngle = DetermineViewConeAngle(1);
            botController.numberOfFramesBetweenRayCasts = DetermineNumberOfFramesBetweenRayCasts(1);
            botController.timeDelayForAIUpdate = 1.0f / this.botContainer.team1AggressivenessMultipler;
			botController.shootingWaitDelay *= DetermineShootingWaitDelay(1);
		}


    }

    /// <summary>
    /// The factor depends only on the total bot count. The checks run from largest to smallest
    /// bound and each later match overwrites the earlier one, so the tightest bound wins. Example:
    /// 100 bots pass under 300 (10), at most 256 (8) and at most 128 (4) but not at most 64, giving
    /// 4. 300 or more keeps 16; 32 or fewer gives 1.
    /// </summary>
    private float DetermineShootingWaitDelay(int team)
    {
        float aggressiveness = team == 0 ? this.botContainer.team0AggressivenessMultipler : this.botContainer.team1AccuracyMultiplier;
        int totalPlayers = this.botContainer.team0BotCount + this.botContainer.team1BotCount;

        float shootingWaitTime = 16;

        if (totalPlayers < 300)
        {
            shootingWaitTime = 10.0f;
        }

        if (totalPlayers <= 256)
        {
            shootingWaitTime = 8.0f;
        }

        if (totalPlayers <= 128)
        {
            shootingWaitTime = 4.0f;
        }

        if (totalPlayers <= 64)
        {
            shootingWaitTime = 2.0f;
        }

        if (totalPlayers <= 32)
        {
            shootingWaitTime = 1.0f;
        }

        return shootingWaitTime;
    }

    /// <summary>
    /// Maps aggressiveness to a delay in 0.05-second steps: 1 or less gives 0.5, and each further
    /// band of 1 takes 0.05 off, down to 0.05 above 9 up to 10. Example: 3.5 falls in the 3 to 4
    /// band and gives 0.35. Above 10 keeps the initial 0.1.
    /// </summary>
    private float DetermineTimeDelayForAIUpdate(int team)
    {
        float aggressiveness = team == 0 ? this.botContainer.team0AggressivenessMultipler : this.botContainer.team1AggressivenessMultipler;

        float timeDelayForUpdate = 0.1f;

        if (aggressiveness <= 1.0f)
        {
            timeDelayForUpdate = 0.5f;
        }

        if (aggressiveness > 1.0f && aggressiveness <= 2.0f)
        {
            timeDelayForUpdate = 0.45f;
        }

        if (aggressiveness > 2.0f && aggressiveness <= 3.0f)
        {
            timeDelayForUpdate = 0.4f;
        }

        if (aggressiveness > 3.0f && aggressiveness <= 4.0f)
        {
            timeDelayForUpdate = 0.35f;
        }

        if (aggressiveness > 4.0f && aggressiveness <= 5.0f)
        {
            timeDelayForUpdate = 0.3f;
        }

        if (aggressiveness > 5.0f && aggressiveness <= 6.0f)
        {
            timeDelayForUpdate = 0.25f;
        }

        if (aggressiveness > 6.0f && aggressiveness <= 7.0f)
        {
            timeDelayForUpdate = 0.2f;
        }

        if (aggressiveness > 7.0f && aggressiveness <= 8.0f)
        {
            timeDelayForUpdate = 0.15f;
        }

        if (aggressiveness > 8.0f && aggressiveness <= 9.0f)
        {
            timeDelayForUpdate = 0.1f;
        }

        if (aggressiveness > 9.0f && aggressiveness <= 10.0f)
        {
            timeDelayForUpdate = 0.05f;
        }

        return timeDelayForUpdate;
    }

    private int DetermineNumberOfFramesBetweenRayCasts(int team)
    {
        return 1;
    }

    /// <summary>
    /// Shrinks bot vision as the match grows: 32 bots or fewer give 0.9, 33 to 64 give 0.75, 65 to
    /// 75 give 0.5, 76 to 100 give 0.45 and more than 100 give 0.4.
    /// </summary>
    private float DetermineVisionMultiplier(int team)
    {
        float multiplier = 1.0f;

        int totalBotCount = this.botContainer.team0BotCount + this.botContainer.team1BotCount;

        if(totalBotCount <= 32)
        {
            multiplier = 0.9f;
        }

        if(totalBotCount > 32 && totalBotCount <= 64)
        {
            multiplier = 0.75f;
        }

        if(totalBotCount > 64 && totalBotCount <= 75)
        {
            multiplier = 0.5f;
        }

        if (totalBotCount > 75 && totalBotCount <= 100)
        {
            multiplier = 0.45f;
        }

        if(totalBotCount > 100)
        {
            multiplier = 0.4f;
        }

        return multiplier;
    }

    /// <summary>
    /// Widens the view cone with the team's sight multiplier: 1 or less gives 50 degrees, then 55,
    /// 60, 65, 70, 80, 90, 100 and 120 for each following band of 1, and 180 above 9 up to 10.
    /// Example: 2.5 gives 60. Above 10 it falls back to the initial 40.
    /// </summary>
    private float DetermineViewConeAngle(int team)
    {
        float sightDistance = team == 0 ? this.botContainer.team0SightDistanceMultiplier : this.botContainer.team1SightDistanceMultiplier;

        float viewAngle = 40.0f;

        if (sightDistance <= 1.0f)
        {
            viewAngle = 50.0f;
        }

        if (sightDistance > 1.0f && sightDistance <= 2.0f)
        {
            viewAngle = 55.0f;
        }

        if (sightDistance > 2.0f && sightDistance <= 3.0f)
        {
            viewAngle = 60.0f;
        }

        if (sightDistance > 3.0f && sightDistance <= 4.0f)
        {
            viewAngle = 65.0f;
        }

        if (sightDistance > 4.0f && sightDistance <= 5.0f)
        {
            viewAngle = 70.0f;
        }

        if (sightDistance > 5.0f && sightDistance <= 6.0f)
        {
            viewAngle = 80.0f;
        }

        if (sightDistance > 6.0f && sightDistance <= 7.0f)
        {
            viewAngle = 90.0f;
        }

        if (sightDistance > 7.0f && sightDistance <= 8.0f)
        {
            viewAngle = 100.0f;
        }

        if (sightDistance > 8.0f && sightDistance <= 9.0f)
        {
            viewAngle = 120.0f;
        }

        if (sightDistance > 9.0f && sightDistance <= 10.0f)
        {
            viewAngle = 180.0f;
        }

        return viewAngle;
    }

    public bool GetIsPlayerFirstSpawn()
    {
        return this.botContainer.isFirstPlayerSpawn;
    }

    /// <summary>
    /// The first-spawn flag lives on the container; SpawnPlayerUsingRespawnUI clears it after the
    /// player's first spawn.
    /// </summary>
    public void SetIsPlayerFirstSpawn(bool value)
    {
        this.botContainer.isFirstPlayerSpawn = value;
    }

    public BotContainerController GetBotContainerController()
    {
        return this.botContainer;
    }

    /// <summary>
    /// Explicit interface implementation that exposes the internal AdjustTicketCount to callers
    /// holding a GameModeStrategy.
    /// </summary>
    void GameModeStrategy.AdjustTicketCount(int ticketsGainedOnCapture, OwnerEnum.Owner owner)
    {
        AdjustTicketCount(ticketsGainedOnCapture, owner);
    }

    /// <summary>
    /// Registers a respawned player in order: store it as the container's player, rebuild both
    /// teams' target lists, which clears any earlier player from them, add the new player to the
    /// enemy bots' targets, link its stats with the saved playerStats and clear the first-spawn
    /// flag. Adding the player before the rebuild would lose it again.
    /// </summary>
    public void SpawnPlayerUsingRespawnUI(BasicRespawnUI basicRespawnUI)
    {
        this.AddPlayerToTeamList(basicRespawnUI.newPlayer.GetComponent<vThirdPersonController>());

        this.PopulateTeam0Targets();
        this.PopulateTeam1Targets();

        this.AddPlayerToEnemyTargetList(basicRespawnUI.newPlayer.GetComponent<vThirdPersonController>(), basicRespawnUI.previousPlayer);

        this.CopyPlayerStats(basicRespawnUI.newPlayer);

        this.SetIsPlayerFirstSpawn(false);
    }

    /// <summary>
    /// Collects stats for all non-null bots of both teams plus one player entry: the saved
    /// playerStats when there is no player or it is dead, otherwise the live player's stats. The
    /// list is sorted by kills, highest first, and turned into parallel kills, deaths and names
    /// string lists that replace the stored scoreboard.
    /// </summary>
    public void GenerateScoreBoard()
    {
        var generatedScoreBoard = new ScoreBoardPrimitiveContainer();
        var currentStatsInBattle = new List<BasicBotStats>();
        var allBots = new List<vThirdPersonController>();

        allBots.AddRange(this.botContainer.team0Bots);
        allBots.AddRange(this.botContainer.team1Bots);

        foreach(vThirdPersonController tempBot in allBots)
        {
            if(tempBot != null)
            {
                currentStatsInBattle.Add(tempBot.GetComponent<BasicBotStats>());
            }
        }

        if(this.botContainer.player == null || (this.botContainer.player != null && this.botContainer.player.isDead))
        {
            currentStatsInBattle.Add(this.botContainer.playerStats);
        }
        else
        {
            currentStatsInBattle.Add(this.botContainer.player.GetComponent<BasicBotStats>());
        }

        // sort in descending order
        for (int i = 0; i < currentStatsInBattle.Count; i++)
        {
            for (int j = i; j < currentStatsInBattle.Count; j++)
            {
                // Each position i takes the highest kill count from i onward by swapping whenever
                // a later entry has more. Example: kills 2, 5, 3 become 5, 2, 3 at i = 0, then 5,
                // 3, 2 at i = 1.
                if(currentStatsInBattle[i].kills < currentStatsInBattle[j].kills)
                {
                    var temp = currentStatsInBattle[i];
                    currentStatsInBattle[i] = currentStatsInBattle[j];
                    currentStatsInBattle[j] = temp;
                }
            }
        }

        foreach (BasicBotStats stats in currentStatsInBattle)
        {
            generatedScoreBoard.kills.Add(stats.kills.ToString());
            generatedScoreBoard.deaths.Add(stats.deaths.ToString());
            generatedScoreBoard.names.Add(stats.displayName);
        }

        this.scoreboardPrimitiveContainer = generatedScoreBoard;
    }

    public ScoreBoardPrimitiveContainer GetScoreBoardPrimitiveContainer()
    {
        return this.scoreboardPrimitiveContainer;
    }

    /// <summary>
    /// Must run before StartGameMode: only this sets objectiveContainer, which the reversal, the
    /// objective lists and the player UI read. The field is null when the scene has none.
    /// </summary>
    public void InitializeObjectiveContainerIfAny()
    {
        this.objectiveContainer = FindObjectOfType<ObjectiveContainer>();
    }

    private void HandleReverseModeObjectives()
    {
        // Objective owners are not reversed when the prefs override is set in the editor, where
        // LoadSettings keeps the container's reverseTeams; a built game reads it from the prefs.
        if(this.botContainer.isTraining || (this.botContainer.ignorePlayerPrefsOverride && Application.isEditor))
        {
            return;
        }

        if (this.botContainer.reverseTeams)
        {
            // Runs before InitializeObjectiveLists in StartGameMode, so the owner lists are built
            // from the reversed owners.
            this.objectiveContainer.ReverseAllObjectiveOwners();
        }
    }

    public ObjectiveContainer GetObjectiveContainerDefaultNull()
    {
        // Unity's overloaded == treats a destroyed container as null, so callers get a real null
        // instead of a destroyed object.
        return this.objectiveContainer == null ? null : this.objectiveContainer;
    }

    /// <summary>
    /// Same rule as in GenerateScoreBoard: with no living player, the saved playerStats serve as
    /// the player's record.
    /// </summary>
    private BasicBotStats GetCurrentPlayerStats()
    {
        if(this.botContainer.player == null || this.botContainer.player.isDead)
        {
            return this.botContainer.playerStats;
        }
        
        return this.botContainer.player.GetComponent<BasicBotStats>();
    }
}
