/*
 * Spins one wheel's Rigidbody with a fixed torque in the sign of its side's wheel rate, and caps
 * its angular velocity at the rate's size times the spin for maxSpeed. Rates come from the control
 * script on the server or local player, and from the ID script elsewhere. Each frame,
 * Stabilize_Wheel restores the initial X and Z angles, so the wheel turns only about its local Y.
 */
using UnityEngine;

namespace RenveVex.KTP
{
	public class UNET_Wheel_Rotate_CS : MonoBehaviour
	{
		bool isLeft;
		Rigidbody thisRigidbody;
		float maxAngVelocity;
		UNET_Wheel_Control_CS controlScript;
		Transform thisTransform;
		UNET_ID_Control_CS idScript;
		Vector3 initialAngles;

		void Awake ()
		{
			// Layer 9 is one of those left out of the turret's ray casts.
			gameObject.layer = 9; // WheelCollider.

			thisRigidbody = GetComponent <Rigidbody> ();
			// 'isLeft' is true when this wheel is located in the left side.
			if (transform.localPosition.y > 0) {
				isLeft = true;
			} else {
				isLeft = false;
			}
			thisTransform = transform;
			initialAngles = thisTransform.localEulerAngles;
		}

		void Update ()
		{
			Stabilize_Wheel ();
		}

		void FixedUpdate ()
		{
			Drive_Wheel ();
		}

		void Drive_Wheel ()
		{ // Called from 'FixedUpdate'.
			float wheelRate;
			// Copies that neither own nor host the tank use the synced rates on the ID script.
			if (idScript.isLocalPlayer || idScript.isServer) {
				if(isLeft){
					wheelRate = controlScript.wheelLeftRate;
				}else{
					wheelRate = controlScript.wheelRightRate;
				}
			} else {
				if (isLeft) {
					wheelRate = idScript.wheelLeftRate;
				} else {
					wheelRate = idScript.wheelRightRate;
				}
			}

			// Apply the toruque.
			thisRigidbody.AddRelativeTorque (0, Mathf.Sign (wheelRate) * controlScript.wheelTorque, 0);
			// Limit the angular velocity.
			thisRigidbody.maxAngularVelocity = Mathf.Abs (maxAngVelocity * wheelRate);
		}

		void Stabilize_Wheel ()
		{
			// Stabilize the rotation of this 'Wheel'.
			initialAngles.y = thisTransform.localEulerAngles.y;
			thisTransform.localEulerAngles = initialAngles;
		}

		void Destroy ()
		{ // Called from 'UNET_ID_Control'.
			// Infinite angular drag stops the wheel spinning before this component is removed.
			thisRigidbody.angularDrag = Mathf.Infinity;
			Destroy (this);
		}

		void Get_ID_Script (UNET_ID_Control_CS tempScript)
		{ // Called from 'UNET_ID_Control'.
			idScript = tempScript;
			controlScript = idScript.storedTankProp.bodyTransform.GetComponent <UNET_Wheel_Control_CS> ();
			float newRadius = GetComponent <SphereCollider> ().radius;
			// Wheel turns per second at maxSpeed, in radians. Example: maxSpeed 7 and radius 0.5
			// give 7 / 3.14 = 2.23 turns, 802 degrees and about 14 rad/s.
			maxAngVelocity = Mathf.Deg2Rad * ((controlScript.maxSpeed / (2 * Mathf.PI * newRadius)) * 360); // (rad/sec)
		}

	}
}
