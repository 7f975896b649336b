using Invector.CharacterController;
using System.Collections;
using UnityEngine;

/// <summary>
/// A game mode as the match root drives it: BotContainerController starts one, the objectives,
/// bot stats, respawn screen and scoreboard report to it. ConquestGameMode and
/// TeamDeathMatchGameMode implement it.
/// </summary>
public interface GameModeStrategy
{
    void InitializeBotContainerController(BotContainerController botContainerController);
    void InitializeObjectiveContainerIfAny();
    void StartGameMode();
    IEnumerator UpdateGameMode();
    void LoadVisualSettings();
    void AdjustTicketCount(int ticketsGainedOnCapture, OwnerEnum.Owner owner);
    void ChangeObjectiveStatus(BasicObjective objective, OwnerEnum.Owner newOwner);
    void Team0BotKilled(GameObject bot);
    void Team1BotKilled(GameObject bot);
    bool GetIsPlayerFirstSpawn();
    void SpawnPlayerUsingRespawnUI(BasicRespawnUI basicRespawnUI);
    void GenerateScoreBoard();
    ScoreBoardPrimitiveContainer GetScoreBoardPrimitiveContainer();
    void InitializeRespawnUIHookup();
    void InitializeEndgameUIHookup();
    void InitializePlayerUIHookup();
}
