/*
 * Drives a tank body. Update takes target speed and turn rates from the AI's orders or from the
 * player's keys, then eases the current rates toward them at a pace that depends on whether the
 * ground is below. FixedUpdate strips sideways drift and yaw spin from the rigidbody and then
 * moves and turns the body by the current rates. Get_ID_Script must run before Update, because
 * Update reads idScript, bodyTransform and bodyRigidbody.
 */
using UnityEngine;
using Invector.CharacterController;

namespace RenveVex.KTP
{
	public class Simple_Control_CS : MonoBehaviour
	{
		[Header ("Driving settings")]
		[Tooltip ("Maximum Speed (Meter per Second)")]public float maxSpeed = 7.0f;
		[Tooltip ("Maximum Turning Speed (Degree per Second)")]public float turnSpeed = 90.0f;
		[Tooltip ("Time it takes to reach the maximum speed. (sec)")]public float accelTime = 2.0f;
		[Tooltip ("Time it takes to stop from the maximum speed while braking. (sec)")]public float brakeTime = 0.5f;
		[Tooltip ("Time it takes to stop from the maximum speed in the air. (sec)")]public float decelTime = 8.0f;
		[Tooltip ("Time it takes to stop from the maximum speed. (sec)")]public float turnTime = 0.5f;
		[Tooltip ("Set the distance between the center of the MainBody and the ground.")]public float rayDistance = 1.5f;

		private Ray ray = new Ray (); 
		/// <summary>
		/// All layers except 2 and 10, so colliders on those layers never count as ground.
		/// </summary>
		private int layerMask = ~((1 << 2) + (1 << 10)); 

		[Tooltip ("Collider objects used as feet of the tank.")]public Collider[] footColliders;
		[Tooltip ("PhysicMaterial used when the tank is dead.")]public PhysicMaterial deadPhysicMaterial;

		[HideInInspector]public vThirdPersonInput playerInput; // Get from ID_Control_CS.cs.

		private Transform bodyTransform;
		private Rigidbody bodyRigidbody;

		private float speedStep;
		private float targetSpeedRate;
		private float targetTurnRate;
		[HideInInspector]public float currentSpeedRate;
		[HideInInspector]public float currentTurnRate;

		private bool isGrounded; // The tank can move when true.
		private ID_Control_CS idScript;
		private bool isAI;
		private AI_Control_CS aiScript;

		void Update ()
		{
			if (isAI) { // AI tank.
				AI_Input ();
			} else if (idScript.isPlayer) { // Player's tank.
				Desktop_Input ();
			}
			Cast_Ray (); // The tank can move when "isGrounded" = true.
			Speed_Control (); // Speed control.
		}

		void AI_Input()
		{
			targetSpeedRate = aiScript.speedOrder;
			targetTurnRate = aiScript.turnOrder;
		}

		private void Desktop_Input()
		{
			if(Input.GetKeyDown(playerInput.forwardInput)){
				// Each key press moves the speed by one step. Forward pressed twice from rest
				// gives 0.5 and then 1.0, and a third press stays clamped at 1.
				speedStep += 0.5f; // 0% → 50% → 100%
				speedStep = Mathf.Clamp (speedStep, -1f, 1f);

			} else if(Input.GetKeyDown(playerInput.backwardInput)){
				speedStep -= 0.5f; // 0% → -50% → -100%
				speedStep = Mathf.Clamp (speedStep, -1f, 1f);
			}

			targetSpeedRate = speedStep;
			targetTurnRate = playerInput.GetHorizontalAxisInput();
			// The turn input is inverted while reversing.
			if (targetSpeedRate < 0) { // Go backward.
				targetTurnRate = -targetTurnRate;
			}
		}

