/*
 * Runs a thrown explosive that goes off on a timer, and can also go off on any collision or on a
 * hit from a BasicTracer. It plays a pooled effect and deals character damage through
 * BasicExplosion, plus vehicle damage when enabled. Start sets up the body, the initial spin and
 * the shared static effect pool, and Update counts down, ringing a warning clip tntBellBias
 * seconds before the end. OnCollisionEnter handles the bounce sound, sticking to vehicles and the
 * collision triggers. The exploded flag stops the timer and collision paths from firing a second
 * time.
 */
using UnityEngine;

namespace Invector.CharacterController
{
    public class BasicGrenade : MonoBehaviour
    {
        private float countdown;

        bool exploded = false;

        bool bellRang = false;

        public bool spin;

        public Rigidbody rb;

        public Sprite icon;

        [Header("TNT Settings")]
        public AudioClip tntBell;

        public float damage = 120;
        public float vehicleDamage = 100;

        public float timeToDestroyParticle = 10;

        public float radius = 5f;
        public float delay = 4f;

        public GameObject explosionEffect;

        public float scale = 1;

        public AudioSource sourceForBounceSound;

        bool playSound = true;

        vThirdPersonController damageSource;

        AudioSource explosionAudio;

        public bool explodeOnCollision;

        public bool explodeOnBulletHit;

        public bool destroyOnCollision;

        public bool canDamageVehicle;

        public bool canBeThrownBack = true;

        public bool isSticky;

        public float tntBellBias = 1;

        private int playerLayerMask = 1 << 8; // player

        public EffectType typeOfExplosion;

        private static BasicProjectileImpact projectileEffects;

        // Start is called before the first frame update
        void Start()
        {

            countdown = delay;

            // Reuses an existing Rigidbody or adds one, so the prefab works with or without it.
            rb = GetComponent<Rigidbody>() == null ? gameObject.AddComponent<Rigidbody>() : GetComponent<Rigidbody>();

            rb.collisionDetectionMode = CollisionDetectionMode.Continuous;

            if (spin)
            {
                // Torque is applied once, at start, around the local right axis.
                rb.AddTorque(transform.right * 50f);
            }

            if (sourceForBounceSound == null)
            {
                // Without a bounce source, collisions never try to play one.
                playSound = false;
            }

            if (projectileEffects == null)
            {
                projectileEffects = FindObjectOfType<BasicProjectileImpact>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            countdown -= Time.deltaTime;

            // With delay 4 and tntBellBias 1, the bell rings once about 3 seconds after Start; an
            // AudioSource on this object is needed for it.
            if (countdown <= tntBellBias && tntBell != null && !bellRang)
            {
                GetComponent<AudioSource>().PlayOneShot(tntBell);
                bellRang = true;
            }

            if (countdown <= 0 && !exploded)
            {
                Explode();
            }
        }

        void Explode()
        {
            exploded = true;

            projectileEffects.GetEffect(typeOfExplosion, transform.position, Quaternion.LookRotation(Vector3.up), scale);

            // With no damage set, the grenade is only a visual: the effect plays and the object is
            // removed at once.
            if (damage <= 0)
            {
                Destroy(gameObject);
                return;
            }

            BasicExplosion.ExplodeHumanDamageOnly(gameObject, damage, radius, damageSource, Vector3.zero);

            if (canDamageVehicle)
            {
                BasicExplosion.ExplodeVehicleDamageOnly(gameObject, radius, vehicleDamage, damageSource);
            }

            // Collision-triggered grenades stay timeToDestroyParticle + 10 seconds, 20 by default,
            // unless destroyOnCollision removes them in OnCollisionEnter; the exploded flag keeps
            // them from going off again.
            if (!this.explodeOnCollision)
            {
                Destroy(gameObject);
            }
            else

            {
                Destroy(gameObject, timeToDestroyParticle + 10);
            }
        }

        void ScaleExplosion(GameObject explosion)
        {
            ParticleSystem ps = explosion.GetComponent<ParticleSystem>();

            var main = ps.main;

            main.scalingMode = ParticleSystemScalingMode.Hierarchy;

            // This multiplies onto the current scale, so scale 2 applied twice gives four times
            // the size.
            ps.transform.localScale = ps.transform.localScale * scale;

        }

        void OnCollisionEnter(Collision collision)
        {
            if (playSound)
            {
                // grenade on roll should not make a sound - keep it muffled
                if (rb.velocity.sqrMagnitude > 0.5f)
                {
                    sourceForBounceSound.pitch = Random.Range(0.8f, 1.2f);
                    sourceForBounceSound.Play();
                }
            }

            if (isSticky)
            {
                BasicVehicle vehicle = collision.gameObject.GetComponentInParent<BasicVehicle>();

                if (vehicle == null)
                {
                    // Parents are searched first, then children, so a hit on the vehicle root or
                    // on one of its parts finds it.
                    vehicle = collision.gameObject.GetComponentInChildren<BasicVehicle>();
                }

                if (vehicle != null)
                {
                    Debug.Log("TNT Sticking to " + vehicle.gameObject.name);
                    StickToTargetTransform(vehicle.gameObject, collision);

                    // Once the grenade is stuck, later contacts stay silent.
                    playSound = false;
                }
            }

            if (explodeOnCollision && !exploded)
            {
                Explode();

                if (destroyOnCollision)
                {
                    Destroy(gameObject);
                }
            }

            if (explodeOnBulletHit && !exploded)
            {
                // Only a BasicTracer on the hit object itself sets the grenade off; tracers on
                // parents or children are not checked.
                if (collision.gameObject.GetComponent<BasicTracer>())
                {
                    Explode();
                }
            }
        }

        void StickToTargetTransform(GameObject target, Collision col)
        {
            rb.velocity = Vector3.zero;
            rb.mass = 0;
            rb.useGravity = false;
            // Kinematic with zero velocity, the grenade stops reacting to physics, so the parent
            // vehicle's movement carries it.
            rb.isKinematic = true;

            transform.parent = target.GetComponentInParent<BasicVehicle>().gameObject.transform;

            // The grenade faces outward along the normal of the first contact point.
            transform.rotation = Quaternion.LookRotation(col.contacts[0].normal);

            rb.freezeRotation = true;
        }

        public void SetDamageSource(vThirdPersonController damageSource)
        {
            this.damageSource = damageSource;
        }

    }

}
