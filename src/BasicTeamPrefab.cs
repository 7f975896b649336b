/*
 * Inspector-set data for one team: its id, owner, name, icon, tank and artillery lists and a
 * prefab list.
 */
using System.Collections.Generic;
using UnityEngine;
using static OwnerEnum;

public class BasicTeamPrefab : MonoBehaviour
{

    public int teamId;
    public Owner teamOwner;
    public string teamName;
    public Sprite teamIcon;
    public TankList tankList;
    public ArtilleryList artilleryList;
    public List<GameObject> teamPrefabs = new List<GameObject>();

}
