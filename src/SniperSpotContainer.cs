using System.Collections.Generic;
using UnityEngine;

public class SniperSpotContainer : MonoBehaviour
{
    //initialized as empty and populated with sniper spots from corresponding parents
    internal List<SniperSpot> team0SniperSpots = new List<SniperSpot>();
    internal List<SniperSpot> team1SniperSpots = new List<SniperSpot>();

    /// <summary>
    /// Filling in Awake makes the lists ready before sniper bots read them in Start.
    /// </summary>
    private void Awake()
    {
        InitializeSniperSpots();
    }

    //iterate over all children and place in appropriate teams
    private void InitializeSniperSpots()
    {
        // Only direct children are scanned. Deeper spots, or spots with a team other than 0 or 1,
        // are left out.
        for (int i = 0; i < transform.childCount; i++)
        {
            SniperSpot sniperSpot = gameObject.transform.GetChild(i).gameObject.GetComponent<SniperSpot>();
            if (sniperSpot != null)
            {
                if (sniperSpot.team == 0)
                {
                    team0SniperSpots.Add(sniperSpot);
                }
                if (sniperSpot.team == 1)
                {
                    team1SniperSpots.Add(sniperSpot);
                }
            }
        }
    }

    //swap both lists
    public void ReverseSniperSpotTeams()
    {
        // Swaps the list references. A bot that already took its list in Start keeps the old
        // team's spots.
        List<SniperSpot> tempSniperSpotsTeam0 = team0SniperSpots;
        team0SniperSpots = team1SniperSpots;
        team1SniperSpots = tempSniperSpotsTeam0;
    }
}
