/*
 * Flies a plane straight at its target with its guns firing once close, then pulls the nose up
 * whenever something lies ahead. Start aims the plane, adds a gravity-free Rigidbody and copies
 * damageSource and the audio settings into every gun, and Update keeps the velocity along the
 * nose. Each physics step runs descent, firing and climb in that order. descentComplete, set on
 * reaching pullUpDistance above the target, ends the firing and starts the climb.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;
 
public class AirplaneStrafingRun : MonoBehaviour
{
    public GameObject nose;
    public float lifetime = 60;
    public float strafingPullUpSpeed = 0.1f;
    public float pullUpSpeed = 10;
    public float pullUpDistance = 60;
    public float shootDistance = 100f;
    public BasicAirplaneMachinegun[] guns;
    public vThirdPersonController damageSource;
    public float spatialBlend = 0.75f;
    public float audioRange = 10000;
    [Tooltip("Flying speed, metres per second")]
    public float speed = 100f;
    [HideInInspector]
    public Vector3 target;
 
 
    private Rigidbody rb;
 
    private float descentRate;
    private bool descentComplete = false;
 
    void Start()
    {
        transform.LookAt(target);
 
        rb = gameObject.AddComponent<Rigidbody>();
        rb.useGravity = false;
 
        for (int i = 0; i < guns.Length; i++)
        {
            guns[i].damageSource = damageSource;
            guns[i].audioRange = audioRange;
            guns[i].spatialBlend = spatialBlend;
        }
 
    }
 
    void Awake()
    {
        Destroy(gameObject, lifetime);
    }

    /// <summary>
    /// Flies along the nose at speed.
    /// </summary>
    void Update()
    {
        rb.velocity = transform.forward * speed;
    }

    void FixedUpdate()
    {
        FlyDownwardAndStrafeWhenClose();
        ShootWhenClose();
        FlyUpwardAfterStrafe();
    }
 
    private void ShootWhenClose()
    {
        // Fires only while within shootDistance in 3D and still above target.y + pullUpDistance.
        // Each gun's Shoot enforces its own fire rate.
        if (Vector3.Distance(transform.position, target) < shootDistance && !descentComplete)
        {
            for (int i = 0; i < guns.Length; i++)
            {
                // The nose rises once per gun per step: two guns at 0.1 with a 0.02 second step
                // tilt it 0.004 degrees each step.
                transform.Rotate(new Vector3(-strafingPullUpSpeed * Time.deltaTime, 0f, 0), Space.Self);
                guns[i].Shoot();
                guns[i].damageSource = damageSource;
            }
        }
 
    }
 
    private void FlyDownwardAndStrafeWhenClose()
    {
        if (!descentComplete)
        {
            if (transform.position.y > target.y + pullUpDistance && !descentComplete)
            {
                transform.Translate(new Vector3(0, -descentRate * Time.deltaTime, 0), Space.Self);
            }
            else
            {
                descentComplete = true;
                Vector3 pos = transform.position;
                pos.y = Mathf.Clamp(transform.position.y, target.y + pullUpDistance, target.y + pullUpDistance);
                transform.position = pos;
 
            }
        }
    }
 
    private void FlyUpwardAfterStrafe()
    {
        if (!descentComplete) return;
 
        RaycastHit hit;
        // Unlike the bombing run, the ray is cast every step and there is no pitch limit, so the
        // plane keeps turning up while anything lies within 500 units ahead.
        if(Physics.Raycast(nose.transform.position, nose.transform.forward, out hit, 500))
        {
            transform.Rotate(new Vector3(-pullUpSpeed * Time.deltaTime, 0f, 0), Space.Self);
        }
    }
 
    public void FaceTarget()
    {
        Vector3 lookPos = target - transform.position;
        lookPos.y = 0;
        Quaternion rotation = Quaternion.LookRotation(lookPos);
        transform.rotation = rotation;
    }
}
