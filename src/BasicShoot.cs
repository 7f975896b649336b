using Invector.CharacterController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A soldier's weapon: one on each child of the soldier's BasicWeaponContainer. The controller
/// calls Shoot and Reload; Shoot fires pooled tracers, flames or rockets from the firespot, with a
/// spread from standingAccuracy.
/// </summary>
public class BasicShoot : MonoBehaviour
{
    [Header("Weapon")]
    public string weaponName;
    public Sprite icon;
    [Tooltip("Animator WeaponType. 5 is the flamethrower, 6 (SpecialAbilityEnum.WeaponType.TANK_SHELL) fires rocketPrefab")]
    public int weaponType;
    public float damage = 25f;
    public int capacity = 10;
    public int currentAmmo = 10;
    public int ammoReserve = 50;
    public int maxAmmoReserveMultiplier = 5;
    [Tooltip("Spread added to each axis of the shot direction. Lower means MORE accurate")]
    public float standingAccuracy = 0.02f;
    [Tooltip("Shots per second")]
    public float fireRate = 5f;
    [Tooltip("Seconds a reload takes")]
    public float reloadDelay = 2f;
    public bool isSemi;
    public bool scoped;
    [Tooltip("Overlay shown by BasicPlayerUI.SetScopeOverlay while scoped in")]
    public Sprite scopeOverlay;
    public bool bayonet;

    [Header("Projectiles")]
    [Tooltip("Rocket or shell (BasicRocket) fired instead of a tracer")]
    public GameObject rocketPrefab;
    [Tooltip("Bullet (BasicTracer) or flame (BasicFlames)")]
    public GameObject tracerEffect;
    [Tooltip("Muzzle velocity of a bullet, metres per second")]
    public float bulletSpeed = 300f;
    [Tooltip("Number of pooled bullets")]
    public int tracerPoolSize = 20;
    [Tooltip("Speed of a flame, metres per second")]
    public float flameSpeed = 25f;
    public float flameRange = 30f;
    public GameObject muzzleFlash;
    public GameObject casingPrefab;
    public int casingPoolSize = 10;

    [Header("Aiming")]
    public GameObject firespot;
    public GameObject muzzlespot;
    [Tooltip("Rest rotation of the muzzle, local euler angles")]
    public Vector3 muzzleForward;
    public Transform crosshair3D;
    [HideInInspector]
    public bool isBeingUsedInFirstPerson;
    [HideInInspector]
    public bool isReloading;

    [Header("Audio")]
    public AudioClip fireSound;
    public AudioClip reloadSound;
    public AudioClip holsterSound;

    private AudioSource source;
    private bool isPlayerWeapon;
    private float nextTimeToFire;
    // Spread scale from the weaponAccuracyModifier setting: 1 at the default 5, 0 at 10, 2 at 0.
    private float accuracyScale = 1f;
    // Bumped to cancel a running Reload coroutine.
    private int reloadGeneration;

    private List<BasicTracer> tracerPool = new List<BasicTracer>();
    private int tracerIndex;
    private List<BasicCasing> casingPool = new List<BasicCasing>();
    private int casingIndex;
    private bool casingsEnabled;
    private BasicProjectileImpact projectileImpact;

    void Awake()
    {
        source = GetComponent<AudioSource>();
        float modifier = Mathf.Clamp(PlayerPrefs.GetFloat("weaponAccuracyModifier", 5f), 0f, 10f);
        accuracyScale = (10f - modifier) / 5f;
    }

    void Start()
    {
        // The bayonet credits its kills to whoever carries this weapon.
        vThirdPersonController shooter = GetShooter();
        foreach (Bayonet blade in GetComponentsInChildren<Bayonet>(true))
        {
            blade.damageSource = shooter;
        }
    }

    void OnDisable()
    {
        // A weapon put away or hidden mid-reload would otherwise stay reloading forever.
        if (isReloading)
        {
            CancelReload();
        }
    }

    void OnDestroy()
    {
        // Pooled bullets in flight are not children any more and would outlive the weapon.
        foreach (BasicTracer tracer in tracerPool)
        {
            if (tracer != null)
                Destroy(tracer.gameObject);
        }
        tracerPool.Clear();
    }

