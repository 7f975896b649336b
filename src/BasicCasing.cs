/*
 * Ejects a spent casing with a physics impulse and plays a slightly pitched sound on its first
 * qualifying collision. ThrowCasing and ThrowCasingUp clear the velocity, push the body and can
 * spin it. They also re-arm the sound flag that OnCollisionEnter clears after one play, so the
 * same object can be thrown again.
 */
using UnityEngine;

public class BasicCasing : MonoBehaviour
{
    private AudioSource source;
    private GameObject parent;
    private Rigidbody rb;
    private Collider col;

    public bool spin = true;

    bool playCasingSound = true;

    private float timeCasingWasThrown;

    void Start()
    {
        source = gameObject.GetComponent<AudioSource>();
    }

    void Awake()
    {
        // Awake runs on creation, before Start, so rb is ready for a throw called right after the
        // casing is spawned; the audio source is only fetched later in Start.
        rb = gameObject.GetComponent<Rigidbody>();
        col = gameObject.GetComponent<CapsuleCollider>();
    }

    public void ThrowCasing()
    {
        timeCasingWasThrown = Time.time;

        playCasingSound = true;

        rb.velocity = Vector3.zero;

        // VelocityChange ignores mass: the casing gets 2 units/s along its local right plus 4
        // units/s downward, whatever its weight.
        rb.AddForce(transform.right * 2 + -transform.up * 4, ForceMode.VelocityChange);

        if (spin)
        {
            rb.AddTorque(transform.right * Random.Range(-150f, 150f));
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // The 0.1 s window after ThrowCasing skips contacts made at the moment of ejection, and
        // hits on objects tagged Player never make a sound.
        if (playCasingSound && source != null && collision.gameObject.tag != "Player" && Time.time > timeCasingWasThrown + 0.1f)
        {
            source.pitch = Random.Range(0.9f, 1.1f);
            source.Play();
            playCasingSound = false; // only play the sound once if an object is wedged between two other objects
        }
    }

    public void ThrowCasingUp() // for gun attached to vehicles, not the character (their coord system is different)
    {
        playCasingSound = true;

        rb.velocity = Vector3.zero;

        rb.AddForce(Vector3.up * 5, ForceMode.VelocityChange);

        if (spin)
        {
            rb.AddTorque(transform.right * Random.Range(-150f, 150f));
        }
    }
}
