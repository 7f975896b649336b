/*
 * Turns a turret about its local Y axis toward an aim point, which comes from local keyboard and
 * mouse input, from an AI script, or, on remote copies, from an angle stored on the ID script. On
 * the local player, LateUpdate reads the input to lock onto tanks from a list or to free-aim by
 * ray casts from the mouse, and it places a screen marker over the aim point. Each successful lock
 * starts a coroutine that hands targetPos to the camera rotate script after every physics step.
 * FixedUpdate turns the server or local copy toward targetPos and publishes the angle through the
 * ID script, while other copies interpolate toward that stored angle. FixedUpdate uses idScript
 * without a null check, so Get_ID_Script must run before the first physics step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenveVex.KTP
{
	public class UNET_Turret_Control_CS : MonoBehaviour
	{

		[Tooltip ("Assign the 'Gun_Camera'.")]
		public UNET_GunCamera_Control_CS gunCameraScript;
		[Tooltip ("Assign the 'Camera_Pivot'.")]
		public UNET_Camera_Rotate_CS cameraRotateScript;
		[Header ("Turret movement settings")]
		[Tooltip ("Maximum Rotation Speed. (Degree per Second)")]
		public float rotationSpeed = 15.0f;
		[Tooltip ("Time to reach the maximum speed. (Sec)")]
		public float acceleration_Time = 0.2f;
		[Tooltip ("Angle range for slowing down. (Degree)")]
		public float bufferAngle = 5.0f;
		[Tooltip ("Sensibility for aiming in gun camera view.")]
		public float desktopAimingSensibility = 0.2f;
		[Tooltip ("Name of Image for marker.")]
		public string markerName = "Marker";
		[Tooltip ("Interpolation Rate for synchronizing.")]
		public float lerpRate = 7.0f;
		[HideInInspector]
		public bool isTracking;
		[HideInInspector]
		public bool aiFireFlag;
		int layerMask = ~((1 << 10) | (1 << 9) | (1 << 2)); // Except layers 10, 9 and 'Ignore Raycast'.
		/// <summary>
		/// Radius of the sphere swept by Cast_Ray_Sphere, so a target near the mouse can be picked
		/// without a direct hit.
		/// </summary>
		float spherecastRadius = 2;
		Transform thisTransform;
		Transform rootTransform;
		Transform targetTransform;
		/// <summary>
		/// Signed fraction of rotationSpeed, ramped toward a goal in Rotation_Control so the turret
		/// accelerates and slows down gradually.
		/// </summary>
		float speedRate;
		Image markerImage;
		/// <summary>
		/// Signed yaw in degrees from the turret's forward to the aim point, positive to the right.
		/// </summary>
		float targetAng;
		bool isFreeAiming;
		UNET_ID_Control_CS idScript;
		bool isAI;
		UNET_AI_Control_CS aiScript;
		UNET_Fire_Spawn_CS fireScript;
		/// <summary>
		/// Angle last sent by command; a client sends again only after the turret moves more than
		/// thresholdAng from it.
		/// </summary>
		float previousAng;
		Vector3 currentAngles;
		Vector3 targetPos;
		Vector3 localTargetPos;
		/// <summary>
		/// Aim offset from the target's origin along the target's own right, up and forward axes.
		/// </summary>
		Vector3 targetOffset;
		/// <summary>
		/// Mouse adjustment gathered while Space is held; its x is added to the turret's target
		/// angle.
		/// </summary>
		Vector3 adjustAng;
		Coroutine sendTargetPosCoroutine;
		const float thresholdAng = 2;

		void Awake ()
		{
			thisTransform = transform;
			rootTransform = thisTransform.root;
			// Starts from the placed rotation, so the first FixedUpdate does not snap the turret
			// to zero yaw.
			currentAngles.y = thisTransform.localEulerAngles.y;
			if (gunCameraScript == null) {
				Debug.LogWarning ("'Gun Camera Script' is not assigned.");
				gunCameraScript = GetComponentInChildren<UNET_GunCamera_Control_CS> ();
			}
			if (cameraRotateScript == null) {
				Debug.LogWarning ("'Camera Rotate Script' is not assigned.");
				cameraRotateScript = GetComponentInChildren<UNET_Camera_Rotate_CS> ();
			}
		}

		void Find_Image ()
		{
			// With no name, markerImage stays null and Marker_Control does nothing.
			if (string.IsNullOrEmpty (markerName)) {
				return;
			}
			GameObject markerObject = GameObject.Find (markerName);
			if (markerObject) {
				markerImage = markerObject.GetComponent <Image> ();
			}
			if (markerImage) {
				markerImage.enabled = false;
			} else {
				Debug.LogWarning (markerName + "Image for Marker cannot be found in the scene.");
			}
		}

		void LateUpdate ()
		{
			if (isAI) {
				return;
			}
			if (idScript && idScript.isLocalPlayer) {
				Desktop_Input ();
				Marker_Control ();
			}
		}

		void Marker_Control ()
		{
			if (markerImage == null) {
				return;
			}

			if (isTracking) {
				// WorldToScreenPoint returns the depth in z, and a negative z means the point is
				// behind the camera.
				markerImage.transform.position = Camera.main.WorldToScreenPoint (targetPos);
				if (markerImage.transform.position.z < 0) {
					markerImage.enabled = false;
				} else {
					markerImage.enabled = true;

					// Red marks a lock on a tank; white marks a free-aim point.
					if (targetTransform) {
						markerImage.color = Color.red;
					} else {
						markerImage.color = Color.white;
					}
				}
				
			} else {
				markerImage.enabled = false;
			}
		}

		void Desktop_Input ()
		{
			// The chain is exclusive, so free-aim ray casting pauses while Space is pressed, held
			// or released.
			if (Input.GetKeyDown (KeyCode.Space)) {
				gunCameraScript.GunCam_On ();

			} else if (Input.GetKey (KeyCode.Space)) {
				adjustAng.x += Input.GetAxis ("Mouse X") * desktopAimingSensibility;
				adjustAng.y += Input.GetAxis ("Mouse Y") * desktopAimingSensibility;

			} else if (Input.GetKeyUp (KeyCode.Space)) {
				gunCameraScript.GunCam_Off ();
				adjustAng = Vector3.zero;

			} else if (isFreeAiming) {
				Cast_Ray_Sphere (Input.mousePosition, false);
				
			}

			// Q (0) and E (1) step the lock to the next tank on either side, right mouse (2) locks
			// onto the tank nearest the camera's forward, middle mouse clears the lock, and R
			// toggles free aiming.
			if (Input.GetKeyDown (KeyCode.Q)) {
				Auto_Lock (0);

			} else if (Input.GetKeyDown (KeyCode.E)) {
				Auto_Lock (1);

			} else if (Input.GetMouseButtonDown (1)) {
				Auto_Lock (2);

			} else if (Input.GetMouseButtonDown (2)) {
				isTracking = false;
				isFreeAiming = false;
				targetTransform = null;

			} else if (Input.GetKeyDown (KeyCode.R)) {
				isFreeAiming = !isFreeAiming;
				isTracking = isFreeAiming;
				targetTransform = null;
			}
		}

		void Auto_Lock (int direction)
		{
			List<UNET_TankProp> enemyList;
			// Relationship 0 picks the enemy list; any other value picks the friend list.
			if(idScript.relationship == 0){
				enemyList = idScript.controllerScript.enemyList;
			}else{
				enemyList = idScript.controllerScript.friendList;
			}

			if (enemyList.Count == 0) {
				return;
			}

			float currentAng;
			// Angles are measured in camera space about its up axis, from -180 to 180 and positive
			// to the right; with no current lock, or for direction 2, the search starts from the
			// camera's forward.
			if (direction != 2 && isTracking) {
				Vector3 localPos = Camera.main.transform.InverseTransformPoint (targetPos);
				currentAng = Vector2.Angle (Vector2.up, new Vector2 (localPos.x, localPos.z)) * Mathf.Sign (localPos.x);
			} else {
				currentAng = 0;
			}

			// Tanks on the searched side compete for the smallest angle (default); tanks past the
			// other side compete for the largest (temporary), so the search wraps around. Example:
			// with a current angle of 10 and tanks at -30, 40 and 120, Q picks -30 (delta 40);
			// with no tank at -30 it wraps to 120 (delta 110).
			int lockOnDefalutTarget = 0;
			int lockOnTemporaryTarget = 0;
			float defaultAng = 180;
			float tempAng = 0;
			for (int i = 0; i < enemyList.Count; i++) {
				Transform newTransform = enemyList [i].bodyTransform;
				if (newTransform == null || newTransform.root.tag == "Finish"
				    || (targetTransform && newTransform == targetTransform)) {
					continue; // if this tank is destroyed or has been locked, go back to FOR clause.
				}
				Vector3 localPos = Camera.main.transform.InverseTransformPoint (newTransform.position);
				float dirAng = Vector2.Angle (Vector2.up, new Vector2 (localPos.x, localPos.z)) * Mathf.Sign (localPos.x);
				float deltaAng = Mathf.Abs (Mathf.DeltaAngle (dirAng, currentAng));
				// For direction 2 neither side test passes, so every tank goes to the
				// nearest-angle search.
				if ((direction == 0 && dirAng > currentAng) || (direction == 1 && dirAng < currentAng)) {
					if (deltaAng > tempAng) {
						lockOnTemporaryTarget = i;
						tempAng = deltaAng;
					}
				} else {
					if (deltaAng < defaultAng) {
						lockOnDefalutTarget = i;
						defaultAng = deltaAng;
					}
				}
			}

			// 180 and 0 are the starting values, so these tests mean a candidate was found in that
			// group.
			if (defaultAng != 180) {
				isTracking = true;
				targetTransform = enemyList [lockOnDefalutTarget].bodyTransform;
				// Aims 0.5 above the target's origin; x and z keep whatever offset was set last.
				targetOffset.y = 0.5f;
			} else if (tempAng != 0) {
				isTracking = true;
				targetTransform = enemyList [lockOnTemporaryTarget].bodyTransform;
				targetOffset.y = 0.5f;
			}

			// This is also true when no new tank was found but an earlier lock remains, and then
			// the loop is restarted.
			if (targetTransform) {
				isFreeAiming = false;
				// Each successful lock starts the loop again, so the loop of an earlier lock is
				// stopped first.
				if (sendTargetPosCoroutine != null) {
					StopCoroutine (sendTargetPosCoroutine);
				}
				sendTargetPosCoroutine = StartCoroutine ("Send_Target_Pos");
			}
		}

		/// <summary>
		/// Runs after each physics step, so it hands over the targetPos that Rotation_Control has
		/// just updated. Without tracking, the camera is pointed 100 units ahead of the turret.
		/// </summary>
		IEnumerator Send_Target_Pos ()
		{
			while (true) {
				yield return new WaitForFixedUpdate ();
				if (!isTracking) {
					targetPos = thisTransform.position + thisTransform.forward * 100;
				}
				cameraRotateScript.Look_At_Target (targetPos);
			}
		}

		void Cast_Ray_Sphere (Vector3 screenPos, bool isLockOn)
		{
			Ray ray = Camera.main.ScreenPointToRay (screenPos);
			// Takes the first hit that is neither part of this tank nor under a root tagged
			// "Finish" and whose hit transform has a Rigidbody, and locks onto it.
			RaycastHit[] hitInfoList = Physics.SphereCastAll (ray, spherecastRadius, 1000, layerMask);
			foreach (RaycastHit hitInfo in hitInfoList) {
				Transform hitTransform = hitInfo.collider.transform;
				if (hitTransform.root == rootTransform) {
					continue; // if this player tank, go back to FOR clause.
				}
				if(hitTransform.root.tag == "Finish") {
					continue; // if this tank is destoyed, go back to FOR clause.
				}
				Rigidbody hitRigidbody = hitInfo.transform.GetComponent <Rigidbody> ();
				if (hitRigidbody) {
					targetTransform = hitInfo.transform;
					targetOffset.y = 0.5f;
					return;
				}
			}

			// With no such body, the lock is cleared and a plain ray supplies a point to aim at.
			targetTransform = null;
			Cast_Ray (screenPos, isLockOn);
		}

		void Cast_Ray (Vector3 screenPos, bool isLockOn)
		{
			Ray ray = Camera.main.ScreenPointToRay (screenPos);
			RaycastHit hitInfo;
			// A hit on another object aims at the hit point; a hit on this tank stops tracking
			// only when isLockOn is set, otherwise, as with no hit, the aim falls 500 units along
			// the ray, since ScreenToWorldPoint reads z as distance from the camera.
			if (Physics.Raycast (ray, out hitInfo, 1000, layerMask)) {
				Transform hitTransform = hitInfo.collider.transform;
				if (hitTransform.root != rootTransform) {
					targetPos = hitInfo.point;
				} else if (isLockOn) {
					isTracking = false;
				} else {
					screenPos.z = 500.0f;
					targetPos = Camera.main.ScreenToWorldPoint (screenPos);
				}
			} else {
				screenPos.z = 500.0f;
				targetPos = Camera.main.ScreenToWorldPoint (screenPos);
			}
		}

		/// <summary>
		/// The offset is read in Rotation_Control: x and z in -1 to 1, y in 0 to
		/// targetAIUpperOffset.
		/// </summary>
		public void AI_Random_Offset ()
		{ // Called from 'AI_Control'.
			Vector3 newOffset;
			newOffset.x = Random.Range (-1.0f, 1.0f);
			newOffset.y = Random.Range (0, aiScript.targetAIUpperOffset);
			newOffset.z = Random.Range (-1.0f, 1.0f);
			targetOffset = newOffset;
		}

		void FixedUpdate ()
		{
			// Copies that neither own nor host this tank only follow the synced angle.
			if (!idScript.isLocalPlayer && !idScript.isServer) {
				Sync_Rotation ();
				return;
			}

			Rotation_Control ();
		}

		void Rotation_Control ()
		{
			if (isTracking) {
				if (targetTransform) {
					targetPos = targetTransform.position + targetTransform.forward * targetOffset.z
					+ targetTransform.right * targetOffset.x
					+ targetTransform.up * targetOffset.y;
					if (isAI && aiScript.targetRigidbody) {
						// Leads a moving target by its velocity times the shell's flight time; for
						// example, 5 m/s times 200 / 250 = 0.8 s puts the aim 4 units ahead.
						targetPos += aiScript.targetRigidbody.velocity * (aiScript.targetDistance / fireScript.bulletVelocity);
					}
				}
				localTargetPos = thisTransform.InverseTransformPoint (targetPos);
				targetAng = Vector2.Angle (Vector2.up, new Vector2 (localTargetPos.x, localTargetPos.z)) * Mathf.Sign (localTargetPos.x);
				targetAng += adjustAng.x;

				// The AI may fire only while the turret is within 1 degree of the aim.
				if (Mathf.Abs (targetAng) < 1.0f) {
					aiFireFlag = true;
				} else {
					aiFireFlag = false;
				}
			} else {
				// Without tracking, the turret returns to its local zero yaw.
				targetAng = Mathf.DeltaAngle (currentAngles.y, 0.0f);
			}
			if (Mathf.Abs (targetAng) > 0.01f) {
				// The goal speed is full until the remaining angle falls inside one step plus
				// bufferAngle. Example: 15 * 0.02 + 5 = 5.3, so 2.65 degrees left gives half
				// speed. Lerp clamps its t at 1.
				float newSpeedRate = Mathf.Lerp (0, 1, Mathf.Abs (targetAng) / (rotationSpeed * Time.fixedDeltaTime + bufferAngle)) * Mathf.Sign (targetAng);
				// speedRate changes by fixedDeltaTime / acceleration_Time per step, for example
				// 0.02 / 0.2 = 0.1, so it reaches full speed in 10 steps.
				speedRate = Mathf.MoveTowardsAngle (speedRate, newSpeedRate, Time.fixedDeltaTime / acceleration_Time);
				currentAngles.y += rotationSpeed * speedRate * Time.fixedDeltaTime;
				
				thisTransform.localRotation = Quaternion.Euler (currentAngles);
				
				if (idScript.isServer) {
					idScript.turretAng = currentAngles.y;
				} else if (Mathf.Abs (Mathf.DeltaAngle(previousAng, currentAngles.y)) > thresholdAng) {
					idScript.CmdSync_Turret_Rotation (currentAngles.y);
					previousAng = currentAngles.y;
				}
			}
		}

		void Sync_Rotation ()
		{
			// Covers fixedDeltaTime * lerpRate of the remaining gap per step, for example 0.02 * 7
			// = 0.14.
			currentAngles.y = Mathf.LerpAngle (currentAngles.y, idScript.turretAng, Time.fixedDeltaTime * lerpRate);
			thisTransform.localRotation = Quaternion.Euler (currentAngles);
		}

		void Destroy ()
		{ // Called from 'UNET_ID_Control'.
			// Detaches the turret and throws it upward with a 500 impulse at a randomly offset
			// point, so it tumbles away.
			thisTransform.parent = thisTransform.root;
			Rigidbody thisRigidbody = GetComponent <Rigidbody> ();
			if (thisRigidbody == null) {
				thisRigidbody = gameObject.AddComponent <Rigidbody> ();
				thisRigidbody.mass = 100;
			}
			Vector3 forceOffset = new Vector3 (Random.Range (0, 1.0f), 0, Random.Range (0, 1.0f));
			thisRigidbody.AddForceAtPosition (thisTransform.up * 500, thisTransform.position + forceOffset, ForceMode.Impulse);

			if (idScript.isLocalPlayer) {
				if (markerImage) {
					markerImage.enabled = false;
				}
				gunCameraScript.GunCam_Off ();
			}

			// Calls UnityEngine.Object.Destroy to remove only this component, which also ends its
			// coroutine.
			Destroy (this);
		}

		public void AI_Lock_On (Transform tempTransform)
		{ // Called from 'AI_Control'.
			isTracking = true;
			targetTransform = tempTransform;
		}

		public void AI_Lock_Off ()
		{ // Called from 'AI_Control'.
			isTracking = false;
			targetTransform = null;
			aiFireFlag = false;
		}

		void Get_ID_Script (UNET_ID_Control_CS tempScript)
		{ // Called from 'UNET_ID_Control'.
			idScript = tempScript;
			if (idScript.isLocalPlayer) {
				Find_Image ();
			}
			// An AI keeps no free-aim state and needs the fire script's bulletVelocity for
			// leading; a human keeps any free-aim mode already set.
			if (idScript.storedTankProp.aiScript) {
				isAI = true;
				aiScript = idScript.storedTankProp.aiScript;
				fireScript = GetComponentInChildren <UNET_Fire_Spawn_CS> ();
				isTracking = false;
			} else { // if Human player
				isTracking = isFreeAiming;
			}
		}

	}
}
