/*
 * Keeps an object pinned in place until a vehicle, rocket or bullet hits it, then lets physics
 * throw it, plays a sound and switches off its light. Awake freezes the Rigidbody and adds a
 * mostly spatial AudioSource. OnCollisionEnter calls Broken at most once, guarded by isLiving.
 */
using UnityEngine;
using UnityEngine.Audio;
using Invector.CharacterController;
using RenveVex.KTP;

public class DislodgeOnRunover : MonoBehaviour
{
    [HeaderAttribute("Audio")]
    public AudioMixerGroup SE;
    public AudioClip dislodgeSound;

    private Rigidbody rb;
    private AudioSource source;
    /// <summary>
    /// Cleared by Broken, so later hits are ignored and the object breaks only once.
    /// </summary>
    private bool isLiving = true;

    private void Awake() {
        rb = GetComponent<Rigidbody>();
        if( rb == null )
        {
            Debug.LogError("Missing rigidbody");
        }
        else
        {
            // FreezeAll pins position and rotation until Broken releases them.
            rb.constraints = RigidbodyConstraints.FreezeAll;
        }

        source = gameObject.AddComponent<AudioSource>();
        source.outputAudioMixerGroup = SE;
        // A spatialBlend of 0.98 makes the sound almost fully 3D, so it fades with distance from
        // the listener.
        source.spatialBlend = 0.98f;
        source.clip = dislodgeSound;
    }

    private void OnCollisionEnter(Collision collision) {
        // The checks run in the order vehicle, rocket, bullet, and the first match breaks the
        // object.
        BasicVehicle bv = GetBasicVehicleFromCollision(collision);
        if (bv != null && isLiving) {
            Broken(collision.relativeVelocity);
            return;
        }
        BasicRocket br = collision.gameObject.GetComponent<BasicRocket>();
        if (br != null && isLiving) {
            Broken(collision.relativeVelocity);
            return;
        }
        Bullet_Nav_CS bullet = collision.gameObject.GetComponent<Bullet_Nav_CS>();
        if (bullet != null && isLiving)
        {
            Broken(collision.relativeVelocity);
            return;
        }
    }

    private void Broken(Vector3 impactVelocity) {
        rb.constraints = RigidbodyConstraints.None;
        // Relative impact velocity is applied as a force, so a faster hit pushes the object
        // harder.
        rb.AddForce(impactVelocity);
        isLiving = false;

        source.Play();
        DisableAnyAttachedLights();
    }

    private void DisableAnyAttachedLights() {
        // Only the first Light found, on this object or a child, is switched off.
        Light l = gameObject.GetComponentInChildren<Light>();
        if (l != null) {
            l.enabled = false;
        }
    }

    private BasicVehicle GetBasicVehicleFromCollision(Collision collision) {
        // Searching up the hierarchy and then down means a hit from any part of a vehicle counts.
        BasicVehicle bv = collision.gameObject.GetComponentInParent<BasicVehicle>();
        if (bv == null) {
            bv = collision.gameObject.GetComponentInChildren<BasicVehicle>();
        }
        return bv;
    }
}
