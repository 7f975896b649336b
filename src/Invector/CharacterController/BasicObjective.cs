/*
 * A capture zone that counts living team 0 and team 1 characters inside its trigger, with a
 * vehicle counting as its driver. Each LateUpdate moves a signed progress value toward +100 for
 * Allied or -100 for Axis, at a rate set by the headcount difference. Ownership changes at either
 * end and falls back to neutral inside ±50. A change swaps the visible flags, reports to the game
 * mode, awards capture tickets and plays the shared sting. Progress is shown on the UI of the
 * latest entering character that has one, and sandbag bots may be prompted to deploy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Photon.Pun;

namespace Invector.CharacterController {
    public class BasicObjective : MonoBehaviour {
        [Tooltip("Name of the objective")]
        public string objectiveName = "Default Objective";
        [Tooltip("Starting owner")]
        public OwnerEnum.Owner owner;
        /// <summary>
        /// Owner as of the last status check; when it differs from owner, the capture handling runs
        /// once.
        /// </summary>
        [HideInInspector]
        public OwnerEnum.Owner prevOwner;

        [Tooltip("Is this objective required to be owned by Team 0 to win?")]
        public bool isRequiredForTeam0Win;
        [Tooltip("Is this objective required to be owned by Team 1 to win?")]
        public bool isRequiredForTeam1Win;
        [Tooltip("Number of tickets gained by capturing team 0")]
        public int team0ticketsGainedOnCapture = 50;
        [Tooltip("Number of tickets gained by capturing team 1")]
        public int team1ticketsGainedOnCapture = 50;
        [Tooltip("Team 0 Defends when spawn here")]
        public bool team0DefendsOnSpawn;
        [Tooltip("Team 1 Defends on Spawn")]
        public bool team1DefendsOnSpawn;
        [Tooltip("Team 0 Bots look for tanks here")]
        public bool team0TankSpawn;
        [Tooltip("Team 1 Bots look for tanks here")]
        public bool team1TankSpawn;
        [Tooltip("Camera Pivot for Respawn Canvas")]
        public GameObject cameraPivot;
        [Tooltip("Where the objective icon is anchored in worldspace")]
        public GameObject iconAnchor;
        [Tooltip("Sound played when objective captured")]
        public AudioClip capturedSting;
        [Tooltip("Music Mixer Group")]
        public AudioMixerGroup MusicGroup;
        [Tooltip("Does Team 0 Attack this objective?")]
        public bool team0Attack = true;
        [Tooltip("Does Team 1 Attack this objective?")]
        public bool team1Attack = true;
        [Tooltip("Rate at which capturing occurs")]
        public float captureRate = 1.0f;
        [Tooltip("Spawns")]
        public List<GameObject> spawnPoints = new List<GameObject>();
        /// <summary>
        /// These counts change only on enter, on exit and when dead characters are removed; they
        /// are never recounted.
        /// </summary>
        [HideInInspector]
        public int team0Count;
        [HideInInspector]
        public int team1Count;
        [Tooltip("Allied flag gameobjects")]
        public List<GameObject> team0Flags = new List<GameObject>();
        [Tooltip("Axis flag gameobjects")]
        public List<GameObject> team1Flags = new List<GameObject>();
        [Tooltip("Do troops parachute at this spawn?")]
        public bool airborne;

        [Header("Bot behavior within capture zone specifics")]
        public bool botsCanDeploySandbags = true;

        private Sprite neutralCaptureSprite;
        private Sprite team0CaptureSprite;
        private Sprite team1CaptureSprite;

        /// <summary>
        /// Signed capture progress: +100 is fully Allied, -100 fully Axis, 0 neutral.
        /// </summary>
        private float ownerProgress = 0.0f;

        private BotContainerController botContainer;
        /// <summary>
        /// UI of the latest entering character that has one; progress is drawn only while this is
        /// set.
        /// </summary>
        private BasicPlayerUI basicPlayerUI;
        /// <summary>
        /// Static, so every objective shares it: each Start overwrites it, and all captures play
        /// through the source created last, with that objective's clip and mixer group.
        /// </summary>
        private static AudioSource audioSource;

        private static UIRoot uiRoot;

        /// <summary>
        /// Characters currently counted in the zone; Contains checks keep each one in at most once.
        /// </summary>
        private List<vThirdPersonController> ccInZone = new List<vThirdPersonController>();

        private void CreateAudioSource() {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.spatialBlend = 0.0f;
            audioSource.outputAudioMixerGroup = MusicGroup;
            audioSource.clip = capturedSting;
        }

        /// <summary>
        /// Checks only direct children, so deeper renderers stay visible.
        /// </summary>
        private void DisableSpawnRenderers() {
            for (int i = 0; i < transform.childCount; i++) {
                MeshRenderer renderer = transform.GetChild(i).GetComponent<MeshRenderer>();
                if (renderer != null) {
                    renderer.enabled = false;
                }
            }
        }

        /// <summary>
        /// Needs a BotContainerController in the scene; its UI root supplies the three capture
        /// sprites, and progress starts at the end that matches the starting owner.
        /// </summary>
        void Start() {
            botContainer = FindObjectOfType<BotContainerController>();

            uiRoot = botContainer.uiRoot;
            team0CaptureSprite = uiRoot.getTeam0FlagSprite();
            team1CaptureSprite = uiRoot.getTeam1FlagSprite();
            neutralCaptureSprite = uiRoot.getNeutralFlagSprite();

            if (owner == OwnerEnum.Owner.ALLIED) {
                ownerProgress = 100.0f;
            }

            if (owner == OwnerEnum.Owner.AXIS) {
                ownerProgress = -100.0f;
            }

            if (owner == OwnerEnum.Owner.NEUTRAL) {
                ownerProgress = 0.0f;
            }

            prevOwner = owner;

            DisableSpawnRenderers();
            CreateAudioSource();
            UpdateFlags(owner);
        }

        /// <summary>
        /// Only characters with the deployable-sandbags ability act: after a random 1 to 10
        /// seconds, a living character whose BasicBotController exists and is enabled uses its
        /// ability.
        /// </summary>
        IEnumerator TellCCToPlaceSandbags(vThirdPersonController cc) {
            var ability = cc.GetComponent<SpecialAbilityHolder>();

            if (ability != null && ability.getType() == SpecialAbilityEnum.SpecialAbility.DEPLOYABLE_SANDBAGS) {
                yield return new WaitForSeconds(Random.Range(1.0f, 10.0f));

                var bbc = cc.GetComponent<BasicBotController>();

                if (!cc.isDead && bbc != null && bbc.enabled) {
                    bbc.AgentSpecialAbility();
                }
            }
        }

        /// <summary>
        /// Status updates every frame; dead characters are pruned and the UI refreshed only while
        /// someone is counted.
        /// </summary>
        private void LateUpdate() {
            UpdateObjectiveStatus();
            if (ccInZone.Count > 0) {
                RemoveDeadCC();
                UpdatePlayerUI();
            }
        }

        /// <summary>
        /// Progress moves by captureRate times the headcount lead per second. At rate 1 with 3
        /// against 1 it gains 2 per second, so from -100 it turns neutral after 25 seconds and
        /// Allied after 100. Equal counts hold it still.
        /// </summary>
        private void UpdateObjectiveStatus() {
            if(team0Count > team1Count && ownerProgress < 100.0f) {
                ownerProgress += captureRate * ( team0Count -  team1Count) * Time.deltaTime;
            } else if(team0Count < team1Count && ownerProgress > -100.0f) {
                ownerProgress -= captureRate * (team1Count - team0Count) * Time.deltaTime;
            }

            // Clamping makes the exact ±100 checks below reachable when a step overshoots.
            ownerProgress = Mathf.Clamp(ownerProgress, -100.0f, 100.0f);

            if(ownerProgress == -100.0f) {
                 owner = OwnerEnum.Owner.AXIS;
            }

            // Between ±50 and ±100 the previous owner is kept, so an Allied point pushed back to
            // 70 stays Allied until it drops below 50.
            if(ownerProgress == 100.0f) {
                owner = OwnerEnum.Owner.ALLIED;
            } else if(ownerProgress > -50.0f && ownerProgress < 50.0f) {
                owner = OwnerEnum.Owner.NEUTRAL;
            }

            // Tickets go only to a new Allied or Axis owner, never on turning neutral; the sting
            // does not restart while it is already playing.
            if(prevOwner != owner) {
                UpdateFlags(owner);
                prevOwner = owner;
                botContainer.gameMode.ChangeObjectiveStatus(this, owner);

                if(owner == OwnerEnum.Owner.ALLIED) {
                    botContainer.gameMode.AdjustTicketCount(team0ticketsGainedOnCapture, owner);
                }

                if(owner == OwnerEnum.Owner.AXIS) {
                    botContainer.gameMode.AdjustTicketCount(team1ticketsGainedOnCapture, owner);
                }

                if (audioSource.clip != null && !audioSource.isPlaying) {
                    audioSource.Play();
                }

           }
        }

        /// <summary>
        /// The sprite follows the owner, and progress is passed as the raw -100 to 100 value.
        /// </summary>
        private void UpdatePlayerUI() {
            if (basicPlayerUI != null) {
                Sprite sprite;

                if(owner == OwnerEnum.Owner.ALLIED) {
                    sprite = team0CaptureSprite;
                } else if (owner == OwnerEnum.Owner.AXIS) {
                    sprite = team1CaptureSprite;
                } else {
                    sprite = neutralCaptureSprite;
                }

                basicPlayerUI.UpdateObjectiveProgressImages(sprite, ownerProgress);
                basicPlayerUI.UpdateObjectiveNameText(objectiveName);
            }
        }

        /// <summary>
        /// Subtracts each dead character from its team count and drops it from the zone list;
        /// OnTriggerExit ignores dead characters, so this is where they leave the counts.
        /// </summary>
        private void RemoveDeadCC() {
            for(int i = 0; i < ccInZone.Count; i++) {
                if (ccInZone[i].isDead) {
                    if(ccInZone[i].Team == 0) {
                        team0Count--;
                    }

                    if(ccInZone[i].Team == 1) {
                        team1Count--;
                    }

                    if (ccInZone[i].basicPlayerUI != null && basicPlayerUI != null) {
                        // Clears the tracked UI whenever a dead character owns any UI, regardless
                        // of whether it was the one tracked, unless an exit already cleared it.
                        basicPlayerUI.clearObjectiveIcon();
                        basicPlayerUI = null;
                    }

                    ccInZone.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Looks for a vehicle above the collider, then below it. When one is found, its driver
        /// replaces any character found, and an empty driver means nothing is counted.
        /// </summary>
        private void OnTriggerEnter(Collider other) {
            vThirdPersonController cc = other.GetComponentInParent<vThirdPersonController>();

            BasicVehicle vehicle = other.GetComponentInParent<BasicVehicle>();
            if (vehicle == null) {
                vehicle = other.GetComponentInChildren<BasicVehicle>();
            }

            if (vehicle != null) {
                cc = vehicle.driver;
            }

            if (cc != null) {
                // Contains stops a character with several colliders from being counted twice;
                // teams other than 0 and 1 are listed but not counted.
                if (!cc.isDead && !ccInZone.Contains(cc)) {
                    ccInZone.Add(cc);

                    if (cc.Team == 0) {
                        team0Count++;
                    }

                    if (cc.Team == 1) {
                        team1Count++;
                    }

                    if (cc.basicPlayerUI != null && !cc.isDead) {
                        basicPlayerUI = cc.basicPlayerUI;
                    }
                }

                // Runs for any non-null character, even one already counted or dead, because the
                // coroutine does its own filtering.
                if (botsCanDeploySandbags) {
                    StartCoroutine(TellCCToPlaceSandbags(cc));
                }

            }
        }

        /// <summary>
        /// Mirrors OnTriggerEnter for living counted characters. The tracked UI is cleared whenever
        /// a leaving character has any UI, and sandbag bots are prompted again.
        /// </summary>
        private void OnTriggerExit(Collider other) {
            vThirdPersonController cc = other.GetComponentInParent<vThirdPersonController>();

            BasicVehicle vehicle = other.GetComponentInParent<BasicVehicle>();
            if(vehicle == null) {
                vehicle = other.GetComponentInChildren<BasicVehicle>();
            }

            if (vehicle != null) {
                cc = vehicle.driver;
            }

            if (cc != null && !cc.isDead && ccInZone.Contains( cc)) {
                ccInZone.Remove(cc);

                if(cc.Team == 0) {
                    team0Count--;
                }

                if(cc.Team == 1) {
                    team1Count--;
                }

                if(cc.basicPlayerUI != null && basicPlayerUI != null) {
                    basicPlayerUI.clearObjectiveIcon();
                    basicPlayerUI = null;
                }

                if (botsCanDeploySandbags) {
                    StartCoroutine(TellCCToPlaceSandbags(cc));
                }
            }
        }
        /// <summary>
        /// Allied shows only team 0 flags, Axis shows only team 1 flags, and neutral hides both.
        /// </summary>
        private void UpdateFlags(OwnerEnum.Owner newOwner) {
            if(newOwner == OwnerEnum.Owner.ALLIED) {
                for(int i = 0; i < team1Flags.Count; i++) {
                    team1Flags[i].gameObject.SetActive(false);
                }

                for(int i = 0; i < team0Flags.Count; i++) {
                    team0Flags[i].gameObject.SetActive(true);
                }
            }

            if (newOwner == OwnerEnum.Owner.AXIS) {
                for (int i = 0; i < team1Flags.Count; i++) {
                    team1Flags[i].gameObject.SetActive(true);
                }

                for (int i = 0; i < team0Flags.Count; i++) {
                    team0Flags[i].gameObject.SetActive(false);
                }
            }

            if (newOwner == OwnerEnum.Owner.NEUTRAL) {
                for (int i = 0; i < team1Flags.Count; i++) {
                    team1Flags[i].gameObject.SetActive(false);
                }

                for (int i = 0; i < team0Flags.Count; i++) {
                    team0Flags[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns a random spawn point, or null when the list is empty.
        /// </summary>
        public Transform GetRandomSpawn() {
            return spawnPoints.Count > 0 ? spawnPoints[Random.Range(0, spawnPoints.Count)].transform : null;
        }

        /// <summary>
        /// Replaces both ticket awards used on later captures.
        /// </summary>
        internal void SetTicketsOnCapture(int team0TicketsGainedOnCaptureLoaded, int team1TicketsGainedOnCaptureLoaded) {
            team0ticketsGainedOnCapture = team0TicketsGainedOnCaptureLoaded;
            team1ticketsGainedOnCapture = team1TicketsGainedOnCaptureLoaded;
        }
    }
}
