/*
 * Resolves the two teams to use by name, preferring names saved in PlayerPrefs over the caller's
 * defaults.
 */
using Invector.CharacterController;
using System.Collections.Generic;
using UnityEngine;

public class BasicTeamPrefabsContainer : MonoBehaviour {

    public List<BasicTeamPrefab> allTeamPrefabs;

	/// <summary>
	/// Returns a two-item list, team 0 then team 1; an entry is null when no prefab has that name.
	/// </summary>
	public List<BasicTeamPrefab> GetSelectedTeams(string team0Default, string team1Default) {
        List<BasicTeamPrefab> selectedTeams = new List<BasicTeamPrefab>();

        team0Default = PlayerPrefs.GetString("selectedTeam0", team0Default);
        team1Default = PlayerPrefs.GetString("selectedTeam1", team1Default);

        BasicTeamPrefab team0 = FindTeamPrefabByName(team0Default);
        BasicTeamPrefab team1 = FindTeamPrefabByName(team1Default);

        selectedTeams.Add(team0);
        selectedTeams.Add(team1);

        return selectedTeams;
    }

    /// <summary>
    /// Linear search with an exact, case-sensitive match; the first prefab with the name wins.
    /// </summary>
    private BasicTeamPrefab FindTeamPrefabByName(string teamPrefabName) {
        foreach (BasicTeamPrefab prefab in allTeamPrefabs) {
            if (prefab.teamName == teamPrefabName) {
                return prefab;
            }
        }
        return null;
    }

}
