using UnityEngine;

public class BulletImpactForceTransfer : MonoBehaviour
{
    /// <summary>
    /// The last bullet hit on this body part: set by BasicTracer, read by BasicDeath and BodyPool to
    /// push the ragdoll.
    /// </summary>
    public float timeOfHit;
    public Vector3 bulletImpactForce;
    public Vector3 position;
}
