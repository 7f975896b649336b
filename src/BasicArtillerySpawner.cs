/*
 * Spawns an AI-driven artillery piece for this spawner's team, picking at random from that team's
 * prefab list in the bot container. A spawn happens only when the team has artillery enabled, the
 * list is not empty, and this spawner's previous piece is missing or out of durability. The new
 * piece follows this spawner's waypoints and then replaces the previous one.
 */
using Invector.CharacterController;
using RenveVex.KTP;
using UnityEngine;
using System.Collections.Generic;

public class BasicArtillerySpawner : BasicTankSpawner {

    public override void SpawnTank(BotContainerController botContainer) {
        if (!ValidateShouldSpawn(botContainer)) {
            return;
        }

        List<GameObject> artilleryList = team == OwnerEnum.Owner.ALLIED ? botContainer.team0Prefabs.artilleryList.artilleryPrefabs : botContainer.team1Prefabs.artilleryList.artilleryPrefabs;
        if (artilleryList.Count == 0) {
            return;
        }

        // A null previous piece, or one at zero durability or below, lets a new spawn through.
        if (previousTank != null && previousTank.dcs.durability > 0.0f) {
            return;
        }

        int indexToUse = Random.Range(0, artilleryList.Count);
        GameObject prefabToUse = artilleryList[indexToUse];
        BasicVehicle artillery = Instantiate(prefabToUse, transform.position, transform.rotation).GetComponentInChildren<BasicVehicle>();
        artillery.aiCore.GetComponent<AI_Control_CS>().waypointPack = waypoints.gameObject;
        artillery.SetPlayerControl(false);
        // The team's sight multiplier is scaled by a tenth, so 15 becomes 1.5.
        artillery.SetAIVision(team == OwnerEnum.Owner.ALLIED ? botContainer.team0SightDistanceMultiplier / 10.0f : botContainer.team1SightDistanceMultiplier / 10.0f);

        if (previousTank != null) {
            DestroyPreviousTank(artillery);
        }

        previousTank = artillery;
    }

    /// <summary>
    /// ALLIED checks team0HasArtillery and AXIS checks team1HasArtillery; any other team value
    /// always passes.
    /// </summary>
    private bool ValidateShouldSpawn(BotContainerController botContainer) {
        if (!botContainer.team0HasArtillery && team == OwnerEnum.Owner.ALLIED) {
            return false;
        }

        if (!botContainer.team1HasArtillery && team == OwnerEnum.Owner.AXIS) {
            return false;
        }

        return true;
    }
}
