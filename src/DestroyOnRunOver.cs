/*
 * Breaks this object the first time it is hit by a vehicle, a BasicRocket or a Bullet_Nav_CS, or
 * when a non-trigger collider enters its trigger. Breaking takes an effect from a pool shared by
 * all instances, plays that effect's PlayOneShotOnAwake sound if it has one, and deactivates this
 * object. The first instance to wake looks the pool up, and every later instance reuses it. The
 * isLiving flag makes sure each object breaks only once.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Breaks the attached GameObject when its run over by BasicVehicle.
/// </summary>
public class DestroyOnRunOver : MonoBehaviour
{
    private Transform thisTransform;

    /// <summary>
    /// Static, so the scene lookup runs only while no pool is stored; Broken needs a
    /// BasicProjectileImpact in the scene.
    /// </summary>
    private static BasicProjectileImpact effectPool;

    [Tooltip("Effect Type")]
    [Header("Broken object settings")]
    public EffectType effectType = EffectType.WOOD_DEBRIS;

    [Tooltip("Scale of the destruction effect")]
    public float destructionEffectScale = 1;

    private bool isLiving = true;

    private void Awake()
    {
        thisTransform = transform;

        if (effectPool == null)
        {
            effectPool = FindObjectOfType<BasicProjectileImpact>();
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Absence of trigger check results in the most bizarre bug I've seen yet
        if (isLiving && !collider.isTrigger)
        {
            Broken();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // A vehicle is checked first, then rockets, then shells; each match breaks the object and
        // returns, so only one break happens per collision.
        var vehicle = GetBasicVehicleFromCollision(collision);
        if (vehicle != null && isLiving)
        {
            Broken();
            return;
        }

        var rocket = collision.gameObject.GetComponent<BasicRocket>();
        if (rocket != null && isLiving)
        {
            Broken();
            return;
        }

        var bullet = collision.gameObject.GetComponent<RenveVex.KTP.Bullet_Nav_CS>();
        if (bullet != null && isLiving)
        {
            Broken();
            return;
        }
    }


    private void Broken()
    {
        isLiving = false;
        
        // The effect takes this object's position, rotation and scale before the object is
        // deactivated below.
        var effect = effectPool.GetEffect(
            effectType,
            transform.position,
            transform.rotation,
            destructionEffectScale
        );

        var oneShot = effect.GetComponent<PlayOneShotOnAwake>();
        if (oneShot != null)
        {
            oneShot.PlaySource();
        }

        // The object is deactivated, not destroyed, so it stays in the scene; isLiving remains
        // false if it is later reactivated.
        gameObject.SetActive(false);
    }

    private BasicVehicle GetBasicVehicleFromCollision(Collision collision)
    {
        var fromParent = collision.gameObject.GetComponentInParent<BasicVehicle>();
        if (fromParent == null)
        {
            return collision.gameObject.GetComponentInChildren<BasicVehicle>();
        }

        return fromParent;
    }

}
