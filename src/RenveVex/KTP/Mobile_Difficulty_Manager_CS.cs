/*
 * Scales the stats of enemy spawners once at startup, and only on Android or iPhone. On any other
 * platform the component removes itself before touching any spawner. For example, with the
 * defaults an enemy spawner's durability of 100 becomes 75, its attack force shrinks by a quarter
 * and its reload time grows by half.
 */
using UnityEngine;
using Invector.CharacterController;

namespace RenveVex.KTP
{
	public class Mobile_Difficulty_Manager_CS : MonoBehaviour
	{
		[Header ("Enemy performance settings on Mobile Devices.")]
		[Tooltip ("Multiplier for enemy's Durability.")]public float durabilityMultiplier = 0.75f; 
		[Tooltip ("Multiplier for enemy's Maximum Speed.")]public float speedMultiplier = 1.0f; 
		[Tooltip ("Multiplier for enemy's Attack Force.")]public float attackMultiplier = 0.75f; 
		[Tooltip ("Multiplier for enemy's Reloading Time.")]public float reloadMultiplier = 1.5f; 

		void Awake ()
		{
			if(Application.platform != RuntimePlatform.Android 
				&& Application.platform != RuntimePlatform.IPhonePlayer) { // Desktop.
				Destroy (this);
				return;
			}

			// Only spawners whose relationship is 1 are changed. Each multiplier is applied once
			// here, so the result depends on the values the spawners hold at this moment.
			var spawnerScripts = FindObjectsOfType<Spawner_CS>();
			for(var i = 0; i < spawnerScripts.Length; i++){ // Find all the Spawners.
				if(spawnerScripts[i].relationship == 1){ // An enemy Spawner.
					spawnerScripts[i].durability *= durabilityMultiplier; // Durability * Multiplier.
					spawnerScripts[i].maxSpeed *= speedMultiplier; // Speed * Multiplier.
					spawnerScripts[i].attackForce *= attackMultiplier; // Attack * Multiplier.
					spawnerScripts[i].reloadTime *= reloadMultiplier; // Reloading time * Multiplier.
				}
			}
		}
	}
}
