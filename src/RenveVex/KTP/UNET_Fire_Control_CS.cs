using UnityEngine;

namespace RenveVex.KTP
{
	/// <summary>
	/// The main gun's trigger and reload, on the body of a multiplayer tank. The local player fires
	/// with the left mouse button; an AI tank fires on the server when its target is in sight and the
	/// turret faces it. The shot goes through UNET_Fire_Spawn_CS to the server (CmdFire), which calls
	/// Fire_Linkage back on every client: the recoil pushes the body.
	/// </summary>
	public class UNET_Fire_Control_CS : MonoBehaviour
	{
		Rigidbody bodyRigidbody;
		UNET_ID_Control_CS idScript;
		UNET_AI_Control_CS aiScript;
		UNET_Turret_Control_CS turretScript;
		bool isLoaded = true;
		float loadingCount;

		void Awake ()
		{
			bodyRigidbody = GetComponent<Rigidbody> ();
		}

		void Update ()
		{
			if (idScript == null || idScript.fireScript == null) {
				return;
			}
			if (!isLoaded) {
				loadingCount += Time.deltaTime;
				if (loadingCount < idScript.reloadTime) {
					return;
				}
				isLoaded = true;
			}
			if (aiScript) {
				if (idScript.isServer && aiScript.detectFlag && !aiScript.noAttack && turretScript && turretScript.aiFireFlag) {
					Fire ();
				}
			} else if (idScript.isLocalPlayer && Input.GetMouseButtonDown (0)) {
				Fire ();
			}
		}

		void Fire ()
		{
			isLoaded = false;
			loadingCount = 0;
			idScript.fireScript.Fire ();
		}

		public void Fire_Linkage ()
		{ // Called from 'UNET_ID_Control' on the clients.
			// The recoil force acts for one physics step, backwards at the muzzle.
			Transform fireTransform = idScript.fireScript.transform;
			bodyRigidbody.AddForceAtPosition (-fireTransform.forward * idScript.recoilForce * Time.fixedDeltaTime, fireTransform.position, ForceMode.Impulse);
		}

		void Destroy ()
		{ // Called from 'UNET_Damage_Control'.
			Destroy (this);
		}

		void Get_ID_Script (UNET_ID_Control_CS tempScript)
		{ // Called from 'UNET_ID_Control'.
			idScript = tempScript;
			idScript.fireControlScript = this;
			aiScript = idScript.storedTankProp.aiScript;
			turretScript = idScript.GetComponentInChildren<UNET_Turret_Control_CS> ();
		}
	}
}
