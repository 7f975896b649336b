/*
 * Marks a team's sniping position; its mesh is hidden once play starts.
 */
using UnityEngine;

public class SniperSpot : MonoBehaviour
{
    [Range(0, 1)]
    [Tooltip("Team for the sniping spot")]
    public int team;

    private void Start()
    {
        gameObject.GetComponent<MeshRenderer>().enabled = false;
    }
}
