using UnityEngine;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// A tank shell. It flies nose first along its path. On its first hit it damages the tank it
    /// hit (armour colliders are triggers and multiply the damage), explodes and is removed. It
    /// passes through its own tank and through invisible walls.
    /// </summary>
    public class Bullet_Nav_CS : MonoBehaviour
    {
        [Header("Shell settings")]
        [Tooltip("Time before a shell that hits nothing is removed. (Sec)")]
        public float lifeTime = 5f;
        [Tooltip("Prefab spawned where the shell hits. (Optional; it may hold BasicTankShellExplosion)")]
        public GameObject explosionPrefab;
        [Tooltip("Time before the spawned explosion is removed. (Sec)")]
        public float explosionLifeTime = 10f;

        // Damage to the tank that is hit. Set by Fire_Control_CS.
        [HideInInspector]
        public float attackForce = 100f;

        private vThirdPersonController damageSource;
        private Damage_Control_CS ownerDamageScript;
        private Spawner_CS spawnerScript;
        private Rigidbody thisRigidbody;
        private Collider thisCollider;
        private Vector3 lastVelocity;
        private bool isHit;
        // Every layer except 'Ignore Raycast'.
        private int layerMask = ~(1 << 2);

        void Awake()
        {
            thisRigidbody = GetComponent<Rigidbody>();
            if (thisRigidbody == null)
            {
                thisRigidbody = gameObject.AddComponent<Rigidbody>();
            }
            // Fast shells would pass through thin colliders between two steps.
            thisRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            // The cannon elevates for a falling shell.
            thisRigidbody.useGravity = true;
            thisCollider = GetComponent<Collider>();
        }

        void Start()
        {
            Destroy(gameObject, lifeTime);
        }

        /// <summary>
        /// Called by Fire_Control_CS right after the shell is spawned.
        /// </summary>
        internal void Set_Bullet(float attackForce, vThirdPersonController damageSource, Damage_Control_CS ownerDamageScript, Spawner_CS spawnerScript)
        {
            this.attackForce = attackForce;
            this.damageSource = damageSource;
            this.ownerDamageScript = ownerDamageScript;
            this.spawnerScript = spawnerScript;
        }

        public vThirdPersonController getDamageSource()
        {
            return damageSource;
        }

        void FixedUpdate()
        {
            Vector3 velocity = thisRigidbody.velocity;
            if (velocity.sqrMagnitude > 0.01f)
            {
                transform.rotation = Quaternion.LookRotation(velocity);
                Look_Ahead(velocity);
            }
            lastVelocity = velocity;
        }

        /// <summary>
        /// A shell crosses several meters in one step, over thin armour triggers that the physics
        /// would not report, so the path of the coming step is checked first.
        /// </summary>
        void Look_Ahead(Vector3 velocity)
        {
            if (isHit)
            {
                return;
            }
            Vector3 origin = transform.position;
            float stepDistance = velocity.magnitude * Time.fixedDeltaTime;
            RaycastHit[] hits = Physics.SphereCastAll(new Ray(origin, velocity), 0.01f, stepDistance, layerMask);
            bool hasHit = false;
            RaycastHit nearestHit = new RaycastHit();
            float nearestDistance = Mathf.Infinity;
            foreach (RaycastHit hitInfo in hits)
            {
                Collider hitCollider = hitInfo.collider;
                if (hitCollider == null || hitCollider == thisCollider
                    || (hitCollider.isTrigger && hitCollider.GetComponent<Armor_Collider_CS>() == null))
                {
                    continue;
                }
                if (Is_Passed_Through(hitCollider.gameObject))
                {
                    continue;
                }
                float distance = Vector3.Distance(origin, hitInfo.point);
                if (distance < nearestDistance)
                {
                    hasHit = true;
                    nearestHit = hitInfo;
                    nearestDistance = distance;
                }
            }
            if (hasHit)
            {
                Hit(nearestHit.collider.gameObject, nearestHit.collider, nearestHit.point);
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            Vector3 hitPoint = collision.contacts.Length > 0 ? collision.contacts[0].point : transform.position;
            Hit(collision.gameObject, collision.collider, hitPoint);
        }

        void OnTriggerEnter(Collider other)
        {
            // Of the triggers, only armour stops a shell.
            if (other.GetComponent<Armor_Collider_CS>())
            {
                Hit(other.gameObject, other, transform.position);
            }
        }

        void Hit(GameObject hitObject, Collider hitCollider, Vector3 hitPoint)
        {
            if (isHit)
            {
                return;
            }
            if (Is_Passed_Through(hitObject))
            {
                Pass_Through(hitCollider);
                return;
            }
            isHit = true;

            Damage_Control_CS damageScript = hitObject.GetComponentInParent<Damage_Control_CS>();
            if (damageScript && damageScript.ShouldTakeDamage(damageSource))
            {
                float damage = attackForce;
                Armor_Collider_CS armorScript = hitObject.GetComponent<Armor_Collider_CS>();
                if (armorScript)
                {
                    damage *= armorScript.damageMultiplier;
                }
                if (damageScript.Get_Damage(damage, damageSource) && spawnerScript)
                {
                    // The tank of this shell's spawner scores the kill.
                    spawnerScript.scoreKills += 1;
                }
            }

            Explode(hitPoint);
            Destroy(gameObject);
        }

        bool Is_Passed_Through(GameObject hitObject)
        {
            // The own tank, and invisible walls, which let shells through.
            if (ownerDamageScript && hitObject.GetComponentInParent<Damage_Control_CS>() == ownerDamageScript)
            {
                return true;
            }
            return hitObject.GetComponent<BasicInvisibleWall>() != null;
        }

        void Pass_Through(Collider hitCollider)
        {
            if (hitCollider && thisCollider)
            {
                Physics.IgnoreCollision(hitCollider, thisCollider);
            }
            // Flies on as before the contact.
            thisRigidbody.velocity = lastVelocity;
        }

        void Explode(Vector3 hitPoint)
        {
            transform.position = hitPoint;
            BasicTankShellExplosion shellExplosion = GetComponent<BasicTankShellExplosion>();
            if (explosionPrefab)
            {
                GameObject explosionObject = Instantiate(explosionPrefab, hitPoint, transform.rotation);
                if (shellExplosion == null)
                {
                    shellExplosion = explosionObject.GetComponent<BasicTankShellExplosion>();
                }
                Destroy(explosionObject, explosionLifeTime);
            }
            // The splash hurts the soldiers around, credited to the shooter.
            if (shellExplosion)
            {
                shellExplosion.SetDamageSource(damageSource);
                shellExplosion.Explode();
            }
        }
    }
}
