/*
 * Deals area damage to human characters: Explode passes this object's damage and radius to
 * BasicExplosion.ExplodeHumanDamageOnly together with the source set by SetDamageSource, which
 * stays null until that setter is called.
 */
using RenveVex.KTP;
using Invector.CharacterController;
using System.Collections.Generic;
using UnityEngine;

public class BasicTankShellExplosion : MonoBehaviour
{
    vThirdPersonController damageSource;

    public float radius = 20f;
    public float damage = 200f;
    private int playerLayerMask = 1 << 8;  // Bit shift the index of the Player layer (8) to get a bit mask
    private Collider[] colliders = new Collider[256];

    public void Explode()
    {
        BasicExplosion.ExplodeHumanDamageOnly(gameObject, damage, radius, damageSource, Vector3.zero);
    }

    private void DamageAllAffectedCC(List<vThirdPersonController> affected)
    {
        foreach (vThirdPersonController cc in affected)
        {
            if (cc == null)
                continue;

            float distance = Mathf.Abs(Vector3.Distance(transform.position, cc.transform.position));

            // Damage applies only when the first collider on a line from one unit above the blast
            // to the spine belongs to this same controller.
            if (Physics.Linecast(transform.position + Vector3.up, cc.spine.transform.position, out RaycastHit hitInfo))
            {
                if (hitInfo.transform.gameObject.GetComponentInParent<vThirdPersonController>() == cc)
                {
                    // Damage falls off linearly with distance and is clamped to 0..damage; with
                    // radius 20 and damage 200, a target 5 away takes 150 and one 25 away takes 0.
                    float finalDamage = Mathf.Clamp((((radius - distance) / radius) * damage), 0, damage);
                    cc.TakeDamage(finalDamage, damageSource);
                }
            }
            if (cc.isDead)
            {
                foreach (Rigidbody rb in cc.basicDeath.bodyParts)
                {
                    rb.AddExplosionForce((radius - distance) / radius * damage * 10, gameObject.transform.position, radius);
                }
            }
        }
    }

    public void SetDamageSource(vThirdPersonController damageSource)
    {
        this.damageSource = damageSource;
    }
}
