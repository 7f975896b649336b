/*
 * Logs each collision and makes this collider ignore any object that carries Bullet_Nav_CS, so
 * such projectiles pass through after their first contact.
 */
using UnityEngine;
using RenveVex.KTP;

public class BasicInvisibleWall : MonoBehaviour {
    Collider col;

    private void Awake() {
        col = GetComponent<Collider>();
    }

    private void OnCollisionEnter(Collision collision) {
        Debug.Log("Collision: " + collision.gameObject.name);

        if(collision.gameObject.GetComponent<Bullet_Nav_CS>() != null) {
            Debug.Log("Ignore collision on " + collision.gameObject.name);
            Physics.IgnoreCollision(collision.collider, col);
        }
    }
}
