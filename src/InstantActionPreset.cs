/*
 * Plain data holder for one instant-action match setup, with paired team0/team1 fields plus
 * match-wide options such as damage, accuracy and friendly fire. The presets manager turns it into
 * JSON with JsonUtility and fills a fresh instance from each saved file.
 */
using UnityEngine;


public class InstantActionPreset
{
   public string presetName;

     public string team0BotCount;
    public string team1BotCount;
    public float team0Accuracy;
    public float team1Accuracy;
    public float team0Vision;
    public float team1Vision;
    public float team0cpuTime;
    public float team1cpuTime;
    public bool team0special;
    public bool team1special;
    public bool team0Vehicles;
    public bool team1Vehicles;

    /// <summary>
    /// Redeploy, respawn and vehicle values are kept as strings, not numbers; nothing here parses
    /// them.
    /// </summary>
    public string team0MaxRedeploys;
    public string team1MaxRedeploys;

    public string team0StartingRedeploys;
    public string team1StartingRedeploys;
    
    public string team0ReploysOnCapture;
    public string team1ReploysOnCapture;

    public string team0RespawnDelay;
    public string team1RespawnDelay;

    public string team0VehicleDelay;
    public string team1VehicleDelay;

    public float team;

    public float damageMultiplier;
    public float accuracyModifier;
    public bool friendlyFire;

    public string selectedTeam0Name;
    public string selectedTeam1Name;

    public bool reverseTeams;
    public bool team0HasArtillery;
    public bool team1HasArtillery;
    
}
