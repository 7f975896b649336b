/*
 * A pickup that waits pickUpDelay seconds after it wakes, then resupplies ammo for the first
 * character controller touching its trigger and destroys its root object; if no one takes it, the
 * root is destroyed after destroyTime.
 */
using UnityEngine;
using Invector.CharacterController;

public class BasicAmmoBox : MonoBehaviour {
    public float pickUpDelay = 1.0f;
    public float destroyTime = 60.0f;
    private float timeToPickUp;

    GameObject rootObject;

    public void Awake() {
        rootObject = transform.root.gameObject;
        timeToPickUp = Time.time + pickUpDelay;
        Destroy(rootObject, destroyTime);
    }

    private void OnTriggerEnter(Collider other) {
        if (Time.time < timeToPickUp) {
            return;
        }

        var cc = other.GetComponentInParent<vThirdPersonController>();
        if (cc != null) {
            cc.ResupplyAmmo();

            Destroy(rootObject);
        }
    }
}
