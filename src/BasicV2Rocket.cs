/*
 * Flies a rocket level toward a point above its target, then turns it slowly down onto the target
 * and plays a warning sound when it is near. Start aims it horizontally, adds a gravity-free
 * Rigidbody and begins the range-waiting coroutine, which hands over to an endless turning
 * coroutine. FixedUpdate keeps the velocity along the nose the whole time.
 */
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
 
public class BasicV2Rocket : MonoBehaviour
{
 
    public float lifetime = 60;
    public float turnToTargetDistance = 500f;
    public float turnSpeed = 3f;
    internal vThirdPersonController damageSource;
    public AudioSource pyschologicalSfx;
    public float spatialBlend = 0.75f;
    public float audioRange = 10000f;
    [Tooltip("Flying speed, metres per second")]
    public float speed = 150f;
    [HideInInspector]
    public Vector3 target;
 
    private bool playedPyschoSFX = false;
    private Rigidbody rb;
    private Collider collider;
    private Vector3 levelTargetPos;

    void Awake()
    {
        Destroy(gameObject, lifetime);
        foreach (AudioSource source in GetComponentsInChildren<AudioSource>(true))
        {
            source.spatialBlend = spatialBlend;
            source.maxDistance = audioRange;
        }
    }

    /// <summary>
    /// Flies along its nose: level at first, as Start points it, then wherever TurnToFaceTarget
    /// turns it.
    /// </summary>
    void FixedUpdate()
    {
        // Start adds the Rigidbody, so physics steps before it are skipped.
        if (rb == null)
            return;
        rb.velocity = transform.forward * speed;
    }
 
    void Start()
    {
        levelTargetPos = new Vector3(target.x, transform.position.y, target.z);
        transform.LookAt(levelTargetPos);
 
        rb = gameObject.AddComponent<Rigidbody>();
        rb.useGravity = false;
 
        collider = gameObject.GetComponentInChildren<Collider>();
 
        StartCoroutine(WaitUntilInRangeAndThenTurnToFaceTarget());
    }
 
    IEnumerator WaitUntilInRangeAndThenTurnToFaceTarget()
    {
        // Checked once per frame. The rocket flies level at its starting height, so this is the
        // horizontal distance.
        while (Vector3.Distance(gameObject.transform.position, levelTargetPos) > turnToTargetDistance)
        {
            yield return null;
        }
        StartCoroutine(TurnToFaceTarget());
        GetComponentInChildren<BasicExplodeOnCollision>().damageSource = damageSource;
    }
 
    IEnumerator TurnToFaceTarget()
    {
        Debug.Log("V2 turning to face target");
        while (true)
        {
            var toTarget = target - transform.position;
            // Turns at most turnSpeed degrees per second: with 3, a 90 degree turn to nose-down
            // takes 30 seconds.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toTarget), Time.deltaTime * turnSpeed);
            // Plays only once, the first time the rocket is within 300 units.
            if (!playedPyschoSFX && Vector3.Distance(transform.position, target) < 300)
            {
                pyschologicalSfx.Play();
                playedPyschoSFX = true;
            }
            yield return null;
        }
    }
}
