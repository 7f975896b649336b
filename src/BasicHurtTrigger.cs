using Invector.CharacterController;
using UnityEngine;

public class BasicHurtTrigger : MonoBehaviour
{
    public float damagePerSecond = 30;

    void OnTriggerStay(Collider other)
    {
        var player = other.GetComponentInParent<vThirdPersonController>();
        if (player != null)
        {
            // Scaling by deltaTime makes this a per-second rate. For example, 30 at a 0.02 s step
            // gives 0.6 per call. Each overlapping collider of the character deals damage
            // separately.
            player.TakeDamage(damagePerSecond * Time.deltaTime, player);
        }
    }
}
