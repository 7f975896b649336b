/*
 * Component holding an inspector-assigned list of tank prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TankList : MonoBehaviour
{
    public List<GameObject> tankPrefabs = new List<GameObject>();
}
