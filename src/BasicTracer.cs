/*
 * Drives one fired bullet: a weapon calls SetTracer to arm it with damage, source, pooling mode
 * and an impact-effect pool, and physics then carries it until a collision or a 3-second lifetime
 * ends it. OnCollisionEnter picks the outcome, which is character damage with blood, angle-scaled
 * damage to a vehicle, or a surface effect chosen by tag, plus an optional human-only explosion.
 * Pooled tracers are deactivated and reparented instead of destroyed, so a later SetTracer can
 * re-arm them. The tracer-effect flag and the impact pools are static and shared by all tracers.
 */
using RenveVex.KTP;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;

public class BasicTracer : MonoBehaviour
{
	public bool explosive;
	public bool canDamageTanks;
	public float explosiveEffectScale = 1f;
	public EffectType explosiveEffect;
	public float explosiveDamage = 150f;
	public float explosiveRadius = 30f;
	[HideInInspector]
	public vThirdPersonController ccToIgnore;
	[HideInInspector]
	public bool hasHitWater = false;
	private static bool useTracerEffect = true;
	private float damage = 0;
	private vThirdPersonController damageSource;
	[Tooltip("Projectile Impact Effects Prefab")]
	private static BasicProjectileImpact projectileEffects;
	private Rigidbody rb;
	private Collider col;

	// After 3 seconds, destroy game object or return to pool
	private float fireTime;
	private Transform parentTransform;
	private bool shouldPool;
	private static BasicProjectileImpact basicProjectileImpact;
	internal BasicTracer dummyTracer;

	void Awake()
    {
        LoadAllSettings();
        InitializeTracerEffect();
		InitializeBasicProjectileImpact();

		// The Rigidbody is added at runtime with continuous dynamic detection so a fast, light
		// bullet does not pass through thin colliders between physics steps.
		rb = gameObject.AddComponent<Rigidbody>();
		rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		rb.useGravity = true;
		rb.mass = 0.05f;
		rb.drag = 0;
		rb.angularDrag = 0f;

		col = GetComponent<Collider>();
	}

	private void InitializeBasicProjectileImpact()
	{
		// Cannot simply FindObjectOfType, because BasicTracer has a static instance of BasicProjectileImpact,
		// but the scene containing the BasicTracer could be unloaded and that reference is not actually destroyed.
		if (basicProjectileImpact == null)
        {
			basicProjectileImpact = FindObjectOfType<BasicProjectileImpact>();
        }
	}

	private void InitializeTracerEffect()
	{
        GetComponent<TrailRenderer>().enabled = useTracerEffect;
	}

	private void LoadAllSettings()
    {
		// Key "tracer" defaults to 1, so trails stay on unless the stored value is something other
		// than 1.
		useTracerEffect = PlayerPrefs.GetInt("tracer", 1) == 1 ? true : false;
	}

