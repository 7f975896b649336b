/*
 * Steers this object's NavMeshAgent toward a follow target on a fixed interval: set the target
 * first, then begin following, and a coroutine re-aims the agent every tickRate seconds until
 * stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CommandFollowNode : MonoBehaviour
{
    [HideInInspector]
    public GameObject followTarget;
    NavMeshAgent agent;
    bool following;
    public float tickRate = 1f;

    public void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
    }
    public void SetFollowTarget(GameObject followTarget)
    {
        this.followTarget = followTarget;
    }
    public void BeginFollowingTarget()
    {
        following = true;
        StartCoroutine(FollowTarget());
    }
    public void StopFollowingTarget()
    {
        // Clearing the flag ends the loop only at its next check, after the current wait has
        // finished.
        following = false;
    }

    IEnumerator FollowTarget()
    {
        while (following)
        {
            if (agent.isOnNavMesh)
            {
                agent.SetDestination(followTarget.transform.position);
            }

            yield return new WaitForSeconds(tickRate);
        }
    }
}