    /// <summary>
    /// Fires one shot when the weapon is ready and returns whether it fired. An empty magazine
    /// starts a reload instead when there is reserve ammo.
    /// </summary>
    public bool Shoot()
    {
        if (isReloading)
            return false;
        if (currentAmmo <= 0)
        {
            if (ammoReserve > 0 && isActiveAndEnabled)
                StartCoroutine(Reload());
            return false;
        }
        // The small tolerance keeps a caller that waits exactly 1 / fireRate from missing a shot.
        if (Time.time + 0.0001f < nextTimeToFire)
            return false;
        if (firespot == null)
            return false;

        nextTimeToFire = Time.time + 1f / fireRate;
        currentAmmo--;

        vThirdPersonController shooter = GetShooter();
        Vector3 direction = ShotDirection(shooter);
        float shotDamage = damage * (shooter != null ? shooter.damageMultiplier : 1f);

        if (rocketPrefab != null)
        {
            FireRocket(direction, shooter);
        }
        else if (tracerEffect != null)
        {
            if (tracerEffect.GetComponent<BasicFlames>() != null)
                FireFlame(direction, shotDamage, shooter);
            else
                FireTracer(direction, shotDamage, shooter);
        }

        ShowMuzzleFlash(direction);
        EjectCasing();
        PlayFireSound();
        UpdateAmmoUI(shooter);
        return true;
    }

    /// <summary>
    /// Moves rounds from the reserve into the magazine after reloadDelay. Does nothing while a
    /// reload runs, with a full magazine or with no reserve.
    /// </summary>
    public IEnumerator Reload()
    {
        if (isReloading || currentAmmo >= capacity || ammoReserve <= 0)
            yield break;

        isReloading = true;
        int generation = ++reloadGeneration;
        PlaySound(reloadSound);

        vThirdPersonController shooter = GetShooter();
        BasicPlayerUI ui = GetPlayerUI(shooter);
        if (ui != null)
            ui.StartCoroutine(ui.PlayReloadTimer(reloadDelay));

        yield return new WaitForSeconds(reloadDelay);

        // Cancelled meanwhile by ResetAmmoAndReloading or by the weapon being put away.
        if (generation != reloadGeneration)
            yield break;

        int rounds = capacity - currentAmmo;
        if (rounds > ammoReserve)
            rounds = ammoReserve;
        currentAmmo += rounds;
        ammoReserve -= rounds;
        isReloading = false;
        UpdateAmmoUI(GetShooter());
    }

    /// <summary>
    /// Cancels a running reload and fills the magazine; the reserve is left as it is.
    /// </summary>
    public void ResetAmmoAndReloading()
    {
        CancelReload();
        currentAmmo = capacity;
    }

    /// <summary>
    /// Shows the 3D crosshair again (after a vehicle hid it) when the crosshair3DToggle setting is
    /// on.
    /// </summary>
    public void Enable3DCrosshair()
    {
        if (crosshair3D == null)
            return;
        MeshRenderer mesh = crosshair3D.GetComponent<MeshRenderer>();
        if (mesh != null)
            mesh.enabled = PlayerPrefs.GetInt("crosshair3DToggle", 0) == 1;
    }

    /// <summary>
    /// A player's weapon keeps the player's ammo text and reload timer up to date.
    /// </summary>
    public void SetIsPlayerWeapon(bool value)
    {
        isPlayerWeapon = value;
    }

    /// <summary>
    /// Makes the casings this weapon ejects: inactive children until they are thrown.
    /// </summary>
    public void InitializeCasingPool()
    {
        casingsEnabled = true;
        if (casingPrefab == null || casingPool.Count > 0)
            return;
        for (int i = 0; i < casingPoolSize; i++)
        {
            GameObject casing = Instantiate(casingPrefab, transform);
            casing.SetActive(false);
            casingPool.Add(casing.GetComponent<BasicCasing>());
        }
        casingIndex = 0;
    }

