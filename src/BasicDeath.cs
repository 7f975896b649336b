using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicDeath : MonoBehaviour {

    private Animator anim;
    private Rigidbody rb;
    private int deathIndex; // the current death state, from which will be extrapolated and used to select corresponding death animation
    [HideInInspector]
    public bool dead;
    private int dieHash = Animator.StringToHash("Die"); // hash for the Die animator parameter 

    public bool useRagdoll = true;

    private PhysicMaterial maxFrictionPhysics; // physics material to add to rigidbodies

    // rigidbody components of each body part
    [HideInInspector]
    public List<Rigidbody> bodyParts = new List<Rigidbody>(); // stores all the body part rigidbodies of the model, to be manipulated for ragdolls
    private List<CharacterJoint> bodyJoints = new List<CharacterJoint> (); // all the body joints

    private BasicBotStats stats;

    private void Awake()
    {
        // Both calls fill the lists that Ragdoll, DisableRagdoll and GetBodyParts use later.
        EnableJointProjection();
        DisableBodyParts();

        anim = gameObject.GetComponent<Animator>();
        // The integer overload excludes the upper bound, so this gives 0 to 5. With 0,
        // AnimateDeath sets no DeathAnim and the animator keeps its current value.
        deathIndex = Random.Range(0, 6); // generates death index between 0 and 5
        rb = GetComponent<Rigidbody>();

        // Each Awake adds a new BasicBotStats component.
        stats = gameObject.AddComponent<BasicBotStats>();
    }

    private void EnableJointProjection()
    {
        // loops through every joint and sets joint projection to true, this fixes the 'pulling appart' bug caused by ragdolls.
        GetComponentsInChildren<CharacterJoint>(bodyJoints);
        for (int i = 0; i < bodyJoints.Count; i++)
        {
            bodyJoints[i].enableProjection = true;
        }
    }

    public void DisableBodyParts()
    {
        // retrieves all body part rigidbodies in an array
        GetComponentsInChildren<Rigidbody>(bodyParts);

        // removes its own rigidbody from the list
        bodyParts.RemoveAt(0);

        // loops through each rigidbody and sets all preferences to false to avoid unintended collisions and usage of resources
        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].isKinematic = true;
            bodyParts[i].useGravity = false;
            bodyParts[i].detectCollisions = false;
            bodyParts[i].Sleep();
            // Every body part must have a Collider, or this throws.
            bodyParts[i].GetComponent<Collider>().enabled = false;
        }
    }

    public void Die()
    {
        // The dead flag makes Die run only once until Revive.
        if (!dead)
        {
            HandleWeaponDespawning();
            HandleIfMountedOnVehicle();

            dead = true;

            if (useRagdoll)
            {
                Ragdoll();
            }
            else
            {
                AnimateDeath();
            }

            // Stats update only through Die, not through DieForRespawn.
            stats.UpdateBotStats();
        }     
    }

    private void HandleWeaponDespawning()
    {
        var weaponDespawner = gameObject.GetComponent<vThirdPersonDespawnWeaponsForPlayer>();

        if (weaponDespawner != null)
        {
            weaponDespawner.DespawnAllWeapons();
        }
    }

    private void HandleIfMountedOnVehicle()
    {
        BasicVehicle vehicleEntry = gameObject.GetComponentInParent<BasicVehicleFlak88>();

        if (vehicleEntry != null)
        {
            vehicleEntry.ExitVehicle();
        }
    }

    /// <summary>
    /// Marks the bot dead with no ragdoll, animation, weapon despawn or stats.
    /// </summary>
    public void DieForRespawn()
    {
        if (!dead)
        {
            dead = true;
        }
    }

    public void Revive()
    {
        dead = false;
        // Also turns the animator back on, which Ragdoll switched off.
        DisableRagdoll();
    }

    private void AnimateDeath()
    {
        switch (deathIndex)
        {
            case 1:
                anim.SetFloat("DeathAnim", 0f);
                break;
            case 2:
                anim.SetFloat("DeathAnim", 0.25f);
                break;
            case 3:
                anim.SetFloat("DeathAnim", 0.5f);
                break;
            case 4:
                anim.SetFloat("DeathAnim", 0.75f);
                break;
            case 5:
                anim.SetFloat("DeathAnim", 1f);
                break;
        }

        anim.SetTrigger(dieHash);
    }

    public void Ragdoll()
    {
        // The animator is turned off so it stops overriding the physics-driven bones.
        anim.enabled = false;

        var BulletImpact = gameObject.GetComponent<BulletImpactForceTransfer>();

        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].isKinematic = false;
            bodyParts[i].useGravity = true;
            bodyParts[i].detectCollisions = true;
            bodyParts[i].WakeUp();
            bodyParts[i].GetComponent<Collider>().enabled = true;
            // Each limb inherits the root's velocity so a moving body keeps its momentum.
            bodyParts[i].GetComponent<Rigidbody>().velocity = rb.velocity;

            if (BulletImpact != null)
            {
                if (BulletImpact.timeOfHit + Time.deltaTime > Time.time)
                {
                    // The stored impact force is applied with its sign flipped to every limb.
                    bodyParts[i].AddForce(-BulletImpact.bulletImpactForce);
                }
            }
        }
    }

    private void DisableRagdoll()
    {
        anim.enabled = true;

        for (int i = 0; i < bodyParts.Count; i++) {
            bodyParts[i].isKinematic = true;
            bodyParts[i].useGravity = false;
            bodyParts[i].detectCollisions = false;
            bodyParts[i].Sleep();
            bodyParts[i].GetComponent<Collider>().enabled = false;
        }
    }

    private IEnumerator ResetKinematics(float time)
    {
        yield return new WaitForSeconds(time);
        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].isKinematic = false;
            bodyParts[i].useGravity = true;
            bodyParts[i].GetComponent<Collider>().enabled = true;
        }
    }

    /// <summary>
    /// Plays a death animation first and hands over to physics after the delay. It must be run with
    /// StartCoroutine.
    /// </summary>
    public IEnumerator EnableRagdollAfterDelay(float delay)
    {
        AnimateDeath();
        yield return new WaitForSeconds(delay);
        Ragdoll();
    }

    public List<Rigidbody> GetBodyParts()
    {
        return bodyParts;
    }

}
