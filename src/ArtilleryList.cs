/*
 * Inspector-filled list of artillery prefabs; the artillery spawner picks one of them at random.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtilleryList : MonoBehaviour
{
    public List<GameObject> artilleryPrefabs = new List<GameObject>();
}
