using UnityEngine;
using UnityEngine.AI;
using Invector.CharacterController;

//note this does NOT use vCharacter controller, you could use this to have the ally look and follow the player, which is important
public class BasicFollowAI : MonoBehaviour
{
    public GameObject target;
    Animator anim;
    NavMeshAgent agent;
    public float stoppingDistance = 3f;

    /// <summary>
    /// Needs target, an Animator and a NavMeshAgent on this object before Start runs.
    /// </summary>
    private void Start()
    {
        anim = GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();
        agent.SetDestination(target.transform.position);
    }

    private void Update()
    {
        if (agent.enabled)
        {
            // Outside stoppingDistance the agent chases and the walk input is 1. Inside it, the
            // agent is pinned to its own position and the input drops to 0.
            if (Vector3.Distance(target.transform.position, transform.position) > stoppingDistance)
            {
                agent.SetDestination(target.transform.position);
                anim.SetFloat("InputVertical", 1);
            }
            else
            {
                agent.SetDestination(transform.position);
                anim.SetFloat("InputVertical", 0);
            }
        }
    }
}
