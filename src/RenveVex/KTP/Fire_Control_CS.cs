/*
 * Runs the main gun's reload and fire cycle. Update adds frame time until reloadTime passes, shows
 * the progress on the player's reload image, then fires either when the AI checks pass or when the
 * player's shoot key goes down. Awake finds the muzzle, vehicle, damage, turret and cannon scripts
 * through the hierarchy. Get_ID_Script later supplies the ID and AI scripts and, for a tank with
 * no BasicVehicle above, decides between AI and player. The reload image only shows once
 * Find_Image has run.
 */
using UnityEngine;
using UnityEngine.UI;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// Fires the main gun: a shell (Bullet_Nav_CS) is spawned at the muzzle and launched forward.
    /// The player fires with the fire key; the AI fires when its target is visible and the turret
    /// and the barrel point at it. After each shot the gun reloads. The shell carries the driver
    /// as the source of its damage.
    /// </summary>
    public class Fire_Control_CS : MonoBehaviour
    {
        [Header("Fire settings")]
        [Tooltip("Prefab of the shell. (With Bullet_Nav_CS and a Rigidbody)")]
        public GameObject bulletPrefab;
        [Tooltip("Muzzle where the shell is spawned, looking where it flies. This object when not assigned.")]
        public Transform firePoint;
        [Tooltip("Speed of the shell. (Meter per Second)")]
        public float bulletVelocity = 250f;
        [Tooltip("Damage of the shell.")]
        public float attackForce = 100f;
        [Tooltip("Time to reload. (Sec)")]
        public float reloadTime = 4f;
        [Tooltip("Sound of the shot. (Optional)")]
        public AudioClip fireClip;
        [Tooltip("Name of the Image that shows the reloading progress.")]
        public string reloadImageName = "Reloading_Circle";

        [HideInInspector]
        public bool isAI;
        [HideInInspector]
        public vThirdPersonInput playerInput;

        /// <summary>
        /// True at start, so the first shot needs no reload.
        /// </summary>
        private bool isLoaded = true;
        private float loadingCount;
        private Image reloadImage;
        private AudioSource fireAudio;
        private BasicVehicle vehicle;
        private Damage_Control_CS damageScript;
        private Turret_Control_CS turretScript;
        private Cannon_Control_CS cannonScript;
        private ID_Control_CS idScript;
        private AI_Control_CS aiScript;

        void Awake()
        {
            if (firePoint == null)
            {
                firePoint = transform;
            }
            vehicle = GetComponentInParent<BasicVehicle>();
            damageScript = GetComponentInParent<Damage_Control_CS>();
            ID_Control_CS tankIdScript = GetComponentInParent<ID_Control_CS>();
            // The turret and cannon are the first found under the ID object, or under the
            // hierarchy root when there is no ID script.
            Transform tankTransform = tankIdScript ? tankIdScript.transform : transform.root;
            turretScript = tankTransform.GetComponentInChildren<Turret_Control_CS>();
            cannonScript = tankTransform.GetComponentInChildren<Cannon_Control_CS>();
            if (fireClip)
            {
                fireAudio = gameObject.AddComponent<AudioSource>();
                fireAudio.playOnAwake = false;
                fireAudio.clip = fireClip;
                // Fully 3D sound. Without a clip no AudioSource is added and firing is silent.
                fireAudio.spatialBlend = 1f;
            }
        }

        /// <summary>
        /// Called when the player gets in: finds the reloading image among the tank canvas images.
        /// </summary>
        public void Find_Image()
        {
            // When no image of that name is found, reloadImage stays null and Show_Reloading does
            // nothing.
            reloadImage = Turret_Control_CS.Find_Canvas_Image(reloadImageName);
            Show_Reloading();
        }

        void Update()
        {
            if (!isLoaded)
            {
                loadingCount += Time.deltaTime;
                // With reloadTime 4 at 60 frames per second, about 240 frames pass before the gun
                // is loaded. Fire resets the count.
                if (loadingCount >= reloadTime)
                {
                    isLoaded = true;
                }
            }
            if (!isAI)
            {
                Show_Reloading();
            }
            // A key pressed during reload is dropped, not queued, because GetKeyDown is only true
            // in the frame of the press.
            if (!isLoaded)
            {
                return;
            }

            if (isAI)
            {
                if (AI_Is_On_Target())
                {
                    Fire();
                }
            }
            else if (playerInput != null && Input.GetKeyDown(playerInput.shootInput))
            {
                Fire();
            }
        }

        bool AI_Is_On_Target()
        {
            // Without an AI or turret script the AI never fires. A tank with no cannon script
            // counts as aimed in elevation.
            return aiScript && aiScript.detectFlag && !aiScript.noAttack && aiScript.canAim
                && turretScript && turretScript.aiFireFlag
                && (cannonScript == null || cannonScript.isOnTarget);
        }

        void Show_Reloading()
        {
            if (reloadImage)
            {
                // One second into a 4 s reload shows 0.25. A reloadTime of zero or less shows full
                // and avoids dividing by zero.
                reloadImage.fillAmount = (isLoaded || reloadTime <= 0f) ? 1f : loadingCount / reloadTime;
            }
        }

        void Fire()
        {
            // Reload and sound start before the prefab check, so a gun with no prefab still plays
            // and reloads.
            isLoaded = false;
            loadingCount = 0f;
            if (isAI && turretScript)
            {
                turretScript.AI_Random_Offset();
            }
            if (fireAudio)
            {
                fireAudio.Play();
            }
            if (bulletPrefab == null)
            {
                Debug.LogWarning("'Bullet Prefab' is not assigned.");
                return;
            }

            GameObject bulletObject = Instantiate(bulletPrefab, firePoint.position, firePoint.rotation);
            Bullet_Nav_CS bulletScript = bulletObject.GetComponent<Bullet_Nav_CS>();
            if (bulletScript)
            {
                // The driver gets the credit; an empty or AI-less tank fires with no source.
                vThirdPersonController source = vehicle ? vehicle.driver : null;
                // Stays null until Get_ID_Script has given the ID script.
                Spawner_CS spawnerScript = idScript ? idScript.spawnerScript : null;
                bulletScript.Set_Bullet(attackForce, source, damageScript, spawnerScript);
            }
            Rigidbody bulletRigidbody = bulletObject.GetComponent<Rigidbody>();
            if (bulletRigidbody)
            {
                // The velocity is set outright: 250 m/s along the muzzle's forward axis by
                // default.
                bulletRigidbody.velocity = firePoint.forward * bulletVelocity;
            }
        }

        void Get_ID_Script(ID_Control_CS tempScript)
        { // Called from 'ID_Control'.
            idScript = tempScript;
            // Without stored tank properties aiScript stays null, and AI_Is_On_Target is then
            // always false.
            if (idScript.storedTankProp != null)
            {
                aiScript = idScript.storedTankProp.aiScript;
            }
            // When a BasicVehicle is above, isAI and playerInput are left as they are for other
            // code to set.
            if (vehicle == null)
            {
                // A kit tank that nobody gets into: its ID tells the AI from the player.
                isAI = aiScript != null;
                playerInput = idScript.isPlayer ? idScript.GetComponent<vThirdPersonInput>() : null;
            }
        }
    }
}
