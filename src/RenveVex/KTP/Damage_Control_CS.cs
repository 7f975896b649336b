using UnityEngine;
using UnityEngine.UI;
using Invector.CharacterController;

namespace RenveVex.KTP
{
    /// <summary>
    /// Hit points of a tank, on the tank's root next to ID_Control_CS. Every weapon that hurts a
    /// tank asks ShouldTakeDamage first and then calls Get_Damage. When the durability reaches 0 the
    /// tank is destroyed once: the message "Destroy" goes to every script of the tank (BasicVehicle,
    /// ID_Control_CS, AI_Control_CS, Simple_Control_CS and the kit's parts).
    /// </summary>
    public class Damage_Control_CS : MonoBehaviour
    {
        [Header("Damage settings")]
        [Tooltip("Durability (hit points) of this tank. It is the current value while playing.")]
        public float durability = 300f;
        [Tooltip("Height above the body's origin that enemy AIs aim at.")]
        public float aiUpperOffset = 0.5f;
        [Tooltip("Prefab of the smoke shown while this tank is badly damaged, and on its wreck.")]
        public GameObject dyingEffectPrefab;
        [Tooltip("Share of the durability under which the smoke appears.")]
        [Range(0, 1)]
        public float dyingEffectRatio = 0.3f;
        [Tooltip("Name of the Image flashed on the screen when the player's tank is hit.")]
        public string warningImageName = "Damage_Warning";
        [Tooltip("Time for the warning image to fade out. (Sec)")]
        public float warningTime = 0.5f;

        // Durability at full health. Kept by Awake; Spawner_CS sets it with the durability.
        [HideInInspector]
        public float originalDurability;
        // The last one who damaged this tank (null for an unknown source).
        [HideInInspector]
        public vThirdPersonController damageSource;

        private bool isDestroyed;
        private GameObject dyingEffect;
        private Image warningImage;
        private float warningCount;
        private ID_Control_CS idScript;
        private BasicVehicle vehicle;

        void Awake()
        {
            originalDurability = durability;
            vehicle = GetComponentInChildren<BasicVehicle>();
        }

        public GameObject getDyingEffect()
        {
            return dyingEffect;
        }

        /// <summary>
        /// Called when the player gets in. The image is looked up among the tank canvas images;
        /// when the scene has none, hits are only counted.
        /// </summary>
        public void Find_Warning_Image()
        {
            warningImage = Turret_Control_CS.Find_Canvas_Image(warningImageName);
            if (warningImage)
            {
                warningImage.enabled = false;
            }
        }

        /// <summary>
        /// No damage from the own team unless the attacker plays with friendly fire. The team of a
        /// tank is the team of its driver, so an empty tank and an unknown source always take
        /// damage.
        /// </summary>
        public bool ShouldTakeDamage(vThirdPersonController damageSource)
        {
            if (damageSource == null)
            {
                return true;
            }
            if (vehicle == null || vehicle.driver == null)
            {
                return true;
            }
            if (!vehicle.DriverIsAllied(damageSource.Team))
            {
                return true;
            }
            return damageSource.friendlyFire;
        }

        /// <summary>
        /// Lowers the durability and records the attacker. Returns true when this damage destroyed
        /// the tank; a destroyed tank takes no more damage.
        /// </summary>
        public bool Get_Damage(float damage, vThirdPersonController damageSource)
        {
            if (isDestroyed)
            {
                return false;
            }
            this.damageSource = damageSource;
            durability -= damage;

            if (warningImage && idScript && idScript.isPlayer)
            {
                warningCount = warningTime;
                warningImage.enabled = true;
                Set_Warning_Alpha(1f);
            }

            if (durability <= 0f)
            {
                Destroy_Tank();
                return true;
            }
            if (durability <= originalDurability * dyingEffectRatio)
            {
                Spawn_Dying_Effect();
            }
            return false;
        }

        void Update()
        {
            if (warningImage && warningImage.enabled)
            {
                warningCount -= Time.deltaTime;
                if (warningCount <= 0f)
                {
                    warningImage.enabled = false;
                }
                else
                {
                    Set_Warning_Alpha(warningCount / warningTime);
                }
            }
        }

        void Set_Warning_Alpha(float alpha)
        {
            Color color = warningImage.color;
            color.a = alpha;
            warningImage.color = color;
        }

        void Destroy_Tank()
        {
            // Set first, so damage dealt by the scripts that answer the message changes nothing.
            isDestroyed = true;
            durability = 0f;
            Spawn_Dying_Effect();
            BroadcastMessage("Destroy", null, SendMessageOptions.DontRequireReceiver);
        }

        void Spawn_Dying_Effect()
        {
            // The depot destroys the effect when it repairs the tank, so a later hit makes a new one.
            if (dyingEffectPrefab == null || dyingEffect != null)
            {
                return;
            }
            Transform bodyTransform = transform;
            if (idScript && idScript.storedTankProp != null && idScript.storedTankProp.bodyTransform)
            {
                bodyTransform = idScript.storedTankProp.bodyTransform;
            }
            dyingEffect = Instantiate(dyingEffectPrefab, bodyTransform.position, bodyTransform.rotation, bodyTransform);
        }

        void Get_ID_Script(ID_Control_CS tempScript)
        { // Called from 'ID_Control'.
            idScript = tempScript;
        }
    }
}
