/*
 * Static explosion helpers for characters, vehicles and loose rigidbodies, sharing static overlap
 * buffers and one list of affected characters. Human damage first collects the controllers that
 * own colliders on layer 8. It then damages each one within radius that a line from just above the
 * blast reaches, with linear falloff. Vehicle damage scans the Run Over layer, triggers included.
 * Both paths end by scheduling a force pass one frame later, run as a coroutine on the instance
 * stored in Awake, so a BasicExplosion must have woken before any explosion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Invector.CharacterController;

public class BasicExplosion : MonoBehaviour {
    /// <summary>
    /// Coroutine host; the last BasicExplosion to wake replaces any earlier one.
    /// </summary>
    private static BasicExplosion instance;
    static int playerLayerMask = 1 << 8;
    private int samplesPerFrame = 8;
    /// <summary>
    /// Fixed 64-slot buffer, so hits beyond 64 are not reported.
    /// </summary>
    static Collider[] results = new Collider[64];
    static Collider[] vehicleColliders = new Collider[64];
    static Collider[] allColliders = new Collider[1 << 8];
    /// <summary>
    /// Holds a layer mask from GetMask covering the Player and Default layers.
    /// </summary>
    static int playerAndDefaultLayerIndex;
    static int vehicleRunOverLayer;
    /// <summary>
    /// Reused between explosions: GetAffectedCharacterControllers clears and refills it, and the
    /// damage methods read it.
    /// </summary>
    static List<vThirdPersonController> affected = new List<vThirdPersonController>(64);

    private void Awake() {
        instance = this;

        vehicleRunOverLayer = LayerMask.GetMask("Run Over");
        playerAndDefaultLayerIndex = LayerMask.GetMask("Player", "Default");
    }

    /// <summary>
    /// Keep these two calls in this order, because the damage step reads the list the gather step
    /// has just filled.
    /// </summary>
    public static void ExplodeHumanDamageOnly(GameObject source, float damage, float radius, vThirdPersonController damageSource, Vector3 offset) {
        GetAffectedCharacterControllers(source, radius);
        DamageAllAffectedCC(source, radius, damage, damageSource);
    }

    /// <summary>
    /// Each half schedules its own rigidbody force pass, so a full explosion pushes rigidbodies
    /// twice on the next frame.
    /// </summary>
    public static void Explode(GameObject source, float damage, float vehicleDamage, float radius, vThirdPersonController damageSource, Vector3 offset) {
        ExplodeHumanDamageOnly(source, damage, radius, damageSource, offset);
        ExplodeVehicleDamageOnly(source, radius, vehicleDamage, damageSource);
    }

    public static void ExplosionForceToAllRigidbodies(GameObject source, float radius, float damage) {
        instance.StartCoroutine(instance.ExplosionForceToAllRigidbodiesOnNextFrame(source, radius, damage));
    }

    /// <summary>
    /// The position is read before yielding, so the push comes from where the source was at the
    /// blast even if it has moved or been destroyed since. The force is damage times five, so 40
    /// gives 200.
    /// </summary>
    IEnumerator ExplosionForceToAllRigidbodiesOnNextFrame(GameObject source, float radius, float damage) {
        Vector3 position = source.transform.position;

        yield return null;

        int count = Physics.OverlapSphereNonAlloc(position, radius, allColliders, playerAndDefaultLayerIndex);
        // The buffer is never cleared, so only the slots this query filled are read.
        for (int i = 0; i < count; i++) {
            Collider col = allColliders[i];
            if (col == null) {
                continue;
            }

            Rigidbody rb = col.GetComponent<Rigidbody>();
            if (rb != null) {
                rb.AddExplosionForce(damage * 5.0f, position, radius);
            }
        }
    }

    static void GetAffectedCharacterControllers(GameObject source, float radius) {
        affected.Clear();

        Physics.OverlapSphereNonAlloc(source.transform.position, radius, results, playerLayerMask);
        for (int i = 0; i < results.Length; i++) {
            if (results[i] == null) {
                continue;
            }

            // A character with several colliders maps to one controller, and Contains keeps it
            // once; a collider without a controller adds a single null, which the damage loop
            // skips.
            vThirdPersonController cc = results[i].gameObject.GetComponentInParent<vThirdPersonController>();
            if (!affected.Contains( cc)) {
                affected.Add(cc);
            }
        }
    }

    /// <summary>
    /// Damages only characters within radius whose first line-of-sight hit belongs to them. It then
    /// pushes the body parts of any dead character in the list, whether or not this blast hurt
    /// them.
    /// </summary>
    private static void DamageAllAffectedCC(GameObject source, float radius, float damage, vThirdPersonController damageSource) {
        foreach (vThirdPersonController cc in affected) {
            if (cc == null) {
                continue;
            }

            float dist =  Vector3.Distance(source.transform.position, cc.transform.position);
           
            if (dist> radius) {
                continue;
            }

            float distToBot = Mathf.Abs(Vector3.Distance(source.transform.position, cc.transform.position));
            Debug.DrawLine(source.transform.position + Vector3.up, cc.spine.transform.position, Color.green, 10.0f);
 
             // The ray starts one unit above the source and aims at the spine; any Player or
             // Default collider in between takes the hit, so cover blocks the damage.
             if (Physics.Linecast(source.transform.position + Vector3.up, cc.spine.transform.position, out RaycastHit hit, playerAndDefaultLayerIndex)) {
                if (hit.transform.gameObject.GetComponentInParent<vThirdPersonController>() == cc) {
                    // Linear falloff: radius 10, damage 100 and distance 4 give (10-4)/10*100 =
                    // 60; the clamp keeps the result between 0 and damage.
                    float damageMod = Mathf.Clamp(((radius - distToBot) / radius) * damage, 0.0f, damage);
                    cc.TakeDamage(damageMod, damageSource);
                }
            }

            if (cc.isDead) {
                // The ragdoll push uses the same falloff times five, which is 300 in the example
                // above.
                foreach (Rigidbody part in cc.basicDeath.bodyParts) {
                    if (part != null) {
                        part.AddExplosionForce(((radius - distToBot) / radius) * damage * 5, source.gameObject.transform.position, radius);
                    }
                }
            }
        }

        ExplosionForceToAllRigidbodies(source, radius, damage);
    }

    /// <summary>
    /// Works like DamageAllAffectedCC, except the ray start is shifted by offset while distance is
    /// still measured from origin, and no rigidbody force pass is scheduled.
    /// </summary>
    private static void DamageAllAffectedCCWithOffset(GameObject origin, float radius, Vector3 offset, float damage, vThirdPersonController damageSource) {
        foreach (vThirdPersonController cc in affected) {
            if (cc == null) {
                continue;
            }

            float dist = Vector3.Distance(origin.transform.position, cc.transform.position);

            if (dist > radius) {
                continue;
            }

            float distToBot = Mathf.Abs(Vector3.Distance(origin.transform.position, cc.transform.position));
            Debug.DrawLine(origin.transform.position + Vector3.up, cc.spine.transform.position, Color.green, 10.0f);

            if (Physics.Linecast(origin.transform.position + Vector3.up + offset, cc.spine.transform.position, out RaycastHit hit, playerAndDefaultLayerIndex)) {
                if (hit.transform.gameObject.GetComponentInParent<vThirdPersonController>() == cc) {
                    float damageMod = Mathf.Clamp(((radius - distToBot) / radius) * damage, 0.0f, damage);
                    cc.TakeDamage(damageMod, damageSource);
                }
            }

            if (cc.isDead) {
                foreach (Rigidbody part in cc.basicDeath.bodyParts) {
                    part.AddExplosionForce(((radius - distToBot) / radius) * damage * 5, origin.gameObject.transform.position, radius);
                }
            }
        }
    }

    /// <summary>
    /// Damages each vehicle collider within radius separately, so a vehicle with several colliders
    /// there takes several hits; the loop stops once the running total exceeds vehicleDamage.
    /// </summary>
    public static void ExplodeVehicleDamageOnly(GameObject origin, float radius, float vehicleDamage, vThirdPersonController damageSource) {
        float vehicleDamageToBeGiven = 0.0f;
        // Collide includes trigger colliders in the query.
        int count = Physics.OverlapSphereNonAlloc(origin.transform.position, radius, vehicleColliders, vehicleRunOverLayer, QueryTriggerInteraction.Collide);
        for (int i = 0; i < count; i++) {
            Collider col = vehicleColliders[i];
            if (col != null) {
                RenveVex.KTP.Damage_Control_CS vehicle = col.GetComponentInParent<RenveVex.KTP.Damage_Control_CS>();
                if (vehicle) {
                    // A vehicle that refuses this source is skipped; later vehicles still take theirs.
                    if (!vehicle.ShouldTakeDamage(damageSource)) {
                        continue;
                    }
                    float distance = Mathf.Abs(Vector3.Distance(origin.transform.position, col.gameObject.transform.position));
                    // Distance is measured to the collider's own position: vehicleDamage 200,
                    // radius 10 and distance 5 give 100, and an armor multiplier of 1.5 raises
                    // that to 150.
                    float vehicleDamageToGive = vehicleDamage * ((radius - distance) / radius);
                    vehicleDamageToGive = Mathf.Clamp(vehicleDamageToGive, 0.0f, vehicleDamage);

                    RenveVex.KTP.Armor_Collider_CS armor = col.GetComponent<RenveVex.KTP.Armor_Collider_CS>();
                    if(armor) {
                        vehicleDamageToGive *= armor.damageMultiplier;
                    }

                    vehicle.Get_Damage(vehicleDamageToGive, damageSource);

                    vehicleDamageToBeGiven += vehicleDamageToGive;

                    // The total counts armor-scaled damage and is checked after dealing it, so the
                    // hit that crosses the limit still lands in full; with a 200 limit, two 150
                    // hits both land and then the loop stops.
                    if(vehicleDamageToBeGiven > vehicleDamage) {
                       break;
                    }
                }
            }
        }

        ExplosionForceToAllRigidbodies(origin, radius, vehicleDamage);
    }
}
