using System.Collections.Generic;
using Invector.CharacterController;
using UnityEngine;

//Controls the spawn of vThirdPersonControleersBots and also vThirdPersonControllerPlayers from within a match
//Decoupling game logic from player and AI classes improves the AI and player code, and enables easier development of game modes
//there is still possibly some crossing of lines, and that could be improved, but the design seems ok for now
//one important part is that you can easily generalize game mode specific logic and behaviours, annd also decouple and make existing code more generalizable with the controller
public class BotContainerController : MonoBehaviour
{
    //most menu controls that affect gameplay will get passed to this controller, which will then pass it down to the BasicPlayerUI when it is found to display things like vehicleDestroyed
    [HeaderAttribute("Override to ignore playerPrefs")]
    public bool ignorePlayerPrefsOverride = false;
    public bool isTraining = false;
    public bool reverseTeams = false;
    public bool botRenderCasings = false;


    [HeaderAttribute("Prefabs")]
    internal BasicPlayerUI playerUI;
    public BasicTeamPrefabsContainer allTeamWrappers;
    public BasicTeamPrefab team0Prefabs;
    public BasicTeamPrefab team1Prefabs;

    [HeaderAttribute("Tanks & Artillery")]
    public List<GameObject> team0TankPrefabs;
    public List<GameObject> team1TankPrefabs;
    public List<GameObject> team0ArtilleryPrefabs;
    public List<GameObject> team1ArtilleryPrefabs;
    public GameObject tankGameController;

    [HideInInspector]
    public List<GameObject> spawnPoints = new List<GameObject>();
    [HideInInspector]
    public List<BasicObjective> team0Objectives = new List<BasicObjective>();
    [HideInInspector]
    public List<BasicObjective> team1Objectives = new List<BasicObjective>();
    [HideInInspector]
    internal List<BasicObjective> neutralObjectives = new List<BasicObjective>();
    [HideInInspector]
    internal List<BasicObjective> allObjectives = new List<BasicObjective>();
    [HideInInspector]
    public float timeToNextTeam0Respawn;
    [HideInInspector]
    public float timeToNextTeam1Respawn;
    [HideInInspector]
    public float timeToNextTeam0TankRespawn;
    [HideInInspector]
    public float timeToNextTeam1TankRespawn;
    internal List<vThirdPersonController> team0Bots = new List<vThirdPersonController>();
    internal List<vThirdPersonController> team1Bots = new List<vThirdPersonController>();
    internal List<GameObject> team0TankSpawns = new List<GameObject>();
    internal List<GameObject> team1TankSpawns = new List<GameObject>();
    internal List<BasicVehicle> team0Tanks = new List<BasicVehicle>();
    internal List<BasicVehicle> team1Tanks = new List<BasicVehicle>();


    internal int deadTeam0;
    internal int deadTeam1;
    internal float timeRemaining;
    internal bool isFirstPlayerSpawn = true;

    internal BasicRespawnUI respawnUI;
    internal BasicEngameUI endgameUI;
    internal vThirdPersonController player;

    internal bool tanksFound = false;
    internal bool playerHasDied;
    internal bool gameStarted;
    internal bool gameOver;
    internal VictoryType victoryType;
    internal BasicBotStats playerStats;

    internal BodyPool bodyPool;
    internal BasicExplosion explosionPool;
    internal SniperSpotContainer sniperSpotContainer;
    internal UIRoot uiRoot;
    public GameModeStrategy gameMode;

    [HeaderAttribute("Game Settings")]
    public float spawnProtectionDelay = 5f;
    public float timeLimit = 600;
    public float bodyDecayDelay = 120;
    public float damageMultiplier = 1f;

    [HeaderAttribute("Bot Match Settings")]
    public int team0TicketCount = 100;
    public int team1TicketCount = 100;
    public int team0MaxTicketCount = 100;
    public int team1MaxTicketCount = 100;
    public float team0RespawnDelay = 30f;
    public float team1RespawnDelay = 30f;
    public float team0TankRespawnDelay = 60f;
    public float team1TankRespawnDelay = 60f;
    public int team0TicketsGainedOnCapture = 15;
    public int team1TicketsGainedOnCapture = 15;
    public int team0BotCount = 16;
    public int team1BotCount = 16;
    public bool team0UseSpecialAbility = true;
    public bool team1UseSpecialAbility = true;
    public string team0TeamName = "Allied";
    public string team1TeamName = "Axis";
    public bool team0HasVehicles = true;
    public bool team1HasVehicles = true;
    public bool team0HasArtillery = true;
    public bool team1HasArtillery = true;

