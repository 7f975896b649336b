using UnityEngine;

namespace RenveVex.KTP
{
	/// <summary>
	/// The muzzle ('FireObj') of a multiplayer tank: it asks the server to fire a shell from here,
	/// along its forward, at the tank's bullet velocity.
	/// </summary>
	public class UNET_Fire_Spawn_CS : MonoBehaviour
	{
		[Tooltip ("Prefab of the shell. (With UNET_Bullet_Nav_CS, a Rigidbody and a NetworkIdentity)")]
		public GameObject bulletPrefab;

		// Speed of the shell. (Meter per Second) Taken from the ID script; the AI's turret leads with it.
		[HideInInspector]
		public float bulletVelocity = 250;

		UNET_ID_Control_CS idScript;

		public void Fire ()
		{ // Called from 'UNET_Fire_Control'.
			idScript.CmdFire (transform.position, transform.rotation, transform.forward * bulletVelocity);
		}

		void Get_ID_Script (UNET_ID_Control_CS tempScript)
		{ // Called from 'UNET_ID_Control'.
			idScript = tempScript;
			idScript.fireScript = this;
			bulletVelocity = idScript.bulletVelocity;
		}
	}
}
