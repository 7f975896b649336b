/*
 * Holds one map's inspector data: the scene to load, its display text and thumbnail, default team
 * prefabs, and paired team0/team1 values for bot counts, respawn and vehicle delays, tickets,
 * special abilities and vehicles. It has only public fields and no behaviour of its own.
 */
using UnityEngine;
public class SceneWrapper : MonoBehaviour
{
    public SceneField scene;
    public string mapName;
    public string description;
    public string suggestedSettings;
    public Sprite thumbnail;

    [Header("Default Teams")]
    public BasicTeamPrefab team0Default;
    public BasicTeamPrefab team1Default;
    

    [Header("Suggested Settings")]
    public int team0BotCount = 32;
    public int team1BotCount = 32;

    [Header("Delays")]
    public int team0RespawnDelay = 10;
    public int team1RespawnDelay = 10;
    public int team0VehicleDelay = 10;
    public int team1VehicleDelay = 10;

    [Header("Tickets")]
    public int team0MaxTickets = 250;
    public int team1MaxTickets = 250;
    /// <summary>
    /// Starting tickets default to 150, below the 250 maximum, and each pair starts with equal
    /// values for both teams.
    /// </summary>
    public int team0StartingTickets = 150;
    public int team1StartingTickets = 150;
    public int team0TicketsGained = 15;
    public int team1TicketsGained = 15;

    [Header("Special Abilities")]
    public bool team0SpecialAbility = true;
    public bool team1SpecialAbility = true;

    [Header("Vehicles")]
    public bool team0HasVehicles = true;
    public bool team1HasVehicles = true;
    public bool team0UseVehicles = true;
    public bool team1UseVehicles = true;
}
