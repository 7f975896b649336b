/*
 * Keeps this object facing a target: each frame it rotates so its forward axis points at the
 * target's transform.
 */
using UnityEngine;
using UnityEngine.AI;

public class BasicLookAt : MonoBehaviour
{
    public GameObject target;
    Animator anim;
    NavMeshAgent agent;

    // Use this for initialization
    void Start()
    {
        anim = this.gameObject.GetComponent<Animator>();
        // Reuses an existing agent and adds one only when none is present.
        agent = this.gameObject.GetComponent<NavMeshAgent>() != null ? this.gameObject.GetComponent<NavMeshAgent>() : this.gameObject.AddComponent<NavMeshAgent>();
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(target.transform);
    }
}
