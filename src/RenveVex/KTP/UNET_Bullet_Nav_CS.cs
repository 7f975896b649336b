using UnityEngine;

namespace RenveVex.KTP
{
	/// <summary>
	/// A shell of a multiplayer tank, spawned by the server (UNET_ID_Control_CS.CmdFire). It flies
	/// nose first; on its first hit it damages the tank it hit (armour colliders are triggers and
	/// multiply the damage) and is removed. A kill is credited to the shooter's spawner.
	/// </summary>
	public class UNET_Bullet_Nav_CS : MonoBehaviour
	{
		[Tooltip ("Time before a shell that hits nothing is removed. (Sec)")]
		public float lifeTime = 5.0f;

		// Set by UNET_ID_Control_CS.CmdFire.
		[HideInInspector]
		public float attackForce = 100;
		[HideInInspector]
		public UNET_Spawner_CS spawnerScript;

		Rigidbody thisRigidbody;
		Collider thisCollider;
		bool isHit;
		int layerMask = ~(1 << 2); // Except 'Ignore Raycast'.

		void Awake ()
		{
			thisRigidbody = GetComponent<Rigidbody> ();
			thisCollider = GetComponent<Collider> ();
		}

		void Start ()
		{
			Destroy (gameObject, lifeTime);
		}

		void FixedUpdate ()
		{
			Vector3 velocity = thisRigidbody.velocity;
			if (isHit || velocity.sqrMagnitude < 0.01f) {
				return;
			}
			transform.rotation = Quaternion.LookRotation (velocity);
			// A shell crosses several meters a step, over thin armour, so the coming step is
			// checked first.
			RaycastHit[] hits = Physics.SphereCastAll (new Ray (transform.position, velocity), 0.01f, velocity.magnitude * Time.fixedDeltaTime, layerMask);
			Collider nearest = null;
			float nearestDistance = Mathf.Infinity;
			foreach (RaycastHit hitInfo in hits) {
				Collider hitCollider = hitInfo.collider;
				if (hitCollider == null || hitCollider == thisCollider || (hitCollider.isTrigger && hitCollider.GetComponent<Armor_Collider_CS> () == null)) {
					continue;
				}
				float distance = Vector3.Distance (transform.position, hitInfo.point);
				if (distance < nearestDistance) {
					nearest = hitCollider;
					nearestDistance = distance;
				}
			}
			if (nearest) {
				Hit (nearest.gameObject);
			}
		}

		void OnCollisionEnter (Collision collision)
		{
			Hit (collision.gameObject);
		}

		void Hit (GameObject hitObject)
		{
			if (isHit) {
				return;
			}
			isHit = true;
			UNET_Damage_Control_CS damageScript = hitObject.GetComponentInParent<UNET_Damage_Control_CS> ();
			if (damageScript) {
				float damage = attackForce;
				Armor_Collider_CS armorScript = hitObject.GetComponent<Armor_Collider_CS> ();
				if (armorScript) {
					damage *= armorScript.damageMultiplier;
				}
				if (damageScript.Get_Damage (damage) && spawnerScript) {
					spawnerScript.scoreKills++;
				}
			}
			Destroy (gameObject);
		}
	}
}