		private void Speed_Control()
		{
			isGrounded = Cast_Ray ();

			if (isGrounded) { 
				// Braking continues until the magnitude falls below the target's, then
				// acceleration takes over. For example, going from 1 to -0.5 brakes at 2 per
				// second (brakeTime 0.5) down to 0.5. The rate then keeps braking down through
				// zero until it is within 0.5 of zero. From there it accelerates at 0.5 per second
				// (accelTime 2) toward -0.5.
				if (Mathf.Abs(targetSpeedRate) > Mathf.Abs(currentSpeedRate)) { // The tank is accelerating.
					currentSpeedRate = Mathf.MoveTowards (currentSpeedRate, targetSpeedRate, (1 / accelTime) * Time.deltaTime);
				} else { // The tank is braking.
					currentSpeedRate = Mathf.MoveTowards (currentSpeedRate, targetSpeedRate, (1 / brakeTime) * Time.deltaTime);
				}
				currentTurnRate = Mathf.MoveTowards (currentTurnRate, targetTurnRate, (1 / turnTime) * Time.deltaTime);
			
			} else { // The tank is not on the ground.
				// This only holds for the current frame. The next Update writes the target again
				// from input.
				targetSpeedRate = 0; // Forcibly stop.
				currentSpeedRate = Mathf.MoveTowards (currentSpeedRate, targetSpeedRate, (1 / decelTime) * Time.deltaTime); // Deceleration.
				currentTurnRate = Mathf.MoveTowards (currentTurnRate, 0, (1 / turnTime) * Time.deltaTime); // Turning stop.
			}
		}

		private bool Cast_Ray() 
		{ // Cast a ray from center of the body to the ground.
			ray.origin = bodyTransform.position;
			ray.direction = -bodyTransform.up;
			// Grounded means a 0.1-radius sphere moving along the body's down direction hits a
			// collider within rayDistance.
			return Physics.SphereCast (ray, 0.1f, rayDistance, layerMask);
		}

		void FixedUpdate ()
		{
			Control_Rigidbody ();
			Move_And_Rotate ();
		}

		private void Control_Rigidbody ()
		{
			Vector3 temp = Vector3.zero;
			temp.y = bodyRigidbody.velocity.y;

			// Only vertical velocity is kept, so horizontal motion comes solely from MovePosition
			// in Move_And_Rotate.
			bodyRigidbody.velocity = temp; // Not move to lateral which the spain rolls.

			temp = bodyRigidbody.angularVelocity;
			temp.y = 0.0f;

			bodyRigidbody.angularVelocity = temp; // Not rotate vertically which the spain rolls.
		}

		private void Move_And_Rotate()
		{
			if (currentSpeedRate == 0.0f && currentTurnRate == 0.0f) {
				return; // Do not move or rotate.
			}

			// Distance per physics step is maxSpeed times the rate times the step. For example, 7
			// × 0.5 × 0.02 gives 0.07 m.
			bodyRigidbody.MovePosition(bodyTransform.position + bodyTransform.forward 
				* maxSpeed * currentSpeedRate * Time.fixedDeltaTime);
			// Yaw per physics step is turnSpeed times the rate times the step. For example, 90 × 1
			// × 0.02 gives 1.8 degrees.
			bodyRigidbody.MoveRotation (bodyTransform.rotation * Quaternion.Euler (0, turnSpeed * currentTurnRate * Time.fixedDeltaTime, 0));
		}

		/// <summary>
		/// Switches every foot collider to the dead material when one is set. It then removes only
		/// this component, so the tank body stays in the scene.
		/// </summary>
		private void Destroy()
		{
			if (deadPhysicMaterial) {
				for (int i = 0; i < footColliders.Length; i++) {
					footColliders [i].material = deadPhysicMaterial;
				}
			}

			Destroy (this);
		}

		// Linked from ID_Control_CS.
		private void Get_ID_Script (ID_Control_CS tempScript)
		{
			idScript = tempScript;
			playerInput = idScript.GetComponent<vThirdPersonInput> (); // The key bindings of the player's tank.
			bodyRigidbody = idScript.storedTankProp.bodyRigidbody;
			bodyTransform = idScript.storedTankProp.bodyTransform;
			if (idScript.storedTankProp.aiScript) {
				isAI = true;
				aiScript = idScript.storedTankProp.aiScript;
			}
		}

		private void Pause(bool isPaused)
		{
			// While disabled, Update and FixedUpdate stop, but the current rates are kept for when
			// the tank resumes.
			enabled = !isPaused;
		}
	}
}
