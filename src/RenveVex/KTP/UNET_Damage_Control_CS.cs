using UnityEngine;
using UnityEngine.Networking;

namespace RenveVex.KTP
{
	/// <summary>
	/// Hit points of a multiplayer tank, on its root next to UNET_ID_Control_CS. Shells damage it on
	/// the server; when the durability reaches 0 the tank is destroyed once: the message "Destroy"
	/// goes to every script of the tank, which UNET_ID_Control_CS counts.
	/// </summary>
	public class UNET_Damage_Control_CS : NetworkBehaviour
	{
		[Tooltip ("Durability (hit points) of this tank. Set by UNET_Spawner_CS.")]
		[SyncVar]
		public float durability = 300.0f;

		/// <summary>
		/// Called by UNET_Bullet_Nav_CS. True when this damage destroyed the tank.
		/// </summary>
		public bool Get_Damage (float damage)
		{
			if (durability <= 0) {
				return false;
			}
			durability -= damage;
			if (durability > 0) {
				return false;
			}
			durability = 0;
			BroadcastMessage ("Destroy", null, SendMessageOptions.DontRequireReceiver);
			return true;
		}
	}
}
