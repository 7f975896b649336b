using UnityEngine;

/// <summary>
/// The marker prefab that floats over a soldier under the player's command (what
/// vThirdPersonCommandIconController copies): a mesh that the orders colour, and the node
/// controller that keeps it over the soldier.
/// </summary>
public static class SquadMarker
{
    public static GameObject Prefab()
    {
        GameObject marker = Engine.Prefab("CommandedSoldierNode");
        marker.AddComponent<MeshRenderer>();
        marker.AddComponent<CommandedSoliderNodeController>();
        return marker;
    }
}
