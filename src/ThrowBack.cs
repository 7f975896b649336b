using Invector.CharacterController;
using UnityEngine;

public class ThrowBack : MonoBehaviour
{
    private SphereCollider col;
    public Rigidbody rb;
    public float pickupRadius=3;

    private void Awake()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        // The pickup trigger is added at runtime. Its radius is in the object's local scale.
        col = gameObject.AddComponent<SphereCollider>();
        // pickupRadius is read only here, so later changes don't resize the trigger.
        col.radius = pickupRadius;
        col.isTrigger = true;
    }

    //This method calls when the AI-Controlled character comes in contact with this object
    private void OnTriggerEnter(Collider other)
    {
        BasicBotController bot = other.gameObject.GetComponentInParent<BasicBotController>();
        if (bot != null)
        {
            MakeBotThrowBack(bot);
        }
    }

    //This method calls to make the AI-Controlled character throw back
    private void MakeBotThrowBack(BasicBotController bbc)
    {
        if (rb != null)
        {
            // A squared speed above 2 means faster than about 1.41 units per second. A moving
            // object is ignored.
            if (rb.velocity.sqrMagnitude > 2f)
            {
                return;
            }
        }

        vThirdPersonController cc = bbc.GetComponent<vThirdPersonController>();
        //checks that the character is alive
        if (cc != null && !cc.isDead)
        {
            //if the bot has an attack target
            if (bbc.attackTarget != null)
            {
                // A bot with no attack target throws toward null.
                cc.ThrowBackTowardTarget(bbc.attackTarget);
            }

            else cc.ThrowBackTowardTarget(null);
        }
    }

}