    [HeaderAttribute("Bot Performance Settings")]
    public float botDetectRangeExtraMultiplier = 1f;
    public float botShootRangeExtraMultiplier = 1f;
    public bool useRagdolls = true;
    public bool friendlyFire = true;

    [HeaderAttribute("Bot Difficulty Settings")]
    public float team0AccuracyMultiplier = 1f;
    public float team0AggressivenessMultipler = 1f;
    public float team0SightDistanceMultiplier = 1f;
    public float team1AccuracyMultiplier = 1f;
    public float team1AggressivenessMultipler = 1f;
    public float team1SightDistanceMultiplier = 1f;

    internal List<vThirdPersonController> team0BotsWaitingToSpawn = new List<vThirdPersonController>();
    internal List<vThirdPersonController> team1BotsWaitingToSpawn = new List<vThirdPersonController>();

    /// <summary>
    /// The game mode is created and linked to this controller first, because every later step goes
    /// through it. Selected teams and sniper spots are set before StartGameMode runs.
    /// </summary>
    private void Awake()
    {
        // Any GameModeStrategy assigned in the inspector is replaced here by a new
        // ConquestGameMode component.
        gameMode = gameObject.AddComponent<ConquestGameMode>();
        gameMode.InitializeBotContainerController(this);
        gameMode.InitializeObjectiveContainerIfAny();
        InitializeSelectedTeams();
        InitializeSniperSpotContainer();
        gameMode.StartGameMode();
        InitializeBodyPool();
        InitializeExplosionPool();
        InitializePlayerStats();
        // The update loop runs as a coroutine on this component, so it stops if this object is
        // disabled or destroyed.
        StartCoroutine(gameMode.UpdateGameMode());
    }

    /// <summary>
    /// Training scenes and the override keep the inspector team prefabs. Otherwise GetSelectedTeams
    /// replaces them, with entry 0 for team 0 and entry 1 for team 1.
    /// </summary>
    private void InitializeSelectedTeams()
    {
        if (isTraining || ignorePlayerPrefsOverride)
        {
            return;
        }
        // The current prefab names are passed in, and the returned list must hold at least two
        // teams.
        List<BasicTeamPrefab> selectedTeams = allTeamWrappers.GetSelectedTeams(team0Prefabs.name, team1Prefabs.name);
        team0Prefabs = selectedTeams[0];
        team1Prefabs = selectedTeams[1];
    }

    //player stats for the endgame UI
    private void InitializePlayerStats()
    {
        // The player's stats component sits on this controller, not on the player object, and
        // shares this game mode.
        playerStats = gameObject.AddComponent<BasicBotStats>();
        playerStats.gameMode = gameMode;
    }

    //pool the bodies and effects for performance reasons, this should be done before any agents spawn
    private void InitializeBodyPool()
    {
        bodyPool = gameObject.AddComponent<BodyPool>();
        // The pool is given the team bot lists themselves.
        bodyPool.Initialize(team0Bots, team1Bots);
    }
    private void InitializeExplosionPool()
    {
        explosionPool = gameObject.AddComponent<BasicExplosion>();
    }
    private void InitializeSniperSpotContainer()
    {
        // Returns null when the scene has no SniperSpotContainer. Sniper bots then fall back to
        // normal bot movement.
        sniperSpotContainer = FindObjectOfType<SniperSpotContainer>();
    }

    /// <summary>
    /// The spawn points of a team's objectives, which are the objectives' children. When more bots
    /// wait than this, ConquestGameMode spawns them by index and adds spawn points.
    /// </summary>
    internal int GetTotalSpawnPointsAvailableForTeam0()
    {
        return CountSpawnPoints(team0Objectives);
    }

    internal int GetTotalSpawnPointsAvailableForTeam1()
    {
        return CountSpawnPoints(team1Objectives);
    }

    private static int CountSpawnPoints(List<BasicObjective> objectives)
    {
        int total = 0;
        foreach (BasicObjective objective in objectives)
        {
            if (objective != null)
            {
                total += objective.transform.childCount;
            }
        }
        return total;
    }
}
