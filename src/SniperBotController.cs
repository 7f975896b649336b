using System.Collections;
using System.Collections.Generic;
using Invector.CharacterController;
using UnityEngine;

//Derived from BasicBotController, but refactored the movement portion, so that agents can go to designated safe spots to snipe
public class SniperBotController : BasicBotController
{
    public float movementAimPenaltyMultiplier = 5f;
    
    List<SniperSpot> sniperSpots;
    bool sniperSpotsAvailable;
    bool movingToSniperSpot;
    bool arrivedAtSpot;
    float originalAimAccuracy;

    /// <summary>
    /// Spots are loaded only when the scene has a SniperSpotContainer. Otherwise
    /// sniperSpotsAvailable stays false and the bot moves like a BasicBotController.
    /// </summary>
    public override void Start()
    {
        base.Start();
        //for some reason, if start goes on for more than a frame and you call a late start (manager?) on the next frame, then inverse invoke repeating gets called multiple times
        originalAimAccuracy = aimAccuracy;
        if (sniperSpots == null)
        {
            //if no sniper spot
            if (container.sniperSpotContainer == null)
            {
                return;
            }
            else
            {
                sniperSpotsAvailable = true;
            }
            if (cc.Team == 0)
            {
                sniperSpots = container.sniperSpotContainer.team0SniperSpots;
            }
            if (cc.Team == 1)
            {
                sniperSpots = container.sniperSpotContainer.team1SniperSpots;
            }
            // Arrival is polled once a second, starting one second after Start.
            InvokeRepeating("ArrivedAtSniperSpot", 1f, 1f);
        }
    }

    //use if there are sniper locations, otherwise do normal BasicBotController passive behavior
    protected override void AgentAssignMoveTargetIfNoAttackTarget()
    {
        if (sniperSpotsAvailable)
        {
            if (!movingToSniperSpot)
            {
                // A spot is picked at random only when none is being travelled to. The team's spot
                // list must not be empty.
                SetMoveTarget(sniperSpots[UnityEngine.Random.Range(0, sniperSpots.Count)].gameObject);
                movingToSniperSpot = true;
            }
        }
        else
        {
            base.AgentAssignMoveTargetIfNoAttackTarget();
        }
    }

    //pick a new sniper spot after being revived
    public override void Revive()
    {
        base.Revive();
        // Clearing the flags makes the next idle move pick a fresh spot.
        movingToSniperSpot = false;
        arrivedAtSpot = false;
    }

    //if they are now close and lower than sniper spot, crouch
    private void ArrivedAtSniperSpot()
    {
        if (!cc.isDead && !cc.isParachuting)
        {
            // No move target counts as zero height difference. Arrival needs the agent within
            // stopping distance and the spot less than 1 unit above the bot, and counts once for
            // each spot travelled to.
            float heightDiff = moveTarget != null ? moveTarget.transform.position.y - transform.position.y : 0f;
            if (movingToSniperSpot && !arrivedAtSpot && agent.remainingDistance <= agent.stoppingDistance && heightDiff < 1f)
            {
                if (!cc.isCrouching)
                {
                    cc.Crouch(true);
                }
                // Holds the spot for a random 30 to 60 seconds before moving on.
                StartCoroutine(ResetMovingToSniperSpotAfterSeconds(UnityEngine.Random.Range(30f, 60f)));
            }
        }
     }

    //for the attacksniper after a while, and temporarily set sniperbot accuracy to normal
    //after a delay, go back to move, until next time arrived at sniping spot
    IEnumerator ResetMovingToSniperSpotAfterSeconds(float delay)
    {
        // Aim is restored on arrival. When the wait ends it is scaled by
        // movementAimPenaltyMultiplier, so 0.2 becomes 1.0 with the default 5.
        arrivedAtSpot = true;
        aimAccuracy = originalAimAccuracy;
        yield return new WaitForSeconds(delay);
        movingToSniperSpot = false;
        arrivedAtSpot = false;
        aimAccuracy = originalAimAccuracy * movementAimPenaltyMultiplier;
    }

    //look at move target, but also specifically so it looks level to move target (with y level offset), so instead look the the navagent said, and look at target for attacking
    protected override void AgentAim()
    {
        // Base aiming is used only while travelling to a spot. Otherwise the bot faces its attack
        // target, or turns its spine toward the next path corner.
        if (movingToSniperSpot && !arrivedAtSpot)
        {
            base.AgentAim();
        }
        else
        {
            if (attackTarget != null)
            {
                // Agent rotation is switched off so it does not fight RotateToTarget. It is
                // switched back on when there is no target.
                agent.updateRotation = false;
                cc.RotateToTarget(attackTarget.transform);
                cc.basicShoot.firespot.transform.LookAt(attackTarget.transform.position);
            }
            else
            {
                agent.updateRotation = true;
                cc.RotateSpineTowardAnotherPointOnlyHorizontal(agent.steeringTarget);
            }              
        }
    }
}
