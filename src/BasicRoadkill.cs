using UnityEngine;

public class BasicRoadkill : MonoBehaviour
{
    void OnCollisionEnter(Collision obj)
    {
        // Any object whose name contains "MarkV" counts. The root must have a BasicDeathAI.
        if (obj.gameObject.name.Contains("MarkV"))
        {
            transform.root.GetComponent<BasicDeathAI>().Die();
        }
    }
}
