/*
 * Spawns one AI tank at a time for a single team at this object's position and rotation. SpawnTank
 * checks the team's vehicle setting, its prefab list and the last tank's durability. It then
 * instantiates a random prefab, gives it the scene's waypoint container and the team's sight
 * setting, and disposes of the old tank. previousTank is the only state kept between calls.
 */
using System.Collections.Generic;
using Invector.CharacterController;
using UnityEngine;
using RenveVex.KTP;

public class BasicTankSpawner : MonoBehaviour {
    [HideInInspector]
    public TankWaypointsContainer waypoints;
    /// <summary>
    /// The last tank spawned here; a new one is made only when this is null or its durability has
    /// reached zero.
    /// </summary>
    protected BasicVehicle previousTank;
    public OwnerEnum.Owner team = OwnerEnum.Owner.ALLIED;

    private void Awake() {
        waypoints = FindObjectOfType<TankWaypointsContainer>();
    }

    public virtual void SpawnTank(BotContainerController botContainer) {
        if(!ValidateShouldSpawn(botContainer)) {
            return;
        }

        List<GameObject> tanksToSpawn = team == OwnerEnum.Owner.ALLIED ? botContainer.team0Prefabs.tankList.tankPrefabs : botContainer.team1Prefabs.tankList.tankPrefabs;
        if(tanksToSpawn.Count == 0) {
            return;
        }
        if (previousTank != null && previousTank.dcs.durability > 0) {
            return;
        }

        // Unity's integer Range excludes the upper bound, so with three prefabs the index is 0, 1
        // or 2.
        int index = Random.Range(0, tanksToSpawn.Count);
        GameObject tankPrefab = tanksToSpawn[index];

        GameObject spawnedTank = Instantiate(tankPrefab, transform.position, transform.rotation);
        BasicVehicle tankController = spawnedTank.GetComponentInChildren<BasicVehicle>();

        // Set Waypoints
        tankController.aiCore.GetComponent<AI_Control_CS>().waypointPack = waypoints.gameObject;

        tankController.SetPlayerControl(false);
        // The team multiplier is divided by ten, so a stored value of 15 passes 1.5.
        tankController.SetAIVision(team == OwnerEnum.Owner.ALLIED ? botContainer.team0SightDistanceMultiplier /10f :botContainer.team1SightDistanceMultiplier / 10f);

        if (previousTank != null) {
            DestroyPreviousTank(tankController);
        }

        previousTank = tankController;
    }

    protected void DestroyPreviousTank(BasicVehicle newTank) {
        float distance = Vector3.Distance(newTank.transform.position, previousTank.transform.position);
        // The vehicle's parent object is what gets destroyed, taking the vehicle with it.
        GameObject destroyThis = previousTank.gameObject.transform.parent.gameObject;

        Debug.Log("Tank to destroy distance: " + distance);
        // An old tank under 10 units from the new one is removed at once; a farther one stays for
        // 120 seconds.
        if (distance < 10) {
            Destroy(destroyThis); 
        } else {
            Destroy(destroyThis, 120f);
        }
     
    }

    private bool ValidateShouldSpawn(BotContainerController botContainer) {
        if (!botContainer.team0HasVehicles && team == OwnerEnum.Owner.ALLIED) {
            return false;
        }
        if (!botContainer.team1HasVehicles && team == OwnerEnum.Owner.AXIS) {
            return false;
        }
        return true;
    }
}
