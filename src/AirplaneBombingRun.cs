/*
 * Flies a spawned plane toward a ground point, brings it down to 40 units above that point, drops
 * a timed stick of bombs once it is close enough horizontally, then pulls up if something lies
 * ahead of the nose. Awake aims the plane, adds a gravity-free Rigidbody, fixes the descent rate
 * and schedules destruction. FixedUpdate controls height and sets the velocity along the nose,
 * while Update watches the drop distance and runs the pull-up. The bombsDroped flag switches the
 * plane from descending to climbing.
 */
using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class AirplaneBombingRun : MonoBehaviour
{
    public float lifetime = 60;
    public GameObject nose;
    internal vThirdPersonController damageSource;
    public float bombDropDistance = 50;
    public GameObject bomb;
    public float bombDropForwardSpeed = 100;
    public GameObject bombBay;
    public float pullUpSpeed = 10;
    public float bombDropDelay = 0.1f;
    public int bombCount = 5;
    [Tooltip("Flying speed, metres per second")]
    public float speed = 100f;
    [HideInInspector]
    public Vector3 target;
 
    private Rigidbody rb;
    private Rigidbody bombRb;
    /// <summary>
    /// Set by the first DropBomb call. It ends the descent, enables the pull-up and stops
    /// CheckIfWithinBombDropDistance from starting more release coroutines.
    /// </summary>
    private bool bombsDroped = false;
    private float descentRate;
    private bool descentComplete = false;
    private bool raycasted = false;
    /// <summary>
    /// Decided once, by the single nose raycast taken on the first frame after the drop.
    /// </summary>
    private bool planeGonnaHitSomethingSoPullTheFuckUp = false;
 
    void Awake()
    {
        transform.LookAt(target);
 
        rb = gameObject.AddComponent<Rigidbody>();
        rb.useGravity = false;
 
        descentRate = CalculateDescentRate();
        Destroy(gameObject, lifetime);
    }
 
    void Update()
    {
        CheckIfWithinBombDropDistance();
 
        FlyUpwardAfterBombdrop();
    }

    /// <summary>
    /// Flies along the nose at speed, coming down to 40 above the target before the drop.
    /// </summary>
    void FixedUpdate()
    {
        FlyDownwardBeforeBombDrop();
        rb.velocity = transform.forward * speed;
    }
 
    private void FlyDownwardBeforeBombDrop()
    {
        if (!bombsDroped)
        {
            // Each step moves the plane along its own up axis by descentRate per second. When it
            // reaches 40 above target, descentComplete latches and the height is pinned there
            // every step until the drop.
            if (transform.position.y > target.y + 40 && !descentComplete)
            {
                transform.Translate(new Vector3(0, descentRate * Time.deltaTime, 0), Space.Self);
            }
            else
            {
                descentComplete = true;
                Vector3 pos = transform.position;
                pos.y = Mathf.Clamp(transform.position.y, target.y + 40, target.y + 40);
                transform.position = pos;
            }
 
        }
    }
 
    private void FlyUpwardAfterBombdrop()
    {
        if (!bombsDroped) return;
        if (!raycasted)
        {
            raycasted = true;
            RaycastHit hit;
            if(Physics.Raycast(nose.transform.position, nose.transform.forward, out hit, 1000))
            {
                planeGonnaHitSomethingSoPullTheFuckUp = true;
            }
        }
 
 
        if (planeGonnaHitSomethingSoPullTheFuckUp)
        {
            var pitchAfterPull = transform.rotation.eulerAngles.x + (-pullUpSpeed * Time.deltaTime);
            // eulerAngles.x reads 330–360 while the nose is up to 30 degrees above level and 0–90
            // while it points down, so a nose-down plane also pulls up and the climb stops at 30
            // degrees. With pullUpSpeed 10 at 60 fps, each frame adds about 0.17 degrees.
            if (Mathf.DeltaAngle(0f, pitchAfterPull) > -30)
            {
                transform.Rotate(new Vector3(-pullUpSpeed * Time.deltaTime, 0f, 0), Space.Self);
            }
        }
    }
 
    private float CalculateDescentRate()
    {
        Vector2 planePosition = new Vector2(transform.position.x, transform.position.z);
        Vector2 targetPosition = new Vector2(target.x, target.z);
        float height = (transform.position.y - target.y) - 40;
        float distance = (Vector2.Distance(planePosition, targetPosition)) - bombDropDistance;
        // Example: a plane 240 above the target and 1050 away horizontally, with bombDropDistance
        // 50, gives height 200 and distance 1000, so the rate is -5, five units down per second.
        return -(distance / height);
    }
 
    private void CheckIfWithinBombDropDistance()
    {
        if (!bombsDroped)
        {
            Vector2 planePosition = new Vector2(transform.position.x, transform.position.z);
            Vector2 targetPosition = new Vector2(target.x, target.z);
            float distance = Vector2.Distance(planePosition, targetPosition);
            // Uses horizontal distance only, so the plane's height does not delay the drop.
            if (distance < bombDropDistance)
            {
                // The coroutine's first DropBomb runs before StartCoroutine returns and sets
                // bombsDroped at once, so only one release starts.
                StartCoroutine(ReleaseBombs());
            }
        }
    }
 
    private void DropBomb()
    {
        bombsDroped = true;
        var droppedBomb = Instantiate(bomb, bombBay.transform.position, transform.rotation);
        droppedBomb.GetComponent<BasicGrenade>().SetDamageSource(damageSource);
        if (droppedBomb != null)
        {
            var bombRb = droppedBomb.GetComponent<Rigidbody>();
            bombRb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            bombRb.useGravity = true;
            // Pushes the new bomb forward by bombDropForwardSpeed so it leaves along the plane's
            // heading.
            bombRb.AddForce(transform.forward * bombDropForwardSpeed, ForceMode.VelocityChange);
        }
    }
    public void FaceTarget()
    {
        // Drops the height difference so the plane turns only about the vertical axis and ends
        // level.
        Vector3 lookPos = target - transform.position;
        lookPos.y = 0;
        Quaternion rotation = Quaternion.LookRotation(lookPos);
        transform.rotation = rotation;
    }
 
    private IEnumerator ReleaseBombs()
    {
        var x = 0;
        // With bombCount 5 and bombDropDelay 0.1, bombs fall 0, 0.1, 0.2, 0.3 and 0.4 seconds
        // after the release starts.
        while (x < bombCount)
        {
            DropBomb();
            yield return new WaitForSeconds(bombDropDelay);
            x++;
        }
    }
}
