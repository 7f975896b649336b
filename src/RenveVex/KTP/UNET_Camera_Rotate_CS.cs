using UnityEngine;

namespace RenveVex.KTP
{
	/// <summary>
	/// The 'Camera_Pivot' of a multiplayer tank. Its camera is the view of the local player's tank
	/// only: the mouse turns it, with the angles kept in world space, so the view stays put while the
	/// hull turns and the free-aiming turret follows the view; while the turret is locked on, the
	/// pivot turns to look at the aimed point.
	/// </summary>
	public class UNET_Camera_Rotate_CS : MonoBehaviour
	{
		[Tooltip ("Rate of turning to the target. (Per Second)")]
		public float lookRate = 5.0f;
		[Tooltip ("Degrees turned per unit of mouse movement.")]
		public float rotationSpeed = 3.0f;
		[Tooltip ("Highest angle above the horizon. (Degree)")]
		public float upperLimit = 30.0f;
		[Tooltip ("Lowest angle under the horizon. (Degree)")]
		public float lowerLimit = 30.0f;
		bool isLocalPlayer;
		Vector3 currentAngles;

		public void Look_At_Target (Vector3 targetPos)
		{ // Called from 'UNET_Turret_Control'.
			Vector3 direction = targetPos - transform.position;
			if (direction.sqrMagnitude > 0.01f) {
				transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation (direction), lookRate * Time.fixedDeltaTime);
				Read_Angles ();
			}
		}

		void Read_Angles ()
		{
			// The pitch is kept between -180 and 180 for the limits.
			Vector3 angles = transform.eulerAngles;
			currentAngles = new Vector3 (Mathf.DeltaAngle (0.0f, angles.x), angles.y, 0.0f);
		}

		void LateUpdate ()
		{
			if (!isLocalPlayer) {
				return;
			}
			currentAngles.y += Input.GetAxis ("Mouse X") * rotationSpeed;
			// Unity's pitch is positive downwards, so moving the mouse up looks up.
			currentAngles.x = Mathf.Clamp (currentAngles.x - Input.GetAxis ("Mouse Y") * rotationSpeed, -upperLimit, lowerLimit);
			transform.rotation = Quaternion.Euler (currentAngles);
		}

		void Get_ID_Script (UNET_ID_Control_CS tempScript)
		{ // Called from 'UNET_ID_Control'.
			isLocalPlayer = tempScript.isLocalPlayer;
			Read_Angles ();
			Camera thisCamera = GetComponentInChildren<Camera> ();
			if (thisCamera) {
				thisCamera.enabled = tempScript.isLocalPlayer;
			}
		}
	}
}
