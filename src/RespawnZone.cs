/*
 * Calls Respawn on a vThirdPersonController found on, or below, the object whose collider enters
 * this trigger.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.Serialization;

public class RespawnZone : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        var player = other.gameObject.GetComponentInChildren<vThirdPersonController>();
        if (player != null)
        {
            player.Respawn();
        }
    }
}
