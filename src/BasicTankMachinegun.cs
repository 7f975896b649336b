/*
 * Fires a vehicle-mounted machine gun, either while the player holds the tank machine-gun key or
 * when other code calls Shoot under AI control. Awake caches parent components, builds a 3D
 * AudioSource and finds the shared impact-effect pool. Shoot rate-limits by fireRate, jitters the
 * muzzle direction and launches a tracer carrying the damage and the vehicle's driver as its
 * source. It then plays the shot sound and a muzzle flash parented to the muzzle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using RenveVex.KTP;

using Invector.CharacterController;
using Invector.Utils;

using Photon.Pun;

public class BasicTankMachinegun : MonoBehaviour {
    public bool useable = true;

    [HideInInspector]
    public bool AIControl = false;
    [HideInInspector]
    public GameObject AITarget;
    [HideInInspector]
    public Image markerImage;
    [HideInInspector]
    public vThirdPersonInput playerInput;


    public GameObject muzzleFlash;

    public GameObject tracerEffect;
    /// <summary>
    /// Static, so all machine guns share one reference, and each Awake reassigns it through
    /// FindObjectOfType.
    /// </summary>
    [HideInInspector]
    public static BasicProjectileImpact projectileEffects;

    public float damage = 20;

    public float fireRate = 7f;
    public float range = 5000f;
    public float AIShootRange = 100f;
    public float spreadFactor = 0.02f;


    public float radius = 30f;

    public AudioClip fire;
    public AudioMixerGroup SE;
    AudioSource weaponAudio;

    int playerLayerMask = 256;//This is "player" in the list of layers, but for some reason this is the correct number. 

    private float timeToNextFire = 0f;

    private float timeSinceLastShot = 0f;

    private float tankAimDelay = 1f;

    private GameObject firespot, muzzlespot;

    private ID_Control_CS idcs;
    private vThirdPersonController targetcc;

    private float timeToNextTankAim = 0f;



    void Awake() {
        idcs = GetComponentInParent<ID_Control_CS>();

        // Needs a Turret_Control_CS on this object or a parent; its marker image is copied once
        // here.
        markerImage = GetComponentInParent<Turret_Control_CS>().markerImage;

        // Both spawn points are this object itself, so tracers and flashes appear at this
        // transform's position and forward direction.
        firespot = this.gameObject;
        muzzlespot = this.gameObject;


        weaponAudio = this.gameObject.AddComponent<AudioSource>();
        weaponAudio.playOnAwake = false;
        weaponAudio.clip = fire;
        weaponAudio.spatialBlend = 1f;
        weaponAudio.panStereo = 1f;
        weaponAudio.outputAudioMixerGroup = SE;

        projectileEffects = FindObjectOfType<BasicProjectileImpact>();
    }

    // Update is called once per frame
    void Update() {
        // playerInput is read every frame, so it must be assigned before the first Update. Under
        // AIControl, firing happens only when other code calls Shoot.
        if (Input.GetKey(playerInput.tankMGFireInput) &&  !AIControl) {
            Shoot();
        }
    }

    public void Shoot() {
        if (!useable) {
            return;
        }

        if (Time.time >= timeToNextFire) {
            Transform muzzletransform = muzzlespot.transform;

            // With fireRate 7, the next shot is allowed about 0.143 s later, so holding the key
            // gives at most about seven shots a second. With fireRate 0, the float division gives
            // infinity and no later shot passes the check.
            timeToNextFire = Time.time + (1/fireRate);

            Vector3 direction = muzzlespot.transform.forward;


            // Each axis of the unit forward vector gets up to plus or minus spreadFactor, so at
            // 0.02 the shot leaves within a few hundredths of the aim line; the vector is not
            // renormalised.
            direction.x += Random.Range(-spreadFactor, spreadFactor);
            direction.y += Random.Range(-spreadFactor, spreadFactor);
            direction.z += Random.Range(-spreadFactor, spreadFactor);

            if(tracerEffect != null) {
                GameObject tracer = Instantiate(tracerEffect, muzzlespot.transform.position, Quaternion.LookRotation(direction));

                // Holds null when the vehicle has no driver; the tracer then carries no damage
                // source.
                vThirdPersonController driver = GetComponentInParent<BasicVehicle>().driver == null ? null : GetComponentInParent<BasicVehicle>().driver;

                // VelocityChange ignores the tracer's mass, giving it a speed of roughly 1000
                // units per second along the jittered direction.
                tracer.GetComponent<Rigidbody>().AddForce(direction * 1000, ForceMode.VelocityChange);

                tracer.GetComponent<BasicTracer>().SetTracer(false, 
                                                             damage,
                                                             driver, 
                                                             muzzlespot.transform, 
                                                             projectileEffects);
            }

            weaponAudio.Play();
            timeSinceLastShot = Time.time;
            if (muzzleFlash != null) {
                GameObject flashInstance = Instantiate(muzzleFlash,
                                                       muzzlespot.transform.position,
                                                       Quaternion.LookRotation(muzzlespot.transform.forward));

                // Parenting keeps the flash on the muzzle while the vehicle moves; it is destroyed
                // after 3 s whatever the particle duration.
                flashInstance.transform.parent = muzzlespot.transform;
                ParticleSystem flashParticles = flashInstance.GetComponent<ParticleSystem>();

                flashParticles.Play();

                Destroy(flashInstance, 3f);
            }

            muzzlespot.transform.SetPositionAndRotation(muzzletransform.position, muzzletransform.rotation);
        }
    }

}
