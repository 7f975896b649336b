/*
 * Runs a shell that, on its first collision, plays a pooled explosion effect at
 * explosionEffectScale. Unless actAsEffect is set, it also applies area damage through
 * BasicExplosion, then removes itself. All shells share one static reference to the scene's
 * BasicProjectileImpact, found the first time any shell wakes.
 */
using UnityEngine;

namespace Invector.CharacterController
{
    // Different from a simple bullet as this creates an explosion on impact as well as scaling the explosion effect

    public class BasicArtilleryShell : MonoBehaviour

    {
        public bool actAsEffect;

        [Tooltip("Explosion Effect")]
        public EffectType explosionEffectType;

        private static BasicProjectileImpact projectilePool;


        private bool exploded;

        [Tooltip("Components")]

        public Rigidbody rb;

        public Collider col;

        [Tooltip("Explosion Variables")]
        public float damage = 120;

        public float vehicleDamage = 150;

        public float radius = 30;

        private int playerLayerMask = 1 << 8; // player

        public float explosionEffectScale = 2;

        [HideInInspector]
        public vThirdPersonController damageSource;

        public void Awake()
        {
            InitializeProjectilePool();
        }

        private static void InitializeProjectilePool()
        {
            // Unity's overloaded equality treats a destroyed pool as null, so after the old one is
            // gone a new one is searched for.
            if (projectilePool == null)
            {
                projectilePool = FindObjectOfType<BasicProjectileImpact>();
            }
        }

        private void Start()
        {
            // Continuous detection keeps a fast shell from passing through thin colliders between
            // physics steps.
            rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
        }

        void Explode()
        {
            exploded = true;

            // The effect always points straight up, whatever the angle of the surface that was
            // hit.
            projectilePool.GetEffect(this.explosionEffectType, transform.position, Quaternion.LookRotation(Vector3.up), explosionEffectScale);

            // With actAsEffect set the shell shows its explosion and disappears without dealing
            // any damage.
            if (!actAsEffect)
            {
                BasicExplosion.Explode(gameObject, damage, vehicleDamage, radius, damageSource, Vector3.zero);
            }

            Destroy(gameObject);
        }

        void DamageCCs() // any character controllers (human)
        {
            Collider[] units = Physics.OverlapSphere(transform.position, radius, playerLayerMask);

            foreach (var unit in units)
            {
                float distance = Mathf.Abs(Vector3.Distance(transform.position, unit.gameObject.transform.position));
                vThirdPersonController cc = unit.gameObject.GetComponentInParent<vThirdPersonController>();

                if (cc != null)
                {
                    cc.TakeDamage(damage, damageSource);
                }

                Rigidbody rb = unit.GetComponent<Rigidbody>();

                if (rb != null)
                {
                    // The force falls off linearly with distance: with radius 30, damage 120 and a
                    // body 15 units away, (30 − 15) / 30 × 120 × 100 = 6000.
                    rb.AddExplosionForce(((radius - distance) / radius) * damage * 100, gameObject.transform.position, radius);
                }
            }
        }

        void OnCollisionEnter(Collision other)
        {
            if (!exploded)
            {
                Explode();
            }
        }

        void DamageVehicles()
        {
            Collider[] units = Physics.OverlapSphere(transform.position, radius, playerLayerMask);

            foreach (var unit in units)
            {
                var vehicle = unit.GetComponentInParent<RenveVex.KTP.Damage_Control_CS>();

                if (vehicle)
                {
                    if (!vehicle.ShouldTakeDamage(damageSource))
                    {
                        return;
                    }

                    // The amount passed is the falloff fraction alone: at 10 units with radius 30
                    // the vehicle receives 20 / 30, about 0.67.
                    vehicle.Get_Damage(((radius - Vector3.Distance(transform.position, unit.transform.position)) / radius), damageSource);
                }
            }
        }
    }
}
