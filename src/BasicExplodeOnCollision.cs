/*
 * Turns a projectile into an explosion the first time it touches a solid collider: it spawns a
 * scaled effect, damages characters and vehicles within radius, and can destroy a chosen object.
 * Characters on layer 8 take damage that falls off linearly with distance, but only if a line from
 * the blast reaches them. Vehicles with Damage_Control_CS take separate damage scaled by armour.
 * BasicSuicidePlane and BasicV2Rocket set damageSource before impact so that kills are credited.
 */
using Invector.CharacterController;
using RenveVex.KTP;
using System.Collections.Generic;
using UnityEngine;
 
public class BasicExplodeOnCollision : MonoBehaviour
{
 
    [Header("Destroy effects")]
    public GameObject destroyEffect;
    public float destroyEffectScaling = 3.0f;
    public float destroyDelay = 10;
    public bool destroyGameobject = true;
    public GameObject gameobjectToDestroy;
 
    public float radius = 30;
    public float damage = 150;
    public float vehicleDamage = 300;
    internal vThirdPersonController damageSource;
 
 
    private int playerLayerMask = 1 << 8;
    private Collider collider;
    private Rigidbody rb;
    private bool exploded = false;
    private static BasicProjectileImpact projectileEffects;
    private Collider[] results;
    public void Awake()
    {
        // Holds up to 128 overlap hits. Further colliders in range are ignored.
        results = new Collider[128];
        collider = gameObject.GetComponent<Collider>();
        rb = gameObject.GetComponent<Rigidbody>();
        if(rb != null)
        {
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }
    }
 
    public void OnTriggerEnter(Collider other)
    {
        // Nothing happens unless destroyEffect is assigned, and trigger colliders are ignored. The
        // effect spawns on every such contact, while damage is applied only once.
        if (destroyEffect != null && !other.isTrigger)
        {
            var explosion = Instantiate(destroyEffect, transform.position, transform.rotation);
            Destroy(explosion, destroyDelay);
            ScaleExplosion(explosion);
 
            if (!exploded)
            {
                Explode();
            }
 
            if (destroyGameobject == true)
            {
                Destroy(gameobjectToDestroy);
            }
        }
 
    }
    private void ScaleExplosion(GameObject explosion)
    {
        ParticleSystem ps = explosion.GetComponent<ParticleSystem>();
        var main = ps.main;
        // Hierarchy mode lets the transform scale resize the particles. The current scale is
        // multiplied, by 3 by default.
        main.scalingMode = ParticleSystemScalingMode.Hierarchy;
 
        ps.transform.localScale = new Vector3(ps.transform.localScale.x, ps.transform.localScale.y,
            ps.transform.localScale.z) * destroyEffectScaling;
    }
 
    private void Explode()
    {
        exploded = true;
        List<vThirdPersonController> affected = new List<vThirdPersonController>();
        int count = Physics.OverlapSphereNonAlloc(transform.position, radius, results, playerLayerMask);
 
        // Explode runs only once per instance, so unfilled buffer slots are still null and are
        // skipped. GetComponentInParent together with the Contains check counts a character that
        // has many colliders only once.
        for (int i = 0; i < results.Length; i++)
        {
            if (results[i] == null) continue;
            vThirdPersonController c = results[i].gameObject.GetComponentInParent<vThirdPersonController>();
            if (c != null && !affected.Contains(c))
                affected.Add(c);
        }
 
        DamageAllAffectedCC(affected);
        ExplodeVehicle();
    }
 
    private void DamageAllAffectedCC(List<vThirdPersonController> affected)
    {
        RaycastHit hit;
        foreach (vThirdPersonController thirdPersonController in affected)
        {
            float distance = Mathf.Abs(Vector3.Distance(transform.position, thirdPersonController.transform.position));
            // Cover check: damage applies only if the first thing hit on the line from one unit
            // above the blast to the spine belongs to that character.
            if (Physics.Linecast(transform.position+Vector3.up, thirdPersonController.spine.transform.position, out hit))
            {
                if (hit.transform.gameObject.GetComponentInParent<vThirdPersonController>() == thirdPersonController)
                {
                    // Example: with radius 30 and damage 150, a character 10 units away takes
                    // 20/30 × 150 = 100.
                    var modifiedDamage = Mathf.Clamp(((radius - distance) / radius) * damage, 0f, damage);
                    thirdPersonController.TakeDamage(modifiedDamage, damageSource);
                }
            }
            // Dead characters in range get their ragdoll parts pushed whether or not the line
            // reached them.
            if (thirdPersonController.isDead)
            {
                foreach (Rigidbody part in thirdPersonController.basicDeath.bodyParts)
                {
                    if (part != null)
                        part.AddExplosionForce((radius - distance) / radius * damage * 10, gameObject.transform.position, radius);
                }
            }
        }
    }
 
    private void ExplodeVehicle()
    {
        float damageDealt = 0f;
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
        foreach (Collider collider in colliders)
        {
            Damage_Control_CS vehicle = collider.GetComponentInParent<Damage_Control_CS>();
            if (vehicle)
            {
                float distance = Mathf.Abs(Vector3.Distance(transform.position, collider.gameObject.transform.position));
                float extraDamage = vehicleDamage * ((radius - distance) / radius);
                extraDamage = Mathf.Clamp(extraDamage, 0f, vehicleDamage);
                Armor_Collider_CS armor = collider.GetComponent<Armor_Collider_CS>();
                if (armor)
                {
                    extraDamage *= armor.damageMultiplier;
                }
                vehicle.Get_Damage(extraDamage, null);
                damageDealt += extraDamage;
                // Each vehicle collider is damaged separately, and the loop stops only after the
                // running total passes vehicleDamage, so the last hit can overshoot it. Example:
                // with 300 and radius 30, a collider 15 units away takes 150, or 300 with armour
                // multiplier 2.
                if (damageDealt > vehicleDamage)
                {
                    break;
                }
 
            }
        }
    }
}
