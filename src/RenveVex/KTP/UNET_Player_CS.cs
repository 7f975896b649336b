/*
 * Server-only bootstrap for a connected player object. On its first server frame it hands its
 * identity to the first free player spawner under the start position, starts that spawner's Spawn
 * coroutine and removes itself; clients simply remove the component.
 */
using UnityEngine;
using UnityEngine.Networking;



namespace RenveVex.KTP
{

	public class UNET_Player_CS : NetworkBehaviour
	{
		void Update ()
		{
			if (!isServer) {
				Destroy (this);
				return;
			}

			NetworkStartPosition userSpawner = FindObjectOfType<NetworkStartPosition> ();
			UNET_Spawner_CS[] spawnerScripts = userSpawner.GetComponentsInChildren<UNET_Spawner_CS> ();
			for (int i = 0; i < spawnerScripts.Length; i++) {
				if (spawnerScripts [i].isPlayer && spawnerScripts [i].playerIdentity == null) {
					spawnerScripts [i].playerIdentity = GetComponent<NetworkIdentity> ();
					spawnerScripts [i].StartCoroutine ("Spawn", 0.0f);
					Destroy (this);
					break;
				}
			}
		}
	}
}
