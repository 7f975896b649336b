/*
 * Holds a tank's networked identity and control values as SyncVars, registers the tank with the
 * scene's game controller at start and hands itself to child components through a broadcast.
 * Commands from the owning client write the wheel, turret and cannon values and spawn bullets on
 * the server. The server copies the AI action type every frame. On destruction the tank leaves the
 * controller's lists and, on the server only, reports its kill count.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;



namespace RenveVex.KTP
{

	public class UNET_ID_Control_CS : NetworkBehaviour
	{
		// Set the tags of in-game objects.

		[Range (0, 1)]
		[Header ("ID settings")]
		[Tooltip ("Relationship (0 = Friend, 1 = Enemy)")]
		[SyncVar]
		public int relationship;

		/// <summary>
		/// Passed to Update_KillCount when this tank is destroyed on the server.
		/// </summary>
		[Tooltip ("Kill-Count for this tank.")]
		[SyncVar]
		public int killCount = 1;

		/// <summary>
		/// Looked up with GameObject.Find in Set_PosMarker. An empty string makes Start skip the
		/// marker entirely.
		/// </summary>
		[Tooltip ("Name of the Canvas used for Position Marker.")]
		public string canvasName = "Canvas_Images";		// In General Can be " Main Camera > Canvas_Images".

		[Tooltip ("Prefab of Position Marker.")]
		public GameObject markerPrefab;


		[HideInInspector]
		public UNET_Game_Controller_CS controllerScript;	// "UNET_Game_Controller_CS" is attached to "GameController".
		/// <summary>
		/// Start, Update, Set_PosMarker and Destroy all read this without a null check, so it must
		/// be assigned before Start runs.
		/// </summary>
		[HideInInspector]
		public UNET_TankProp storedTankProp;
		/// <summary>
		/// May stay null. Destroy then skips the score, and bullets receive a null spawner.
		/// </summary>
		[HideInInspector]
		public UNET_Spawner_CS spawnerScript;
		/// <summary>
		/// Set only when a marker was created. Destroy checks it before removing the marker.
		/// </summary>
		UNET_PosMarker_Control_CS markerScript;

		// AI Settings.
		[HideInInspector]
		[SyncVar]
		public int aiActionType = 2;		// <- "UNET_AI_Input_Control_CS" refers and stores this.
		[HideInInspector]
		[SyncVar]
		public float maxSpeed = 7.0f;
		/// <summary>
		/// Copied onto every bullet spawned by CmdFire.
		/// </summary>
		[HideInInspector]
		[SyncVar]
		public float attackForce = 100;		// <- "UNET_Fire_Spawn_CS" refers this.
		[HideInInspector]
		[SyncVar]
		public float bulletVelocity = 250;

		// Optional.
		[HideInInspector]
		public UNET_Fire_Control_CS fireControlScript;	// "UNET_Fire_Control_CS" is attached to rigidbody of the tank.
		[HideInInspector]
		public UNET_Fire_Spawn_CS fireScript;			// "UNET_Fire_Spawn_CS" will be attached to the "FireObj".

		// Set the ways to control each tank by players.
		[HideInInspector]
		[SyncVar]
		public float wheelLeftRate;
		/// <summary>
		/// Written on the server by CmdSync_Wheel_Rate, then propagated to every client as a
		/// SyncVar.
		/// </summary>
		[HideInInspector]
		[SyncVar]
		public float wheelRightRate;
		[HideInInspector]
		[SyncVar]
		public float turretAng;
		[HideInInspector]
		[SyncVar]
		public float cannonAng;
		[HideInInspector]
		[SyncVar]
		public float reloadTime = 4;
		[HideInInspector]
		[SyncVar]
		public float recoilForce = 5000;




		void Start ()
		{
			// Finds the first object tagged GameController. Without one, controllerScript stays
			// null.
			GameObject gameControllerObject = GameObject.FindGameObjectWithTag ("GameController");
			if (gameControllerObject) {
				controllerScript = gameControllerObject.GetComponent<UNET_Game_Controller_CS> ();
			}
			if (controllerScript) {
				controllerScript.Receive_ID (this);
			} else {
				Debug.LogError ("There is no 'Game_Controller' in the scene.");
			}
			// Calls Get_ID_Script on every component of this object and its children.
			// DontRequireReceiver means no error is raised where no component implements it.
			BroadcastMessage ("Get_ID_Script", this, SendMessageOptions.DontRequireReceiver);

			// Set the back-up actionType.
			if (storedTankProp.aiScript == null) {
				// Update copies the AI's action type only when an AI script exists, so without one
				// the value stays 2. The marker's default case draws 2 fully opaque.
				aiActionType = 2;
			}

			// Create the Position Marker.
			if (markerPrefab && !string.IsNullOrEmpty (canvasName)) {
				Set_PosMarker ();
			}
		}



		void Update ()
		{
			// Store the AI Action type.
			if (isServer) {
				// Only the server writes this value, and the SyncVar carries it to clients.
				if (storedTankProp.aiScript)
					aiActionType = storedTankProp.aiScript.actionType;
			}
		}



		void Set_PosMarker ()
		{
			GameObject canvasObject = GameObject.Find (canvasName);
			if (canvasObject == null) {
				Debug.LogWarning ("Canvas for Position Marker cannot be found.");
				return;
			}
			// Parenting to the canvas makes the marker render as UI. The next line forces its
			// scale to one relative to the canvas.
			GameObject markerObject = Instantiate (markerPrefab, Vector3.zero, Quaternion.identity, canvasObject.transform);
			markerObject.transform.localScale = Vector3.one;
			markerScript = markerObject.GetComponent <UNET_PosMarker_Control_CS> ();
			// Setup.
			markerScript.idScript = this;
			// The marker follows the tank body and destroys itself once that transform is gone.
			markerScript.targetTransform = storedTankProp.bodyTransform;
			markerScript.canvasScaler = canvasObject.GetComponent<UnityEngine.UI.CanvasScaler> ();
		}



		/// <summary>
		/// OnDestroy() is Unity's standard event function. To prevent a fuction of OnDestory() being used in "onDestory" of animation clip, the word of "Destroy" starts with capital.
		/// </summary>
		void Destroy ()
		{
			gameObject.tag = "Finish";		// Stop targeted by enemy's AI.
			if (markerScript)
				Destroy (markerScript.gameObject);

			// Count up "scoreKilled" of "Spawner" script.
			if (spawnerScript) {
				spawnerScript.scoreKilled ++;
			}
			// Every peer removes the tank from its own local list.
			switch (relationship) {
			case 0:		// Friend.
					controllerScript.friendList.Remove (storedTankProp);
				break;
			case 1:		// Enemy.
					controllerScript.enemyList.Remove (storedTankProp);
				break;
			}
			// The kill count is reported only on the server, so it is counted once rather than
			// once per peer.
			if (isServer) {
				switch (relationship) {
				case 0:		// Friend.
					controllerScript.Update_KillCount (true, killCount);
					break;
				case 1:		// Enemy.
					controllerScript.Update_KillCount (false, killCount);
					break;
				}
			}
		}



		/// <summary>
		/// Called by "Fire" script.
		/// </summary>
		[Command]
		public void CmdFire (Vector3 position, Quaternion rotation, Vector3 velocity)
		{
			// As a Command, this runs only on the server.
			GameObject projectileObject = Instantiate (fireScript.bulletPrefab, position, rotation);
			UNET_Bullet_Nav_CS bulletNavScript = projectileObject.GetComponent <UNET_Bullet_Nav_CS> ();
			bulletNavScript.attackForce = attackForce;
			bulletNavScript.spawnerScript = spawnerScript;
			StartCoroutine (Spawn_Bullet (projectileObject, velocity));

			// Runs Fire_Linkage on every client, including the one that fired.
			RpcFire_Linkage ();
		}



		/// <summary>
		/// Wait for 1 frame.
		/// </summary>
		IEnumerator Spawn_Bullet (GameObject bulletObject, Vector3 velocity)
		{
			// Waits for the next physics step before setting the velocity and spawning the bullet.
			yield return new WaitForFixedUpdate ();
			bulletObject.GetComponent<Rigidbody> ().velocity = velocity;
			NetworkServer.Spawn (bulletObject);		// Must be fired with the delay by 1 frame.
		}



		/// <summary>
		/// Calls "Fire_Linkage" in "UNET_Fire_Control_CS.cs" on the clients.
		/// </summary>
		[ClientRpc]
		void RpcFire_Linkage ()
		{
			fireControlScript.Fire_Linkage ();
		}



		/// <summary>
		/// Called by "UNET_Drive_Control_CS.cs".
		/// </summary>
		[Command]
		public void CmdSync_Wheel_Rate (float leftRate, float rightRate)
		{
			// Server-side writes; the SyncVars then carry the values to all clients, which read
			// them.
			wheelLeftRate = leftRate;
			wheelRightRate = rightRate;
		}

		/// <summary>
		/// Called by "UNET_Aiming_Control_CS.cs".
		/// </summary>
		[Command]
		public void CmdSync_Turret_Rotation (float tempAng)
		{
			turretAng = tempAng;
		}

		/// <summary>
		/// Called by "UNET_Aiming_Control_CS.cs".
		/// </summary>
		[Command]
		public void CmdSync_Cannon_Rotation (float tempAng)
		{
			cannonAng = tempAng;
		}
	}
}
