/*
 * Fires rate-limited machine-gun shots from the object it sits on. Each accepted Shoot call spawns
 * a tracer projectile with random spread, plays the fire sound and shows a muzzle flash. Awake
 * builds the AudioSource from the inspector settings and looks up the impact-effects object that
 * every tracer receives.
 */
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.Audio;
 
public class BasicAirplaneMachinegun : MonoBehaviour
{
 
    public GameObject muzzleFlash;
    public GameObject tracerEffect;
    public float damage = 20f;
    public float fireRate = 7f;
    public float range = 5000f;
    public float spreadFactor = 0.02f;
    public float radius = 30;
    [HideInInspector]
    public vThirdPersonController damageSource;
    [HideInInspector]
    public static BasicProjectileImpact projectileEffects;
    public AudioClip fire;
    public AudioMixerGroup SE;
    public float spatialBlend = 0.75f;
    public float audioRange = 10000f;
 
 
    private AudioSource weaponAudio;
    private int playerLayerMask = 1 << 8;
    private float timeToNextFire;
    private float timeSinceLastShot;
    private GameObject firespot;
    private GameObject muzzlespot;
 
    private void Awake()
    {
        firespot = gameObject;
        muzzlespot = gameObject;
 
        weaponAudio = gameObject.AddComponent<AudioSource>();
        weaponAudio.playOnAwake = false;
        weaponAudio.clip = fire;
        weaponAudio.maxDistance = audioRange;
        weaponAudio.spatialBlend = spatialBlend;
        weaponAudio.panStereo = 1;
        weaponAudio.outputAudioMixerGroup = SE;
        projectileEffects = FindObjectOfType<BasicProjectileImpact>();
 
    }
 
    public void Shoot()
    {
        if (Time.time >= timeToNextFire)
        {
            var gunTransform = muzzlespot.transform;
            // Calls that arrive early are ignored. With fireRate 7, shots are at least 1/7 of a
            // second, about 0.143 seconds, apart.
            timeToNextFire = Time.time + 1f / fireRate;
            var shotDirection = muzzlespot.transform.forward;
            // Each axis of the unit forward vector shifts by up to spreadFactor and the result is
            // not renormalised, so with 0.02 the aim wanders by at most a couple of degrees.
            shotDirection.x += Random.Range(-spreadFactor, spreadFactor);
            shotDirection.y += Random.Range(-spreadFactor, spreadFactor);
            shotDirection.z += Random.Range(-spreadFactor, spreadFactor);
            if (tracerEffect != null)
            {
                var tracer = Instantiate(tracerEffect, muzzlespot.transform.position, Quaternion.LookRotation(shotDirection));
                // The tracer prefab needs a Rigidbody and a BasicTracer. It is launched at about
                // 1000 units per second along the spread direction.
                tracer.GetComponent<Rigidbody>().AddForce(shotDirection * 1000f, ForceMode.VelocityChange);
                tracer.GetComponent<BasicTracer>().SetTracer(false, damage, damageSource, muzzlespot.transform, projectileEffects);
            }
            weaponAudio.Play();
            timeSinceLastShot = Time.time;
 
            if (muzzleFlash != null)
            {
                var muzzle = Instantiate(muzzleFlash, muzzlespot.transform.position, Quaternion.LookRotation(muzzlespot.transform.forward));
                // Parented so the flash follows the moving plane. It is removed after three
                // seconds.
                muzzle.transform.parent = muzzlespot.transform;
                Destroy(muzzle, 3);
            }
 
            muzzlespot.transform.SetPositionAndRotation(gunTransform.position, gunTransform.rotation);
        }
    }
}
