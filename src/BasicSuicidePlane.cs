/*
 * Flies a plane straight at a point at constant speed until it crashes or its lifetime ends, and a
 * child BasicExplodeOnCollision handles the blast. Awake schedules destruction and sets the blend
 * and range of every child AudioSource. Start aims the plane and adds a gravity-free Rigidbody.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;
 
public class BasicSuicidePlane : MonoBehaviour
{
 
    public float lifetime = 60;
    public GameObject nose;
    internal vThirdPersonController damageSource;
    public float spatialBlend = 0.75f;
    public float audioRange = 10000f;
    [Tooltip("Flying speed, metres per second")]
    public float speed = 100f;
    [HideInInspector]
    public Vector3 target;
 
    private Rigidbody rb;
    private Collider collider;
    private bool armed = false;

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
    /// Dives along the nose, which Start pointed at the target. BasicExplodeOnCollision on the
    /// plane blows it up on impact and credits the kills to damageSource.
    /// </summary>
    void Update()
    {
        if (!armed)
        {
            // Done on the first Update rather than in Awake, so that a damageSource assigned after
            // instantiation is the one passed on.
            armed = true;
            BasicExplodeOnCollision explosive = GetComponentInChildren<BasicExplodeOnCollision>();
            if (explosive != null)
                explosive.damageSource = damageSource;
        }
        rb.velocity = transform.forward * speed;
    }
 
    void Start()
    {
        transform.LookAt(target);
 
        rb = gameObject.AddComponent<Rigidbody>();
        rb.useGravity = false;
 
        collider = gameObject.GetComponentInChildren<Collider>();
    }
 
    public void FaceTarget()
    {
        Vector3 lookPos = target - transform.position;
        // Keeps only the horizontal heading, which leaves the plane level.
        lookPos.y = 0;
        Quaternion rotation = Quaternion.LookRotation(lookPos);
        transform.rotation = rotation;
    }
 
 
}
