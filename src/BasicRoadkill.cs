/*
 * Makes the root's BasicDeathAI die when an object whose name contains MarkV collides with it.
 */
using UnityEngine;

public class BasicRoadkill : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.name.Contains("MarkV"))
        {
            transform.root.GetComponent<BasicDeathAI>().Die();
        }
    }
}
