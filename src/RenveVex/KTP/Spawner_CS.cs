using UnityEngine;
using UnityEngine.UI;

namespace RenveVex.KTP
{
    /// <summary>
    /// The kit's tank spawner for its tank-battle scene. It spawns a tank prefab here with this
    /// spawner's settings (side, durability, speed, attack and reload), and after the tank is
    /// destroyed it spawns a new one, removing the wreck, as often as respawnTimes allows.
    /// Game_Controller_CS disables all spawners when the mission ends.
    /// </summary>
    public class Spawner_CS : MonoBehaviour
    {
        [Header("Spawner settings")]
        [Tooltip("Prefab of the tank.")]
        public GameObject tankPrefab;
        [Tooltip("Relationship (0 = Friend, 1 = Enemy)")]
        [Range(0, 1)]
        public int relationship = 0;
        [Tooltip("Time before the first tank is spawned. (Sec)")]
        public float firstSpawnTime = 0f;
        [Tooltip("Time between the destruction of a tank and the next spawn. (Sec)")]
        public float respawnInterval = 10f;
        [Tooltip("How many times a new tank is spawned after one is destroyed.")]
        public int respawnTimes = 0;
        [Tooltip("Set 'Waypoint_Pack' in the scene for the tank's AI. (Optional)")]
        public GameObject waypointPack;

        [Header("Tank settings")]
        [Tooltip("Durability of the tank.")]
        public float durability = 300f;
        [Tooltip("Maximum Speed of the tank. (Meter per Second)")]
        public float maxSpeed = 7f;
        [Tooltip("Damage of the tank's shells.")]
        public float attackForce = 100f;
        [Tooltip("Reloading time of the tank's gun. (Sec)")]
        public float reloadTime = 4f;

        // How often the tanks of this spawner were destroyed. Counted by ID_Control_CS.
        [HideInInspector]
        public int scoreKilled;
        // Tanks destroyed by the shells of this spawner's tanks. Counted by Bullet_Nav_CS.
        internal int scoreKills;
        // Row of the tank list that shows the hit points. Set by Tank_List_CS.
        internal Text hpText;

        private GameObject currentTank;
        private Damage_Control_CS currentDamageScript;
        private float spawnCount;
        private bool isWaiting;
        private int respawnedCount;

        void Start()
        {
            isWaiting = true;
            spawnCount = firstSpawnTime;
        }

        void Update()
        {
            if (isWaiting)
            {
                spawnCount -= Time.deltaTime;
                if (spawnCount <= 0f)
                {
                    isWaiting = false;
                    Spawn();
                }
            }
            else if (respawnedCount < respawnTimes && (currentDamageScript == null || currentDamageScript.durability <= 0f))
            {
                // The tank is destroyed, or gone.
                respawnedCount += 1;
                isWaiting = true;
                spawnCount = respawnInterval;
            }
            Update_HP_Text();
        }

        void Spawn()
        {
            if (tankPrefab == null)
            {
                Debug.LogWarning("'Tank Prefab' is not assigned.");
                return;
            }
            if (currentTank)
            {
                Destroy(currentTank);
            }
            currentTank = Instantiate(tankPrefab, transform.position, transform.rotation);

            // The settings are in place before the tank's ID_Control_CS registers in its Start.
            ID_Control_CS idScript = currentTank.GetComponentInChildren<ID_Control_CS>();
            if (idScript)
            {
                idScript.relationship = relationship;
                idScript.spawnerScript = this;
            }
            currentDamageScript = currentTank.GetComponentInChildren<Damage_Control_CS>();
            if (currentDamageScript)
            {
                currentDamageScript.durability = durability;
                currentDamageScript.originalDurability = durability;
            }
            Wheel_Control_CS wheelScript = currentTank.GetComponentInChildren<Wheel_Control_CS>();
            if (wheelScript)
            {
                wheelScript.maxSpeed = maxSpeed;
            }
            Fire_Control_CS fireScript = currentTank.GetComponentInChildren<Fire_Control_CS>();
            if (fireScript)
            {
                fireScript.attackForce = attackForce;
                fireScript.reloadTime = reloadTime;
            }
            AI_Control_CS aiScript = currentTank.GetComponentInChildren<AI_Control_CS>();
            if (aiScript && waypointPack)
            {
                aiScript.waypointPack = waypointPack;
            }
        }

        void Update_HP_Text()
        {
            if (hpText == null)
            {
                return;
            }
            float hp = (currentDamageScript && currentDamageScript.durability > 0f) ? currentDamageScript.durability : 0f;
            hpText.text = hp.ToString("F0");
        }
    }
}
