/*
 * Deals a blow to any living character this collider touches, other than the character credited as
 * damageSource. It also marks each hit with a blood effect.
 */
using Invector.CharacterController;
using UnityEngine;

public class Bayonet : MonoBehaviour
{
    internal vThirdPersonController damageSource;
    
    private Collider col;

    void Start()
    {
        InitializeCollider();
    }

    private void InitializeCollider()
    {
        col = GetComponent<Collider>();
    }

    private void OnCollisionEnter(Collision other)
    {
        HurtCC(other);
    }

    private void OnCollisionStay(Collision other)
    {
        HurtCC(other);
    }

    //The method to hurt characters
    public void HurtCC(Collision other)
    {
        vThirdPersonController cc = other.gameObject.GetComponent<vThirdPersonController>();
        // damageSource must be assigned before any collision reaches here; the wielder's own
        // controller is skipped so it cannot hurt itself.
        if (cc != null && !cc.isDead && cc != damageSource.GetComponent<vThirdPersonController>())
        {
            // Damage equals the target's originalHealth, so one hit deals a full starting health
            // bar.
            cc.TakeDamage(cc.originalHealth, damageSource);
            // Blood spawns at the first contact point, faces along its normal, and is removed
            // after 10 seconds.
            Destroy(Instantiate(cc.bloodEffect, other.contacts[0].point, Quaternion.LookRotation(other.contacts[0].normal)), 10f);
        }
    }
}
