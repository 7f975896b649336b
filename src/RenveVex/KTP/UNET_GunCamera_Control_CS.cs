using UnityEngine;

namespace RenveVex.KTP
{
	/// <summary>
	/// The gun sight of a multiplayer tank: a camera on the 'Gun_Camera' that looks along the
	/// barrel, drawn over the tank camera while UNET_Turret_Control_CS has it on.
	/// </summary>
	public class UNET_GunCamera_Control_CS : MonoBehaviour
	{
		Camera gunCamera;

		void Awake ()
		{
			gunCamera = GetComponent<Camera> ();
			gunCamera.enabled = false;
		}

		public void GunCam_On ()
		{ // Called from 'UNET_Turret_Control'.
			gunCamera.enabled = true;
		}

		public void GunCam_Off ()
		{ // Called from 'UNET_Turret_Control'.
			gunCamera.enabled = false;
		}
	}
}
