/*
 * Implements GameModeStrategy for team deathmatch by configuring a shared BotContainerController,
 * leaving the capture, ticket, respawn and scoreboard hooks empty.
 * InitializeBotContainerController must be called before StartGameMode, because every step of
 * StartGameMode dereferences botContainer. StartGameMode loads match settings from PlayerPrefs,
 * enables terrain NavMeshSurfaces, wires the player, respawn and endgame UIs from the scene's
 * UIRoot, and registers each objective as neutral for both teams. It then sets gameStarted, and
 * UpdateGameMode only idles until the container reports gameOver.
 */
using UnityEngine;
using UnityEngine.AI;
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;

public class TeamDeathMatchGameMode : MonoBehaviour, GameModeStrategy
{
	private GameObject objectiveContainer;
	private BotContainerController botContainer;

	public void AdjustTicketCount(int ticketsGainedOnCapture, OwnerEnum.Owner owner)
	{
	}

	public void ChangeObjectiveStatus(BasicObjective basicObjective, OwnerEnum.Owner owner)
	{
	}

	public BotContainerController GetBotContainerController()
	{
		return botContainer;
	}

	public bool GetIsPlayerFirstSpawn()
	{
		return false;
	}

	public void InitializeBotContainerController(BotContainerController botContainerController)
	{
		botContainer = botContainerController;
	}

	public void LoadVisualSettings()
	{
		// Only a stored 1 turns casings or ragdolls on; corpse decay defaults to 120.
		botContainer.botRenderCasings = PlayerPrefs.GetInt("RenderBotCasings", 0) == 1 ? true : false;
		botContainer.bodyDecayDelay = PlayerPrefs.GetInt("CorpseDurationDelay", 120);
		botContainer.useRagdolls = PlayerPrefs.GetInt("UseRagdolls", 1) == 1 ? true : false;
	}

	public void SpawnPlayerUsingRespawnUI(BasicRespawnUI basicRespawnUI)
	{
	}

	public void StartGameMode()
	{
		// Settings are loaded before the UI and objective setup, and gameStarted is set only after
		// all steps have run.
		LoadSettings();
		TurnOnAllNavMeshses();
		InitializePlayerUIHookup();
		InitializeRespawnUIHookup();
		InitializeEndgameUIHookup();
		InitializeObjectiveLists();

		botContainer.gameStarted = true;
	}

	/// <summary>
	/// Bot deaths do not change any state in this mode.
	/// </summary>
	public void Team0BotKilled(GameObject bot)
	{
		return;
	}

	public void Team1BotKilled(GameObject bot)
	{
		return;
	}

	/// <summary>
	/// Coroutine that yields once per frame until botContainer.gameOver becomes true, with no
	/// per-frame game logic.
	/// </summary>
	public IEnumerator UpdateGameMode()
	{
		while (!botContainer.gameOver)
		{
			yield return null;
		}
	}

	private void InitializeRespawnUIHookup()
	{
		// Each UI hookup finds the scene's UIRoot with FindObjectOfType and takes a component from
		// the object it returns.
		botContainer.respawnUI = FindObjectOfType<UIRoot>().getBasicRespawnUI().GetComponent<BasicRespawnUI>();
	}

	private void InitializeEndgameUIHookup()
	{
		botContainer.endgameUI = FindObjectOfType<UIRoot>().getEndgameUI().GetComponent<BasicEngameUI>();
	}

	private void InitializePlayerUIHookup()
	{
		botContainer.playerUI = FindObjectOfType<UIRoot>().getBasicPlayerUI().GetComponent<BasicPlayerUI>();
	}

	private void TurnOnAllNavMeshses()
	{
		// Only NavMeshSurface components on the Terrain objects themselves are enabled, not those
		// on child objects or on objects that are not terrains.
		Terrain[] terrain = (Terrain[])FindObjectsOfType(typeof(Terrain));
		List<NavMeshSurface> surfaces = new List<NavMeshSurface>();

		for (int i = 0; i < terrain.Length; i++)
		{
			NavMeshSurface[] components = terrain[i].GetComponents<NavMeshSurface>();
			for (int j = 0; j < components.Length; j++)
			{
				if (components[j] != null)
				{
					components[j].enabled = true;
				}
			}
		}
	}

