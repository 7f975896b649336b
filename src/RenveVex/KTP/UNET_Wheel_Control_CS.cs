/*
 * Turns keyboard input on the local player, or AI speed and turn orders on the server, into left
 * and right wheel rates that the wheel rotate scripts read. The local player snaps small rates to
 * zero and publishes them through the ID script. In FixedUpdate, only the copy that drives the
 * tank applies an automatic parking brake, locking X and Z position and Y rotation, and stops yaw
 * spin while the two rates cancel out. Update and FixedUpdate use idScript, so Get_ID_Script must
 * run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenveVex.KTP
{
	public class UNET_Wheel_Control_CS : MonoBehaviour
	{

		[Header ("Driving settings")]

		[Tooltip ("Torque added to each wheel.")]
		public float wheelTorque = 3000;
		[Tooltip ("Maximum Speed (Meter per Second)")]
		public float maxSpeed = 7.0f;
		[Tooltip ("Rate for ease of pivot-turning.")]
		[Range (0, 2.0f)]
		public float pivotTurnClamp = 0.8f;
		[Tooltip ("Rate for ease of brake-turning.")]
		[Range (0, 2.0f)]
		public float brakeTurnClamp = 1.2f;
		[Tooltip ("'Solver Iteration Count' of all the rigidbodies in this tank.")]
		public int solverIterationCount = 7;
		[HideInInspector]
		public float wheelLeftRate;
		[HideInInspector]
		public float wheelRightRate;
		/// <summary>
		/// Thresholds for the parking brake: speed and angular speed below 0.5, held for more than
		/// 0.5 seconds.
		/// </summary>
		float autoParkingBrakeVelocity = 0.5f;
		float autoParkingBrakeLag = 0.5f;
		Rigidbody thisRigidbody;
		bool parkingBrakeFlag;
		float lagCount;
		/// <summary>
		/// Throttle step kept between frames for the player; Speed_Control holds it to -1, 0 or 1.
		/// </summary>
		float vertical;
		float horizontal;
		UNET_ID_Control_CS idScript;
		bool isAI;
		UNET_AI_Control_CS aiScript;
		float previousLeftRate;
		float previousRightRate;
		const float thresholdRate = 0.1f;

		void Awake ()
		{
			gameObject.layer = 11;

			thisRigidbody = GetComponent <Rigidbody> ();
			// Sets solver iterations on this body's Rigidbody.
			thisRigidbody.solverIterations = solverIterationCount;
		}

		void Update ()
		{
			if (idScript.isServer && isAI) {
				AI_Input ();
				return;
			}

			if (idScript.isLocalPlayer) {
				Desktop_Input ();
				Synchronizing ();
			}
		}

		void AI_Input ()
		{
			vertical = aiScript.speedOrder;
			horizontal = aiScript.turnOrder;

			// When stopped, turning is clamped to pivotTurnClamp both ways, as for the player.
			if (vertical == 0) {
				wheelLeftRate = Mathf.Clamp (-vertical - horizontal, -pivotTurnClamp, pivotTurnClamp);
				wheelRightRate = Mathf.Clamp (vertical - horizontal, -pivotTurnClamp, pivotTurnClamp);
			} else {
				// Example: vertical 1 and horizontal 0.5 give left -1.5, clamped to -1.2, and
				// right 0.5.
				wheelLeftRate = Mathf.Clamp (-vertical - horizontal, -brakeTurnClamp, brakeTurnClamp);
				wheelRightRate = Mathf.Clamp (vertical - horizontal, -brakeTurnClamp, brakeTurnClamp);
			}
		}

		void Desktop_Input ()
		{
			if (Input.GetKeyDown (KeyCode.UpArrow) || Input.GetKeyDown (KeyCode.W)) {
				// Each key press moves the throttle by one step; X stops it.
				vertical++;

			} else if (Input.GetKeyDown (KeyCode.DownArrow) || Input.GetKeyDown (KeyCode.S)) {
				vertical--;

			} else if (Input.GetKeyDown (KeyCode.X)) {
				vertical = 0;

			}
			horizontal = Input.GetAxisRaw ("Horizontal");
			Speed_Control ();
		}

		void Speed_Control ()
		{
			vertical = Mathf.Clamp (vertical, -1.0f, 1.0f);
			if (vertical < 0) {
				// Steering is inverted while reversing.
				horizontal = -horizontal;
			}

			if (vertical != 0) {
				float v = Mathf.Abs (vertical);
				// Steering is limited to the throttle size. Example: vertical 1 and horizontal 1
				// give left -2, clamped to -1.2, and right 0, so one side stops (brake turn).
				horizontal = Mathf.Clamp (horizontal, -v, v);
				wheelLeftRate = Mathf.Clamp (-vertical - horizontal, -brakeTurnClamp, brakeTurnClamp);
				wheelRightRate = Mathf.Clamp (vertical - horizontal, -brakeTurnClamp, brakeTurnClamp);
			} else {
				horizontal = Mathf.Clamp (horizontal, -pivotTurnClamp, pivotTurnClamp);
				// Both rates get the same sign, while straight driving gives opposite signs, so
				// the two sides turn against each other (pivot turn), capped at pivotTurnClamp.
				wheelLeftRate = -horizontal;
				wheelRightRate = -horizontal;
			}
		}

		void Synchronizing ()
		{ // Called from 'Update' when 'isLocalPlayer' is true.
			// Dead band: rates under 0.1 become 0, so the parking brake and Anti_Spin can take
			// effect.
			if (Mathf.Abs (wheelLeftRate) < thresholdRate) {
				wheelLeftRate = 0;
			}
			if (Mathf.Abs (wheelRightRate) < thresholdRate) {
				wheelRightRate = 0;
			}

			if (idScript.isServer) {
				idScript.wheelLeftRate = wheelLeftRate;
				idScript.wheelRightRate = wheelRightRate;
			} else if (Mathf.Abs (previousLeftRate - wheelLeftRate) > thresholdRate || Mathf.Abs (previousRightRate - wheelRightRate) > thresholdRate) {
				idScript.CmdSync_Wheel_Rate (wheelLeftRate, wheelRightRate);
				previousLeftRate = wheelLeftRate;
				previousRightRate = wheelRightRate;
			}
		}

		void FixedUpdate ()
		{
			if (!idScript.isLocalPlayer && !(idScript.isServer && isAI)) {
				return;
			}

			Control_Parking_Brake ();
			Anti_Spin ();
		}

		void Control_Parking_Brake ()
		{
			// lagCount is reset only when the brake is released or a wheel rate is nonzero, so
			// slow time builds up across stops.
			if (wheelLeftRate == 0 && wheelRightRate == 0) {
				float velocityMag = thisRigidbody.velocity.magnitude;
				float angularMag = thisRigidbody.angularVelocity.magnitude;
				if (!parkingBrakeFlag) {
					if (velocityMag < autoParkingBrakeVelocity && angularMag < autoParkingBrakeVelocity) {
						lagCount += Time.fixedDeltaTime;
						if (lagCount > autoParkingBrakeLag) {
							// Apply the parking brake.
							parkingBrakeFlag = true;
							thisRigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;
						} else {
							return;
						}
					} else {
						return;
					}
				} else {
					// Once set, the brake holds until either speed goes past 0.5.
					if (velocityMag > autoParkingBrakeVelocity || angularMag > autoParkingBrakeVelocity) {
						// Cancel the parking brake.
						parkingBrakeFlag = false;
						thisRigidbody.constraints = RigidbodyConstraints.None;
						lagCount = 0;
						return;
					} else {
						return;
					}
				}
			} else {
				// Cancel the parking brake.
				parkingBrakeFlag = false;
				thisRigidbody.constraints = RigidbodyConstraints.None;
				lagCount = 0;
			}
		}

		void Anti_Spin ()
		{
			// A zero sum means equal and opposite rates (straight driving, for example -1 + 1) or
			// a stop, and then any yaw spin is removed.
			if (wheelLeftRate + wheelRightRate == 0) {
				Vector3 newAngularVec = thisRigidbody.angularVelocity;
				newAngularVec.y = 0;
				thisRigidbody.angularVelocity = newAngularVec;
			}
		}

		void Destroy ()
		{ // Called from 'UNET_ID_Control'.
			StartCoroutine ("Disable_Constraints");
		}

		IEnumerator Disable_Constraints ()
		{ // Called from 'Destroy'.
			// Waits one physics step before freeing the constraints and removing this component.
			yield return new WaitForFixedUpdate ();
			thisRigidbody.constraints = RigidbodyConstraints.None;
			Destroy (this);
		}

		void Get_ID_Script (UNET_ID_Control_CS tempScript)
		{ // Called from 'UNET_ID_Control'.
			idScript = tempScript;
			if (idScript.storedTankProp.aiScript) {
				isAI = true;
				aiScript = idScript.storedTankProp.aiScript;
			}
			// Wheel rotate scripts read this maxSpeed in their own Get_ID_Script, so this must run
			// before theirs to give them the ID script's value.
			maxSpeed = idScript.maxSpeed;
			SE_Control_CS SEScript = GetComponentInChildren <SE_Control_CS> ();
			if (SEScript) {
				SEScript.maxSpeed = maxSpeed;
			}
		}

	}
}