	private void Update()
	{
		// fireTime is set by SetTracer; a tracer that was never armed has fireTime 0 and despawns
		// on its first Update once the game clock passes 3 seconds.
		if (Time.time > fireTime + 3f)
		{
			if (shouldPool)
				ResetTracerPosition();
			else
				Destroy(gameObject);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		vThirdPersonController cc = collision.gameObject.GetComponentInParent<vThirdPersonController>();

		// Hitting the shooter's own controller turns off collisions between the collider on that
		// controller's object and this bullet for good, and the bullet keeps flying.
		if (cc != null && ccToIgnore == cc)
		{
			Physics.IgnoreCollision(cc.GetComponent<Collider>(), col);
			return;
		}
		
		// Contacts with any object named the same as this one are ignored entirely.
		if (collision.gameObject.name != gameObject.name)
		{
			// A bullet armed with zero damage despawns without dealing damage or showing effects.
			if (damage == 0)
			{
				if (shouldPool)
					ResetTracerPosition();
				else
					Destroy(gameObject);
				return;
			}
			
			// The explosion comes on top of, not instead of, the normal hit handling below.
			if (explosive)
            {
                BasicExplosion.ExplodeHumanDamageOnly(gameObject, explosiveDamage, explosiveRadius, damageSource, Vector3.zero);
                basicProjectileImpact.GetEffect(explosiveEffect, collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal), explosiveEffectScale);
            }
			
			if (cc != null && cc.gameObject != damageSource)
			{
				Rigidbody rb = collision.rigidbody;
				
				if (rb != null)
				{
					rb.AddForce(collision.impulse);
				}

				BulletImpactForceTransfer bulletImpactForce = collision.gameObject.GetComponent<BulletImpactForceTransfer>();

				if (bulletImpactForce != null)
				{
					bulletImpactForce.bulletImpactForce = collision.relativeVelocity;
					bulletImpactForce.position = collision.contacts[0].point;
					bulletImpactForce.timeOfHit = Time.time;
				}

				cc.TakeDamage(damage, damageSource);

				projectileEffects.GetEffect(EffectType.BLOOD, collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
			}
			else if (BulletHitTank(collision))
            {
				if (canDamageTanks)
                {
					Vector3 hitNormal = collision.contacts[0].normal;
					// hitAngle measures how far the shot is from grazing: Vector3.Angle against
					// the surface normal is 180 for a head-on hit, giving 90, and 90 for a graze,
					// giving 0.
					float hitAngle = Mathf.Abs(90 - Vector3.Angle(transform.forward, hitNormal));
					DamageVehicle(collision.gameObject, hitAngle, hitNormal);

					projectileEffects.GetEffect(EffectType.AT_RIFLE_METAL_HIT, collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
                }
				else
                {
					projectileEffects.GetEffect(EffectType.METAL, collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
				}
            }
			else if (!hasHitWater)
			{
				projectileEffects.GetBulletImpactEffect(collision.gameObject.tag, collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
			}

			// The paired dummy tracer is moved to the contact point and deactivated along with
			// this one.
			if (dummyTracer != null)
			{
				dummyTracer.ResetTracerPosition(collision.contacts[0].point);
			}

			// Check if it's using pooling; SetActive(false) if so, Destroy otherwise.
			if (shouldPool)
				ResetTracerPosition();
			else
				Destroy(gameObject);
		}
	}

	private void DamageVehicle(GameObject hitObject, float hitAngle, Vector3 hitNormal)
    {
		Damage_Control_CS vehicle = hitObject.GetComponentInParent<Damage_Control_CS>();

		if (vehicle)
		{
			if (!vehicle.ShouldTakeDamage(damageSource))
            {
				return;
            }

			// hitAngle/90 already lies in 0..1, so the Lerp returns its square root unchanged;
			// damage 100 at hitAngle 45 gives about 70.7 before any armour multiplier.
			float adjustedDamage =  damage * Mathf.Lerp(0, 1, Mathf.Sqrt(hitAngle / 90));

			Armor_Collider_CS armor = hitObject.GetComponent<Armor_Collider_CS>();

			if (armor)
            {
				adjustedDamage *= armor.damageMultiplier;
			}

			vehicle.Get_Damage(adjustedDamage, damageSource);
		}
	}

	private void ResetTracerPosition()
    {
		rb.velocity = Vector3.zero;
		gameObject.transform.parent = parentTransform;
		gameObject.SetActive(false);
	}

	private void ResetTracerPosition(Vector3 position)
	{
		rb.velocity = Vector3.zero;
		gameObject.transform.position = position;
		gameObject.transform.parent = parentTransform;
		gameObject.SetActive(false);
	}

	// Called when the weapon shoots this bullet
	internal void SetTracer(bool isPooled, float damage, vThirdPersonController damageSource, Transform parent, BasicProjectileImpact effect)
    {
		hasHitWater = false;
		shouldPool = isPooled;
		fireTime = Time.time;
		parentTransform = parent;
		this.damage = damage;
		this.damageSource = damageSource;
		// Overwrites the static pool, so the most recently armed tracer decides the pool all
		// tracers use for blood and metal effects.
		projectileEffects = effect;
	}

	public float getDamage()
    {
		return damage;
    }

	public vThirdPersonController getDamageSource()
    {
		return damageSource;
    }

    private bool BulletHitTank(Collision collision)
    {
		Damage_Control_CS tankDmg = collision.gameObject.GetComponentInParent<Damage_Control_CS>();
		return tankDmg != null;
    }
}