	private void LoadSettings()
	{
		// Returning early keeps the container's inspector values and also skips LoadVisualSettings
		// at the end of this method.
		if (botContainer.ignorePlayerPrefsOverride && Application.isEditor)
			return;
		if (botContainer.isTraining)
			return;

		// Bot counts fall back to 0, while ticket counts, delays and capture rewards fall back to
		// the Global defaults.
		botContainer.team0BotCount = PlayerPrefs.GetInt("Team0BotCount", 0);
		botContainer.team1BotCount = PlayerPrefs.GetInt("Team1BotCount", 0);
		botContainer.team0TicketCount = PlayerPrefs.GetInt("Team0TicketCount", Global.team0StartingTicketCountDefault);
		botContainer.team1TicketCount = PlayerPrefs.GetInt("Team1TicketCount", Global.team1StartingTicketCountDefault);
		botContainer.team0MaxTicketCount = PlayerPrefs.GetInt("Team0MaxTicketCount", Global.team0MaxTicketCountDefault);
		botContainer.team1MaxTicketCount = PlayerPrefs.GetInt("Team1MaxTicketCount", Global.team1MaxTicketCountDefault);
		botContainer.team0RespawnDelay = PlayerPrefs.GetInt("team0RespawnDelay", Global.team0RespawnDelayDefault);
		botContainer.team1RespawnDelay = PlayerPrefs.GetInt("team1RespawnDelay", Global.team1RespawnDelayDefault);
		// Tank respawn delays are read from the team0VehicleRespawnDelay and
		// team1VehicleRespawnDelay keys.
		botContainer.team0TankRespawnDelay = PlayerPrefs.GetInt("team0VehicleRespawnDelay", Global.team0TankRespawnDelayDefault);
		botContainer.team1TankRespawnDelay = PlayerPrefs.GetInt("team1VehicleRespawnDelay", Global.team1TankRespawnDelayDefault);
		botContainer.team0TicketsGainedOnCapture = PlayerPrefs.GetInt("team0TicketsGainedCount", Global.team0TicketsGainedOnCaptureDefault);
		botContainer.team1TicketsGainedOnCapture = PlayerPrefs.GetInt("team1TicketsGainedCount", Global.team1TicketsGainedOnCaptureDefault);
		// A stored 1 means true and any other value means false; the float multipliers default to
		// 1.
		botContainer.team0UseSpecialAbility = PlayerPrefs.GetInt("team0SpecialAbility", 1) == 1 ? true : false;
		botContainer.team1UseSpecialAbility = PlayerPrefs.GetInt("team1SpecialAbility", 1) == 1 ? true : false;
		botContainer.team0AccuracyMultiplier = PlayerPrefs.GetFloat("team0AccuracyMultiplier", 1f);
		botContainer.team0AggressivenessMultipler = PlayerPrefs.GetFloat("team0AggressivenessMultiplier", 1f);
		botContainer.team0SightDistanceMultiplier = PlayerPrefs.GetFloat("team0SightDistanceMultiplier", 1f);
		botContainer.team1AccuracyMultiplier = PlayerPrefs.GetFloat("team1AccuracyMultiplier", 1f);
		botContainer.team1AggressivenessMultipler = PlayerPrefs.GetFloat("team1AggressivenessMultiplier", 1f);
		botContainer.team1SightDistanceMultiplier = PlayerPrefs.GetFloat("team1SightDistanceMultiplier", 1f);
		botContainer.team0HasVehicles = PlayerPrefs.GetInt("team0HasVehicles", 1) == 1 ? true : false;
		botContainer.team1HasVehicles = PlayerPrefs.GetInt("team1HasVehicles", 1) == 1 ? true : false;
		botContainer.damageMultiplier = PlayerPrefs.GetFloat("damageMultiplier", 1f);
		botContainer.friendlyFire = PlayerPrefs.GetInt("friendlyFire", 1) == 1 ? true : false;

		LoadVisualSettings();
	}

	private void InitializeObjectiveLists()
	{
		for (int i = 0; i < (objectiveContainer.transform.childCount); i++)
		{
			BasicObjective objective = objectiveContainer.transform.GetChild(i).GetComponent<BasicObjective>();

			//if not training, adjust prefab tickets based on loaded settings, otherwise just use prefab value
			if (objective != null && !botContainer.isTraining)
			{
				// With reverseTeams the two rewards are passed in swapped order, e.g. team0 15 and
				// team1 20 becomes SetTicketsOnCapture(20, 15).
				if (botContainer.reverseTeams)
				{
					objective.SetTicketsOnCapture(botContainer.team1TicketsGainedOnCapture, botContainer.team0TicketsGainedOnCapture);
				}
				else
				{
					objective.SetTicketsOnCapture(botContainer.team0TicketsGainedOnCapture, botContainer.team1TicketsGainedOnCapture);
				}
			}

			if (objective != null)
			{
				// Each objective starts owned by ALL, goes into the neutral, both team and
				// all-objective lists, and gets a capture rate of 0.
				objective.owner = OwnerEnum.Owner.ALL;
				botContainer.neutralObjectives.Add(objective);
				botContainer.team0Objectives.Add(objective);
				botContainer.team1Objectives.Add(objective);
				botContainer.allObjectives.Add(objective);
				objective.captureRate = 0f;
			}
		}
	}

	public void GenerateScoreBoard()
	{
	}

	/// <summary>
	/// Returns null, so callers get no scoreboard data from this mode.
	/// </summary>
	public ScoreBoardPrimitiveContainer GetScoreBoardPrimitiveContainer()
	{
		return null;
	}

	/// <summary>
	/// These explicit interface implementations are reached only through a GameModeStrategy
	/// reference and do nothing; StartGameMode calls the private methods of the same names instead.
	/// </summary>
	void GameModeStrategy.InitializeRespawnUIHookup()
	{
	}

	void GameModeStrategy.InitializeEndgameUIHookup()
	{
	}

	void GameModeStrategy.InitializePlayerUIHookup()
	{
	}

	public void InitializeObjectiveContainerIfAny()
	{
	}

	/// <summary>
	/// This mode exposes no objective container and always returns null.
	/// </summary>
	public ObjectiveContainer GetObjectiveContainerDefaultNull()
	{
		return null;
	}
}
