/*
 * Runs a flame projectile that flies until it touches a non-trigger collider, then plays a child
 * particle system and its sound, shrinks and destroys itself. SetFire records damage, range, the
 * damage source and the launch origin. Each frame Update checks distance travelled before a hit,
 * and after one it checks whether the child effect has ended or the scale has reached zero.
 */
using UnityEngine;

public class BasicFlames : MonoBehaviour
{
    private float damage;
    private Invector.CharacterController.vThirdPersonController damageSource;

    private AudioSource source;
    private Rigidbody rb;
    private Collider col;

    public float shrinkSpeed = 0.01f;

    private float range = 30;

    private float fireTime;

    private Transform parentTransform;

    private bool shouldPool;

    private bool playing = false;

    private Vector3 origin;

    void Awake()
    {
        source = gameObject.GetComponent<AudioSource>();
        // The Rigidbody is added here, not fetched, and made weightless with no drag, so the flame
        // keeps whatever velocity is set on it.
        rb = gameObject.AddComponent<Rigidbody>();
        col = gameObject.GetComponent<Collider>();

        col.isTrigger = true;

        rb.useGravity = false;
        rb.mass = 0.05f;
        rb.drag = 0;
        rb.angularDrag = 0;
    }

    private void Update()
    {
        KillOverDistanceIfNotPlaying();

        ScaleDown();
    }

    void KillOverDistanceIfNotPlaying()
    {
        if (!playing)
        {
            // Squared lengths avoid a square root: with range 30 the flame is destroyed once it is
            // more than 30 units from where SetFire was called.
            if ((origin - transform.position).sqrMagnitude > range * range)
            {
                Destroy(gameObject);
            }
        }

        // Child index 1 is the same flame particle system that OnTriggerEnter starts, so the flame
        // is removed when that effect finishes.
        if (playing && gameObject.transform.GetChild(1).GetComponent<ParticleSystem>().isStopped) // flame is done playing
        {
            Destroy(gameObject);
        }
    }

    void ScaleDown()
    {
        if (playing)
        {
            // Each frame moves the scale a fraction deltaTime × shrinkSpeed of the way to zero, so
            // the shrinking slows as the scale gets small; the particle check above is the other
            // way out.
            transform.localScale = Vector3.Slerp(transform.localScale, new Vector3(0,0,0), Time.deltaTime * shrinkSpeed);

            if (transform.localScale == Vector3.zero)
            {
                Destroy(gameObject);
            }
        }
    }

    internal void SetFire(bool isPooled, float damage, float range, Invector.CharacterController.vThirdPersonController damageSource, Transform parent)
    {
		shouldPool = isPooled;
        fireTime = Time.time;
        parentTransform = parent;
        this.damage = damage;
        this.range = range;
        this.damageSource = damageSource;
        origin = transform.position;
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Other trigger colliders, including other flames whose colliders Awake made triggers, are
        // ignored.
        if (collider.isTrigger)
        {
            return;
        }

        var player = collider.gameObject.GetComponentInParent<Invector.CharacterController.vThirdPersonController>();

        if (player != null)
        {
            player.TakeDamage(damage, damageSource);
            // Parenting to the spine carries the burning flame along with the character. Dividing
            // shrinkSpeed slows the shrink: the default 0.01 becomes about 0.0033 on a character
            // and 0.001 on any other surface.
            transform.parent = player.spine.transform;
            shrinkSpeed /= 3;
        }
        else
        {
            shrinkSpeed /= 10;
        }

        rb.velocity = Vector3.zero;
        rb.useGravity = false;

        var flame = gameObject.transform.GetChild(1).GetComponent<ParticleSystem>();
        flame.Play();
        playing = true;

        source.Play();
    }
}