    /// <summary>
    /// Removes every casing of this weapon, thrown or not, and stops ejecting them.
    /// </summary>
    public void DestroyCasings()
    {
        casingsEnabled = false;
        foreach (BasicCasing casing in casingPool)
        {
            if (casing != null)
                Destroy(casing.gameObject);
        }
        casingPool.Clear();
        casingIndex = 0;
    }

    /// <summary>
    /// Starts the bullet ring again from its first bullet.
    /// </summary>
    public void ZeroOutTracerIndex()
    {
        tracerIndex = 0;
    }

    public void PlayHolsterSFX()
    {
        PlaySound(holsterSound);
    }

    private vThirdPersonController GetShooter()
    {
        return GetComponentInParent<vThirdPersonController>();
    }

    private BasicPlayerUI GetPlayerUI(vThirdPersonController shooter)
    {
        if (!isPlayerWeapon || shooter == null || shooter.basicPlayerUI == null)
            return null;
        return shooter.basicPlayerUI;
    }

    private void UpdateAmmoUI(vThirdPersonController shooter)
    {
        BasicPlayerUI ui = GetPlayerUI(shooter);
        if (ui != null)
            ui.UpdateAmmoValues(currentAmmo, ammoReserve);
    }

    private void CancelReload()
    {
        reloadGeneration++;
        if (!isReloading)
            return;
        isReloading = false;
        BasicPlayerUI ui = GetPlayerUI(GetShooter());
        if (ui != null)
            ui.ForceCancelReloadTimer();
    }

    /// <summary>
    /// The firespot's forward with a random offset of up to the spread on each axis. Crouching
    /// and proning narrow the spread, and so does aiming.
    /// </summary>
    private Vector3 ShotDirection(vThirdPersonController shooter)
    {
        float spread = standingAccuracy * accuracyScale;
        if (shooter != null)
        {
            if (shooter.isProning)
                spread *= 0.5f;
            else if (shooter.isCrouching)
                spread *= 0.75f;
            if (shooter.isAiming)
                spread *= 0.5f;
        }
        Vector3 direction = firespot.transform.forward;
        direction.x += Random.Range(-spread, spread);
        direction.y += Random.Range(-spread, spread);
        direction.z += Random.Range(-spread, spread);
        return direction.normalized;
    }

    private void FireRocket(Vector3 direction, vThirdPersonController shooter)
    {
        GameObject rocket = Instantiate(rocketPrefab, firespot.transform.position, Quaternion.LookRotation(direction));
        BasicRocket basicRocket = rocket.GetComponent<BasicRocket>();
        if (basicRocket == null)
            return;
        basicRocket.SetDamageSource(shooter);
        IgnoreShooter(rocket.GetComponent<Collider>(), shooter);
        if (basicRocket.rb != null)
            basicRocket.rb.velocity = direction * basicRocket.speed;
    }

    private void FireFlame(Vector3 direction, float shotDamage, vThirdPersonController shooter)
    {
        // Flames are not pooled: BasicFlames destroys itself when it burns out.
        GameObject flame = Instantiate(tracerEffect, firespot.transform.position, Quaternion.LookRotation(direction));
        IgnoreShooter(flame.GetComponent<Collider>(), shooter);
        flame.GetComponent<BasicFlames>().SetFire(false, shotDamage, flameRange, shooter, transform);
        Rigidbody rb = flame.GetComponent<Rigidbody>();
        if (rb != null)
            rb.velocity = direction * flameSpeed;
    }

    private void FireTracer(Vector3 direction, float shotDamage, vThirdPersonController shooter)
    {
        BasicTracer tracer = LaunchPooledTracer(firespot.transform.position, direction, shotDamage, shooter);

        // The player's firespot is on the camera, so a harmless dummy bullet flies from the
        // muzzle to show where the shot came from; the real one hides it where it hits.
        if (isPlayerWeapon && muzzlespot != null && firespot.GetComponentInParent<BasicShoot>() != this)
        {
            tracer.dummyTracer = LaunchPooledTracer(muzzlespot.transform.position, direction, 0f, shooter);
        }
    }

