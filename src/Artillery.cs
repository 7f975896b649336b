/*
 * Launches the object along its local up axis by adding a damped Rigidbody at spawn. Any collision
 * spawns the explosion effect, which is removed after 3 s, and removes the object after 0.5 s.
 */
using UnityEngine;

public class Artillery : MonoBehaviour
{
    public ParticleSystem explosion;
    public float thrust = 50f;
    private Rigidbody rb;
    private CapsuleCollider cap;

    private void Awake() {
        cap = gameObject.GetComponent<CapsuleCollider>();
        rb = gameObject.AddComponent<Rigidbody>();
        rb.drag = 1;
        rb.AddForce(gameObject.transform.up * thrust);
    }

    private void OnCollisionEnter(Collision collision) {
        Destroy(Instantiate(explosion, gameObject.transform.position, Quaternion.Euler(Vector3.up)).gameObject, 3);
        Destroy(gameObject, 0.5f);
    }
}
