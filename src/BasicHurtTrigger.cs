using Invector.CharacterController;
using System.Collections.Generic;
using UnityEngine;

public class BasicHurtTrigger : MonoBehaviour
{
    public float damagePerSecond = 30;

    // The characters already hurt in this physics step.
    private readonly HashSet<vThirdPersonController> hurtThisStep = new HashSet<vThirdPersonController>();

    void FixedUpdate()
    {
        hurtThisStep.Clear();
    }

    void OnTriggerStay(Collider other)
    {
        var player = other.GetComponentInParent<vThirdPersonController>();
        if (player != null && hurtThisStep.Add(player))
        {
            // Scaling by deltaTime makes this a per-second rate. For example, 30 at a 0.02 s step
            // gives 0.6 per call. A character with several overlapping colliders is hurt once a
            // step.
            player.TakeDamage(damagePerSecond * Time.deltaTime, player);
        }
    }
}
