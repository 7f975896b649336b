/*
 * Logs every collision, then ignores any further contact with that collider unless its object is
 * on the Sightline layer.
 */
using UnityEngine;

public class ReportCollisionObjects : MonoBehaviour
{
    private Collider col;

    private void Awake()
    {
        col = GetComponent<Collider>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // If no Sightline layer exists, NameToLayer gives -1 and every collider is ignored.
        if (collision.gameObject.layer != LayerMask.NameToLayer("Sightline"))
        {
            Physics.IgnoreCollision(col, collision.collider);
        }


        Debug.Log(gameObject.name + " collided with " + collision.gameObject.name);
    }
}
