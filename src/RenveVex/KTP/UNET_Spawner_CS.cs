using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace RenveVex.KTP
{
	/// <summary>
	/// A tank spawner of the kit's multiplayer scene, under the NetworkStartPosition, working on the
	/// server. An AI spawner spawns its tank by itself; a player spawner waits until UNET_Player_CS
	/// gives it a player's connection, and its tank becomes that player's. The tank gets this
	/// spawner's side and settings; after it is destroyed a new one replaces the wreck, as often as
	/// respawnTimes allows. UNET_Game_Controller_CS disables all spawners when the game ends.
	/// </summary>
	public class UNET_Spawner_CS : MonoBehaviour
	{
		[Header ("Spawner settings")]
		[Tooltip ("Prefab of the tank.")]
		public GameObject tankPrefab;
		[Tooltip ("Spawn the tank of a player, or an AI tank.")]
		public bool isPlayer;
		[Tooltip ("Relationship (0 = Friend, 1 = Enemy)")]
		[Range (0, 1)]
		public int relationship;
		[Tooltip ("Time before the first AI tank is spawned. (Sec)")]
		public float firstSpawnTime;
		[Tooltip ("Time between the destruction of a tank and the next spawn. (Sec)")]
		public float respawnInterval = 10.0f;
		[Tooltip ("How many times a new tank is spawned after one is destroyed.")]
		public int respawnTimes;
		[Tooltip ("Set 'Waypoint_Pack' in the scene for the tank's AI. (Optional)")]
		public GameObject waypointPack;

		[Header ("Tank settings")]
		public float durability = 300.0f;
		public float maxSpeed = 7.0f;
		public float attackForce = 100.0f;
		public float reloadTime = 4.0f;

		// The connection's object of the player this spawner serves. Set by UNET_Player_CS.
		[HideInInspector]
		public NetworkIdentity playerIdentity;
		// How often the tanks of this spawner were destroyed. Counted by UNET_ID_Control_CS.
		[HideInInspector]
		public int scoreKilled;
		// Tanks destroyed by the shells of this spawner's tanks. Counted by UNET_Bullet_Nav_CS.
		[HideInInspector]
		public int scoreKills;

		GameObject currentTank;
		bool isWaiting;
		int respawnedCount;

		void Start ()
		{
			if (!isPlayer) {
				StartCoroutine ("Spawn", firstSpawnTime);
			}
		}

		void Update ()
		{
			if (!isWaiting && currentTank && currentTank.tag == "Finish" && respawnedCount < respawnTimes) {
				respawnedCount++;
				StartCoroutine ("Spawn", respawnInterval);
			}
		}

		IEnumerator Spawn (float waitTime)
		{
			isWaiting = true;
			yield return new WaitForSeconds (waitTime);
			isWaiting = false;
			if (!enabled || tankPrefab == null) {
				yield break;
			}
			if (currentTank) {
				Destroy (currentTank);
			}
			currentTank = Instantiate (tankPrefab, transform.position, transform.rotation);

			// The settings are in place before the tank's UNET_ID_Control_CS registers in its Start.
			UNET_ID_Control_CS idScript = currentTank.GetComponent<UNET_ID_Control_CS> ();
			idScript.relationship = relationship;
			idScript.spawnerScript = this;
			idScript.maxSpeed = maxSpeed;
			idScript.attackForce = attackForce;
			idScript.reloadTime = reloadTime;
			UNET_Damage_Control_CS damageScript = currentTank.GetComponent<UNET_Damage_Control_CS> ();
			if (damageScript) {
				damageScript.durability = durability;
			}
			UNET_AI_Control_CS aiScript = currentTank.GetComponentInChildren<UNET_AI_Control_CS> ();
			if (aiScript && waypointPack) {
				aiScript.waypointPack = waypointPack;
			}

			if (isPlayer) {
				NetworkServer.ReplacePlayerForConnection (playerIdentity.connectionToClient, currentTank, playerIdentity.playerControllerId);
			} else {
				NetworkServer.Spawn (currentTank);
			}
		}
	}
}
