using System.Collections;
using UnityEngine;

namespace Invector.CharacterController
{
	public class vThirdPersonFallDamage : MonoBehaviour
	{
		public float minimumFallDistanceBeforeDamage = 5, maximumFallDistanceBeforeDeath = 40;
			// How far does unit fall before starting to take damage.

		private float lastGroundedY;
		private vThirdPersonController cc;
		private bool currentlyGrounded = true;

		private void Start()
		{
			cc = GetComponent<vThirdPersonController>();
			// While parachuting, the fall start keeps following the character, so landing only
			// measures the drop after the parachute ends, whenever the parachute opens.
			StartCoroutine(UpdateLastGroundedYForParachute());
		}

		private void Update()
		{
			DetermineIfNowUngrounded();
			DetermineIfNowGroundedFromUngrounded();
		}

        private IEnumerator UpdateLastGroundedYForParachute()
		{
			while (true)
			{
				if (cc.isParachuting) lastGroundedY = transform.position.y;
				yield return null;
			}
		}

		/// <summary>
		/// Checks for landing on the first grounded frame after being airborne.
		/// </summary>
		void DetermineIfNowGroundedFromUngrounded()
		{
			if (cc.isGrounded && !currentlyGrounded) // EXACTLY WHEN UNIT HITS GROUND
			{
				float yDif = lastGroundedY - transform.position.y;

				currentlyGrounded = true;

				// Landings made while still parachuting deal no damage.
				if(!cc.isParachuting)
				{
					ApplyDamageFromFall(yDif);
				}
			}
		}

		void ApplyDamageFromFall(float yDif)
		{
			if (yDif > minimumFallDistanceBeforeDamage)
			{
				// Example with defaults 5 and 40: a 20-unit fall gives (20 - 5) / 35 ≈ 0.43, so about
				// 43% of originalHealth.
				float howFarFallenRatio = (yDif - minimumFallDistanceBeforeDamage) / (maximumFallDistanceBeforeDeath - minimumFallDistanceBeforeDamage);
				float damage = cc.originalHealth * howFarFallenRatio;
				cc.TakeDamage(damage, null);
			}
		}

		void DetermineIfNowUngrounded()
		{
			if (!cc.isGrounded && currentlyGrounded) // EXACTLY WHEN UNIT BECOMES UNGROUNDED, NOT SET EVERY FRAME
			{
				currentlyGrounded = false;
				// Recorded only on the frame the character leaves the ground, so yDif measures
				// from the takeoff height.
				lastGroundedY = transform.position.y;
			}
		}
	}
}
