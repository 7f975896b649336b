/*
 * Tracks health for a destructible object and destroys it when enough projectile damage arrives.
 * OnCollisionEnter looks for a BasicTracer, then a BasicRocket, then a Bullet_Nav_CS on the
 * colliding object, and only the first one found applies. Tracers and rockets subtract their
 * damage, while a Bullet_Nav_CS sets health to zero outright. At zero or below, the object calls
 * BasicExplosion.ExplodeHumanDamageOnly, crediting the projectile's damage source. It then spawns
 * the destroy effect from the shared pool and deactivates itself.
 */
using UnityEngine;

using RenveVex.KTP;

public class BasicDestroyOnBulletDamage : MonoBehaviour {
    [Header("Object properties")]
    public float health = 100f;
    public float explosionRadius = 15f; //15f is a good for barrels
    public float explosionDamage = 150f;
    public Vector3 offset = Vector3.zero;

    [Header("Destroy effects")]
    public EffectType effectType;
    public float destroyEffectScaling = 1;

    private bool isLiving = true;
    /// <summary>
    /// Static, so every instance shares one pool. Awake searches only while it is null, which in
    /// Unity includes after the found object has been destroyed.
    /// </summary>
    private static BasicProjectileImpact effectPool;

    public void Awake() {
        if (effectPool == null) {
            effectPool = FindObjectOfType<BasicProjectileImpact>();
        }
    }
    
    public void OnCollisionEnter(Collision collision) {
        // isLiving stops further hits, or a second collision in the same step, from exploding an
        // object that is already destroyed.
        if (!isLiving) {
            return;
        }

        BasicTracer tracer = collision.gameObject.GetComponent<BasicTracer>();
        BasicRocket rocket = collision.gameObject.GetComponent<BasicRocket>();

        Bullet_Nav_CS bullet = collision.gameObject.GetComponent<Bullet_Nav_CS>();

        if (tracer != null) {
            health -= tracer.getDamage();
            // With the defaults, health 100 and a tracer dealing 20, the fifth hit brings health
            // to 0 and explodes the object.
            if (health <= 0) {
                BasicExplosion.ExplodeHumanDamageOnly(this.gameObject, explosionDamage, explosionRadius, tracer.getDamageSource(), offset);
            }
        } else if (rocket != null) {
            health -= rocket.getDamage();
            if (health <= 0) {
                BasicExplosion.ExplodeHumanDamageOnly(this.gameObject, explosionDamage, explosionRadius, rocket.getDamageSource(), offset);
            }
        } else if (bullet != null) {
            health = 0;
            BasicExplosion.ExplodeHumanDamageOnly(this.gameObject, explosionDamage, explosionRadius, bullet.getDamageSource(), offset);
        }

        // This check runs after every collision, whatever hit the object, so it also covers the
        // Bullet_Nav_CS case that already set health to 0.
        if(health <= 0) {
            isLiving = false;
            effectPool.GetEffect(effectType, transform.position, transform.rotation, destroyEffectScaling);
            this.gameObject.SetActive(false);
        }
    }
}
