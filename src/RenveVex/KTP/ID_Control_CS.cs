/*
 * Registers a unit with the scene's Game_Controller_CS, which builds its TankProp and adds it to
 * the friend or enemy list. It then hands this script to child components through Get_ID_Script
 * and places a position marker on a named canvas. Destroy undoes the registration: it tags the
 * unit Finish, removes the marker, raises the spawner's score and reports the unit's kill points
 * to the controller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenveVex.KTP
{
	public class ID_Control_CS : MonoBehaviour 
	{
		[Header("ID settings")]
		[Tooltip("Player or NPC.")]
		public bool isPlayer = true;
		/// <summary>
		/// 0 joins friendList and counts as a friend loss, 1 joins enemyList; other values join no
		/// list and report nothing.
		/// </summary>
		[Tooltip("Relationship (0 = Friend, 1 = Enemy)")]
		[Range(0, 1)]
		public int relationship = 0; 
		[Tooltip("Kill-Count for this tank.")]
		public int killCount = 1;
		[Tooltip("Prefab of Position Marker.")]
		public GameObject markerPrefab;
        [Tooltip("Name of the Canvas used for Position Marker.")]
        public string canvasName = "Canvas_Images";

        [HideInInspector]
        public Game_Controller_CS controllerScript;
		[HideInInspector]
		public TankProp storedTankProp;
		[HideInInspector]
		public Spawner_CS spawnerScript;
		
		PosMarker_Control_CS markerScript = null;


        void Start()
        {
            // Search for 'Game_Controller'.
            GameObject controllerObj = GameObject.FindGameObjectWithTag("GameController");
            if (controllerObj)
            {
                controllerScript = controllerObj.GetComponent<Game_Controller_CS>();
            }
            if (controllerScript)
            {
                // Transfer self's ID script to the controller.
                controllerScript.Receive_ID(this);
            }
            else
            {
                Debug.LogError("There is no 'Game_Controller' in the scene.");
            }

            // Send self's ID script to the child scripts.
            BroadcastMessage("Get_ID_Script", this, SendMessageOptions.DontRequireReceiver);

            // Set position maker.
            if (markerPrefab && !string.IsNullOrEmpty(canvasName))
            {
                // Runs after Receive_ID, because the marker reads storedTankProp for its target
                // and AI.
                Set_PosMarker();
            }
        }

        void Update()
        {

        }

        // Generate Position Marker on the canvas.
        void Set_PosMarker()
        {
            GameObject canvasObject = GameObject.Find(canvasName);
            if (canvasObject == null)
            {
                Debug.LogWarning("Canvas for Position Marker cannot be found.");
                return;
            }

            // Instantiate Position Marker on the canvas.
            GameObject markerObject = Instantiate(markerPrefab, Vector3.zero, Quaternion.identity, canvasObject.transform);

            // Instantiating at a world position under the canvas can leave a compensating local
            // scale; forcing 1 sizes the marker in canvas units.
            markerObject.transform.localScale = Vector3.one;

            // Set the reference of this tank to the PosMarker_Control_CS.
            markerScript = markerObject.GetComponent<PosMarker_Control_CS>();
            markerScript.idScript = this;
            markerScript.targetTransform = storedTankProp.bodyTransform;
            markerScript.aiScript = storedTankProp.aiScript;
            markerScript.canvasScaler = canvasObject.GetComponent<CanvasScaler>();
        }

        /// <summary>
        /// The Finish tag is what the controller's target search reads to skip this unit;
        /// relationships other than 0 or 1 remove nothing and report no kill.
        /// </summary>
        void Destroy()
        {
            // Indicate that this tank is destroyed.
            gameObject.tag = "Finish";

            if (markerScript)
            {
                Destroy(markerScript.gameObject);
            }
            // Count the kill in the spawner.
            if (spawnerScript)
            {
                spawnerScript.scoreKilled += 1;
            }

            // Remove this tank from the list.
            switch (relationship)
            {
                case 0: // friend
                    controllerScript.friendList.Remove(storedTankProp);
                    controllerScript.Update_KillCount(true, killCount);
                    break;
                case 1: // enemy
                    controllerScript.enemyList.Remove(storedTankProp);
                    controllerScript.Update_KillCount(false, killCount);
                    break;
                default:
                    break;
            }
        }
	}
	
}