    private BasicTracer LaunchPooledTracer(Vector3 position, Vector3 direction, float shotDamage, vThirdPersonController shooter)
    {
        BasicTracer tracer = NextTracer();
        GameObject bullet = tracer.gameObject;
        bullet.transform.parent = null;
        bullet.transform.SetPositionAndRotation(position, Quaternion.LookRotation(direction));
        bullet.SetActive(true);
        // Pooled bullets are children of the soldier, whose colliders may have been switched off
        // wholesale (SetActiveOnAllColliders) while the bullets waited in the pool.
        Collider bulletCollider = bullet.GetComponent<Collider>();
        if (bulletCollider != null)
            bulletCollider.enabled = true;

        if (projectileImpact == null)
            projectileImpact = FindObjectOfType<BasicProjectileImpact>();
        tracer.SetTracer(true, shotDamage, shooter, transform, projectileImpact);
        tracer.ccToIgnore = shooter;
        tracer.dummyTracer = null;

        Rigidbody rb = bullet.GetComponent<Rigidbody>();
        if (rb != null)
            rb.velocity = direction * bulletSpeed;
        return tracer;
    }

    /// <summary>
    /// The next bullet of the ring, preferring one that is not in flight. The ring is made on the
    /// first shot, and a bullet destroyed meanwhile is made again.
    /// </summary>
    private BasicTracer NextTracer()
    {
        if (tracerPool.Count == 0)
        {
            int size = tracerPoolSize > 0 ? tracerPoolSize : 1;
            for (int i = 0; i < size; i++)
            {
                tracerPool.Add(MakeTracer());
            }
            tracerIndex = 0;
        }
        if (tracerIndex >= tracerPool.Count)
            tracerIndex = 0;

        int chosen = tracerIndex;
        for (int i = 0; i < tracerPool.Count; i++)
        {
            int index = (tracerIndex + i) % tracerPool.Count;
            if (tracerPool[index] == null || !tracerPool[index].gameObject.activeSelf)
            {
                chosen = index;
                break;
            }
        }
        if (tracerPool[chosen] == null)
            tracerPool[chosen] = MakeTracer();
        tracerIndex = (chosen + 1) % tracerPool.Count;
        return tracerPool[chosen];
    }

    private BasicTracer MakeTracer()
    {
        GameObject bullet = Instantiate(tracerEffect, transform);
        bullet.SetActive(false);
        return bullet.GetComponent<BasicTracer>();
    }

    private void IgnoreShooter(Collider projectileCollider, vThirdPersonController shooter)
    {
        if (projectileCollider == null || shooter == null)
            return;
        Collider shooterCollider = shooter.GetComponent<Collider>();
        if (shooterCollider != null)
            Physics.IgnoreCollision(shooterCollider, projectileCollider);
    }

    private void ShowMuzzleFlash(Vector3 direction)
    {
        if (muzzleFlash == null || muzzlespot == null)
            return;
        GameObject flash = Instantiate(muzzleFlash, muzzlespot.transform.position, Quaternion.LookRotation(direction));
        // Parented so the flash follows the weapon, and removed after 3 seconds.
        flash.transform.parent = muzzlespot.transform;
        Destroy(flash, 3f);
    }

    private void EjectCasing()
    {
        if (!casingsEnabled || casingPool.Count == 0)
            return;
        if (casingIndex >= casingPool.Count)
            casingIndex = 0;
        BasicCasing casing = casingPool[casingIndex];
        casingIndex = (casingIndex + 1) % casingPool.Count;
        if (casing == null)
            return;
        // Thrown casings leave the weapon so they fall in the world, not with the soldier.
        GameObject shell = casing.gameObject;
        shell.transform.parent = null;
        shell.transform.SetPositionAndRotation(transform.position, transform.rotation);
        shell.SetActive(true);
        Collider shellCollider = shell.GetComponent<Collider>();
        if (shellCollider != null)
            shellCollider.enabled = true;
        casing.ThrowCasing();
    }

    private void PlayFireSound()
    {
        if (source == null)
            return;
        // Without a fire clip, the AudioSource's own clip is the shot.
        if (fireSound != null)
            source.PlayOneShot(fireSound);
        else if (source.clip != null)
            source.Play();
    }

    private void PlaySound(AudioClip clip)
    {
        if (source != null && clip != null)
            source.PlayOneShot(clip);
    }
}
