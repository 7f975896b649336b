using UnityEngine;

namespace RenveVex.KTP
{
	/// <summary>
	/// The 'Camera_Pivot' of a multiplayer tank. Its camera is the view of the local player's tank
	/// only; while the turret is locked on, the pivot turns to look at the aimed point.
	/// </summary>
	public class UNET_Camera_Rotate_CS : MonoBehaviour
	{
		[Tooltip ("Rate of turning to the target. (Per Second)")]
		public float lookRate = 5.0f;

		public void Look_At_Target (Vector3 targetPos)
		{ // Called from 'UNET_Turret_Control'.
			Vector3 direction = targetPos - transform.position;
			if (direction.sqrMagnitude > 0.01f) {
				transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation (direction), lookRate * Time.fixedDeltaTime);
			}
		}

		void Get_ID_Script (UNET_ID_Control_CS tempScript)
		{ // Called from 'UNET_ID_Control'.
			Camera thisCamera = GetComponentInChildren<Camera> ();
			if (thisCamera) {
				thisCamera.enabled = tempScript.isLocalPlayer;
			}
		}
	}
}
