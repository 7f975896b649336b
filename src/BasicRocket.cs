/*
 * Drives a rocket that flies under optionally scaled gravity. On its first collision it damages a
 * hit vehicle according to the impact angle, damages nearby characters, spawns an explosion effect
 * and removes itself. If nothing is hit within delay seconds it is removed without exploding.
 * SetDamageSource supplies the attacker that every damage call receives.
 */
using UnityEngine;

public class BasicRocket : MonoBehaviour
{
    static float globalGravity = -9.81f;

    public float speed = 50;

    private float countdown;

    bool exploded = false;

    public Rigidbody rb;

    public float tankDamage = 800;
    public float damage = 120;

    public float penetrationAngleThreshold = 20;

    public float radius = 10;
    public float delay = 5;

    public GameObject explosionEffect;

    public bool useGravity = true;

    public float gravityScale = 1;

    private int playerLayerMask = 1 << 8; // player

    private Invector.CharacterController.vThirdPersonController damageSource;

    void Awake()
    {
        // The countdown is set in Awake, so the rocket's lifetime counts from creation.
        countdown = delay;

        rb = GetComponent<Rigidbody>();

        rb.useGravity = useGravity;
        // Continuous detection keeps a fast rocket from passing through thin colliders between
        // physics steps.
        rb.collisionDetectionMode = CollisionDetectionMode.Continuous ;
    }

    void Update()
    {
        countdown -= Time.deltaTime;

        if (countdown <= 0 && !exploded)
        {
            Destroy(gameObject); // do not explode the missile
        }
    }

    void FixedUpdate()
    {
        if (gravityScale != 1f)
        {
            // Brings the downward pull to 9.81 × gravityScale each physics step; the built-in
            // gravity, when useGravity is on, gives 9.81 of it. At a scale of exactly 1 nothing
            // extra is added.
            Vector3 gravity = globalGravity * (useGravity ? gravityScale - 1f : gravityScale) * Vector3.up;
            rb.AddForce(gravity, ForceMode.Acceleration);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only the first contact point decides the impact angle, and only the first contact
        // explodes.
        if (!exploded)
        {
            Explode(collision.gameObject, collision.contacts[0].normal);
        }
    }

    void Explode(GameObject hitObject, Vector3 hitNormal)
    {
        exploded = true;

        // The angle is measured from the surface plane: a head-on hit has 180° between forward and
        // normal, giving |90 − 180| = 90, while a grazing hit near 90° gives about 0.
        float hitAngle = Mathf.Abs((90 - Vector3.Angle(transform.forward, hitNormal))); 

        DamageVehicle(hitObject, hitAngle, hitNormal);

        DamageCCs();

        // The effect faces along the hit normal and is destroyed after 10 seconds; the rocket
        // itself goes in the same call.
        Destroy(Instantiate(explosionEffect, transform.position, Quaternion.LookRotation(hitNormal)), 10);
        Destroy(gameObject);
    }

    void DamageVehicle(GameObject hitObject, float hitAngle, Vector3 hitNormal)
    {
        var vehicle = hitObject.GetComponentInParent<RenveVex.KTP.Damage_Control_CS>();

        if (vehicle)
        {
            // A vehicle that refuses damage from this source skips the armor multiplier and
            // Get_Damage, but character damage in DamageCCs still applies.
            if (!vehicle.ShouldTakeDamage(damageSource))
            {
                return;
            }

            // Lerp(0, 1, x) with x between 0 and 1 is just x, so damage is tankDamage × sqrt(angle
            // / 90): head-on 800, 45° about 566, grazing near 0.
            float newDamage = tankDamage * Mathf.Lerp(0, 1, Mathf.Sqrt(hitAngle / 90));

            RenveVex.KTP.Armor_Collider_CS armorCollider = hitObject.GetComponent<RenveVex.KTP.Armor_Collider_CS>();

            if (armorCollider)
            {
                newDamage *= armorCollider.damageMultiplier;
            }

            vehicle.Get_Damage(newDamage, damageSource);
        }
    }

    void DamageCCs()
    {
        BasicExplosion.ExplodeHumanDamageOnly(gameObject, damage, radius, damageSource, Vector3.zero);
    }

    public void SetDamageSource(Invector.CharacterController.vThirdPersonController damageSource)
    {
        this.damageSource = damageSource;
    }

    public float getDamage()
    {
        return damage;
    }

    public Invector.CharacterController.vThirdPersonController getDamageSource()
    {
        return this.damageSource;
    }
}
