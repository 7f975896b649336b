/*
 * A pickup that waits pickUpDelay, then heals the first character touching its trigger whose
 * current health differs from its original health, and destroys its parent. If no one takes it,
 * the parent is destroyed after destroyTime.
 */
using UnityEngine;
using Invector.CharacterController;

public class BasicMedkit : MonoBehaviour {
    public float healAmount = 50.0f;
    public float pickUpDelay = 1.0f;
    public float destroyTime = 60.0f;

    private float timeToPickUp;

    GameObject rootObject;

    public void Awake() {
        // Uses the direct parent here, unlike the root that the ammo box destroys.
        rootObject = transform.parent.gameObject;
        timeToPickUp = Time.time + pickUpDelay;
        Destroy(rootObject, destroyTime);
    }

    private void OnTriggerEnter(Collider other) {
        if (Time.time < timeToPickUp) {
            return;
        }

        var cc = other.GetComponentInParent<vThirdPersonController>();
        if (cc != null && cc.currentHealth != cc.originalHealth) {
            cc.AddHealth(healAmount);
            Destroy(rootObject);
        }
    }

}
