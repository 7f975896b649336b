using UnityEngine;

public class BulletImpactForceTransfer : MonoBehaviour
{
    /// <summary>
    /// Holds only the time of a hit. Nothing in this class sets or reads it.
    /// </summary>
    public float timeOfHit;
}
