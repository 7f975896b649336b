using UnityEngine;
using UnityEngine.AI;

// attached to AI character, allows their death state to be triggered, still work in progress.

public class BasicDeathAI : MonoBehaviour {

    private Animator anim;
    private NavMeshAgent agent;
    private bool dead;
    private int dieHash = Animator.StringToHash("Die"); // hash for the Die animator parameter 

	// Use this for initialization
	void Start () {
        anim = gameObject.GetComponent<Animator>();
        // Adds a NavMeshAgent if none exists, so agent is never null after Start.
        agent = gameObject.GetComponent<NavMeshAgent>() != null ? gameObject.GetComponent<NavMeshAgent>() : gameObject.AddComponent<NavMeshAgent>();
    }

    /// <summary>
    /// Calling Die before Start throws, because anim and agent are still unset.
    /// </summary>
    public void Die()
    {
        if (!dead)
        {
            dead = true;
            anim.SetTrigger(dieHash);
            // Disabling the agent stops it from moving the body during the death animation.
            agent.enabled = false;
        }
    }
}
