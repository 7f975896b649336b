/*
 * Runs a team match: units register through Receive_ID into friend or enemy lists, and
 * AddBotsToTankPropLists rebuilds two per-team lists of living characters from a container's
 * children. Every callAIInterval seconds, Update calls Call_Assign_Target. It gives each idle AI
 * the nearest valid opposing tank within its visibility radius, or failing that the nearest
 * character of the opposing team. Kill reports arrive through Update_KillCount, which tallies both
 * sides and ends the match through Mission_Finished once either tally reaches requiredKillCount.
 * Awake tags this object so ID scripts can find it, sets layer collisions and starts the opening
 * sequence; Pause toggles time, cursor and the pause canvas and broadcasts the new state to every
 * unit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Invector.CharacterController;

namespace RenveVex.KTP
{

    /// <summary>
    /// Per-unit record shared by reference between the controller's lists and the unit's ID script,
    /// so the same instance can later be removed from a list.
    /// </summary>
    [System.Serializable]
    public class TankProp
    {
        public Transform bodyTransform;
        public Rigidbody bodyRigidbody;
        /// <summary>
        /// Copied from Damage_Control_CS for tanks and fixed at 3 for characters.
        /// </summary>
        public float aiUpperOffset = 0f;
        /// <summary>
        /// Null for characters built by AddBotsToTankPropLists; Assign_Target only drives entries
        /// whose aiScript is set.
        /// </summary>
        public AI_Control_CS aiScript;
    }

    public class Game_Controller_CS : MonoBehaviour
    {

        [Header("Game settings")]
        [Tooltip("The number of kills to win or lose the game.")]
        public int requiredKillCount = 3;
        [Tooltip("When the tank falls under this height, the tank is destroyed.")]
        public float killHight = -10.0f;
        [Tooltip("Set the 'Kill Counter' in the scene.")]
        public KillCounter_CS killCounterScript;
        [Tooltip("Text for displaying messages.")]
        public Text largeText;
        [Tooltip("Message for mission clear.")]
        public string clearString = "Mission Clear";
        [Tooltip("Message for mission failed.")]
        public string failedString = "Mission Failed";
        public Color friendColor = Color.blue;
        public Color enemyColor = Color.red;
        [Tooltip("Canvas for displaying Pause menu.")]
        public Canvas pauseCanvas;
        [Tooltip("Set the script in the Tank List Canvas.")]
        public Tank_List_CS tankListScript;
        [Tooltip("Set the prefab of 'Touch_Controls'.")]
        public GameObject touchControlsPrefab;
        [Tooltip("Show cursor or not.")]
        public bool showCursor = false;


        [Header("Stage settings")]
        [Tooltip("Interval for assigning the target of AI.")]
        public float callAIInterval = 3f;

        [HideInInspector]
        public List<TankProp> friendList = new List<TankProp>();
        [HideInInspector]
        public List<TankProp> enemyList = new List<TankProp>();

        [HideInInspector]
        public List<TankProp> team0PropsCC = new List<TankProp>();
        [HideInInspector]
        public List<TankProp> team1PropsCC = new List<TankProp>();

        private int friendKilledCount = 0;
        private int enemyKilledCount = 0;
        /// <summary>
        /// Seconds accumulated since the last target assignment; Call_Assign_Target resets it.
        /// </summary>
        private float assignCount = 0;
        /// <summary>
        /// Set once by Mission_Finished; afterwards Update_KillCount ignores every further kill.
        /// </summary>
        private bool isFinished = false;
        private bool isPaused = false;

        private Message_Motion_CS messageScript = null;
        private Audio_Manager_CS audioScript = null;

        void Awake()
        {
            // The cursor starts unlocked only when showCursor is set; Pause relocks it on resume
            // under the same rule.
            if (showCursor)
            {
                Cursor.lockState = CursorLockMode.None;
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
            }

            // ID_Control_CS.Start looks the controller up by this tag, and setting it in Awake
            // makes it findable before any Start runs.
            tag = "GameController";

            // Set Physics.
            for (int i = 0; i <= 11; i++)
            {
                // Layers 9 and 11 first have collisions with layers 0 to 11 re-enabled, so the two
                // ignores below are their only exclusions; running this reset after them would
                // undo them.
                Physics.IgnoreLayerCollision(9, i, false);
                Physics.IgnoreLayerCollision(11, i, false);
            }
            Physics.IgnoreLayerCollision(9, 9, true);
            Physics.IgnoreLayerCollision(9, 11, true);

            for (int i = 0; i <= 11; i++)
            {
                // Layer 10 then ignores every layer from 0 to 11, itself included.
                Physics.IgnoreLayerCollision(10, i, true);
            }

            if (killCounterScript)
            {
                // Both counters start at zero of requiredKillCount.
                killCounterScript.Update_KillCounter(true, requiredKillCount, 0, 0);
                killCounterScript.Update_KillCounter(false, requiredKillCount, 0, 0);
            }

            if (largeText)
            {
                messageScript = largeText.GetComponent<Message_Motion_CS>();
            }
            audioScript = GetComponent<Audio_Manager_CS>();

            if (pauseCanvas)
            {
                pauseCanvas.enabled = false;
            }

            // The opening takes 2 seconds in all: message and music at 0.5 s, the tank list timer
            // at 2 s.
            StartCoroutine("Opening_Scene");
        }

        IEnumerator Opening_Scene()
        {
            yield return new WaitForSeconds(0.5f);

            if (messageScript)
            {
                messageScript.Show_Message("Mission Start", 1f, friendColor);
            }

            if (audioScript)
            {
                audioScript.StartCoroutine("Start_Music", 0.5f);
            }

            yield return new WaitForSeconds(1.5f);

            if (tankListScript)
            {
                tankListScript.StartCoroutine("Display_Timer", 2f);
            }
        }

        // Called by ID_Control_CS.
        public void Receive_ID(ID_Control_CS idScript)
        {
            // The first Rigidbody in the unit's hierarchy becomes its body; the ID object is
            // expected to carry Damage_Control_CS for the AI offset.
            TankProp thisTank = new TankProp();
            thisTank.bodyRigidbody = idScript.GetComponentInChildren<Rigidbody>();
            thisTank.bodyTransform = thisTank.bodyRigidbody.transform;
            thisTank.aiUpperOffset = idScript.GetComponent<Damage_Control_CS>().aiUpperOffset;
            thisTank.aiScript = idScript.GetComponentInChildren<AI_Control_CS>();

            // Relationships other than 0 or 1 join neither list, so such units are neither targets
            // nor targeters here, yet they still receive storedTankProp.
            switch (idScript.relationship)
            {
                case 0: // friend
                    friendList.Add(thisTank);
                    break;
                case 1: // enemy
                    enemyList.Add(thisTank);
                    break;
                default:
                    break;
            }

            // ID_Control_CS keeps this same instance so its Destroy can remove it from the list.
            idScript.storedTankProp = thisTank;
        }

        /// <summary>
        /// Scans only direct children of botContainer, leaving out children without
        /// vThirdPersonController, dead ones, and any whose Team is neither 0 nor 1.
        /// </summary>
        public void AddBotsToTankPropLists(GameObject botContainer)
        {
            team0PropsCC.Clear();
            team1PropsCC.Clear();

            for (int i = 0; i < botContainer.gameObject.transform.childCount; i++)
            {
                Transform trans = botContainer.gameObject.transform.GetChild(i);
                vThirdPersonController vcontroller = trans.gameObject.GetComponent<vThirdPersonController>();

                if (vcontroller != null
                    && !vcontroller.isDead)
                {
                    if (vcontroller.Team == 0)
                    {
                        TankProp thisTank = new TankProp();
                        thisTank.bodyRigidbody = vcontroller.gameObject.GetComponent<Rigidbody>();
                        thisTank.bodyTransform = vcontroller.gameObject.transform;
                        thisTank.aiUpperOffset = 3;
                        thisTank.aiScript = null;

                        team0PropsCC.Add(thisTank);
                    }
                    if (vcontroller.Team == 1)
                    {
                        TankProp thisTank = new TankProp();
                        thisTank.bodyRigidbody = vcontroller.gameObject.GetComponent<Rigidbody>();
                        thisTank.bodyTransform = vcontroller.gameObject.transform;
                        thisTank.aiUpperOffset = 3;
                        thisTank.aiScript = null;

                        team1PropsCC.Add(thisTank);
                    }
                }
            }
        }

        void Update()
        {
            // Reassign the target for AIs.
            assignCount += Time.deltaTime;
            // With callAIInterval 3, a pass runs on the first frame after more than 3 seconds have
            // accumulated, and Call_Assign_Target restarts the count.
            if (assignCount > callAIInterval)
            {
                Call_Assign_Target();
            }
        }

        public void Call_Assign_Target()
        {
            assignCount = 0;

            // Assign the target.
            Assign_Target(friendList, enemyList, team1PropsCC);
            // Friend AIs look at enemy tanks, then team 1 characters; enemy AIs look at friend
            // tanks, then team 0 characters.
            Assign_Target(enemyList, friendList, team0PropsCC);
        }

        void Assign_Target(List<TankProp> teamA, List<TankProp> teamB, List<TankProp> enemyCCProps)
        {
            for (int i = 0; i < teamA.Count; i++)
            {
                // Only AIs that exist, are not flagged noAttack and do not have detectFlag set get
                // a new target.
                if (teamA[i].aiScript
                    && !teamA[i].aiScript.noAttack
                    && !teamA[i].aiScript.detectFlag)
                {
                    // Starting at 10000 means units farther away than that are never picked, even
                    // with a larger visibility radius.
                    float closestDistance = 10000f;
                    bool hasTarget = false;
                    int closestID = 0;

                    for (int j = 0; j < teamB.Count; j++)
                    {
                        // Skips units whose root carries the Finish tag set on destruction, and
                        // tanks whose drivers are not on opposing teams.
                        if (teamB[j].bodyTransform.root.tag != "Finish"
                            && TankHasDriverOfOppositeTeam(teamA[i], teamB[j]))
                        {
                            float thisDistance = Vector3.Distance(teamA[i].bodyTransform.position, teamB[j].bodyTransform.position);
                            if (thisDistance < teamA[i].aiScript.visibilityRadius
                                && thisDistance < closestDistance
                                && teamA[i].aiScript.Check_for_Assigning(teamB[j]))
                            {
                                closestDistance = thisDistance;
                                hasTarget = true;
                                closestID = j;
                            }
                        }
                    }
                    // Set the closest enemy.
                    if (hasTarget)
                    {
                        teamA[i].aiScript.Set_Target(teamB[closestID]);
                    }
                    // Has no target. Search for CC.
                    else
                    {
                        // Characters are searched only when no tank qualified.
                        FindCCTarget(teamA[i], enemyCCProps);
                    }
                }
            }
        }



        /// <summary>
        /// True only when both bodies carry a BasicVehicle with a driver and the drivers' Team
        /// values differ; tanks lacking the component or a driver are never matched, whichever list
        /// they sit in.
        /// </summary>
        bool TankHasDriverOfOppositeTeam(TankProp tankPropA, TankProp tankPropB)
        {
            BasicVehicle tankVehicleA = tankPropA.bodyTransform.GetComponent<BasicVehicle>();
            BasicVehicle tankVehicleB = tankPropB.bodyTransform.GetComponent<BasicVehicle>();

            if (tankVehicleA != null && tankVehicleB != null)
            {
                return tankVehicleA.driver != null
                    && tankVehicleB.driver != null
                    && tankVehicleA.driver.Team != tankVehicleB.driver.Team;
            }

            return false;
        }

        void FindCCTarget(TankProp currentProp, List<TankProp> enemyCCProps)
        {
            float closestDistance = 10000f;
            bool hasTarget = false;
            int closestID = 0;

            for (int i = 0; i < enemyCCProps.Count; i++)
            {
                // Here the tag is read on the body object itself, not on its root as in
                // Assign_Target.
                if (enemyCCProps[i].bodyTransform.gameObject.tag != "Finish")
                {
                    float thisDistance = Vector3.Distance(currentProp.bodyTransform.position, enemyCCProps[i].bodyTransform.position);
                    // currentProp.aiScript is non-null because Assign_Target only calls this for
                    // AIs that passed its check; if nothing qualifies, the AI's target is left
                    // unchanged.
                    if (thisDistance < currentProp.aiScript.visibilityRadius
                        && thisDistance < closestDistance
                        && currentProp.aiScript.Check_for_Assigning(enemyCCProps[i]))
                    {
                        closestDistance = thisDistance;
                        hasTarget = true;
                        closestID = i;
                    }
                }
            }
            // Set the closest enemy.
            if (hasTarget)
            {
                currentProp.aiScript.Set_Target(enemyCCProps[closestID]);
            }
        }

        void Restart_Scene()
        {
            // Resuming first restores Time.timeScale to 1, which would otherwise stay at 0 in the
            // reloaded scene.
            if (isPaused)
            {
                Pause();
            }
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// count is the destroyed unit's killCount, so tallies are in points.
        /// </summary>
        public void Update_KillCount(bool isFriend, int count)
        {
            if (isFinished)
            {
                return;
            }

            if (isFriend)
            {
                friendKilledCount += count;
            }
            else
            {
                enemyKilledCount += count;
            }

            if (killCounterScript)
            {
                // The enemy tally is passed before the friend tally, whichever side changed.
                killCounterScript.Update_KillCounter(isFriend, requiredKillCount, enemyKilledCount, friendKilledCount);
            }

            // Loss is checked first; a call changes only one tally. With required 3 and an enemy
            // tally of 2, an enemy worth 1 makes 3 and clears the mission.
            if (friendKilledCount >= requiredKillCount)
            {
                Mission_Finished(false);
            }
            else if (enemyKilledCount >= requiredKillCount)
            {
                Mission_Finished(true);
            }
            // Show messages.
            else
            {
                // Below the limit, the change is announced in the color of the side that scored.
                if (messageScript)
                {
                    if (isFriend)
                    {
                        // friend is destroyed.
                        messageScript.Show_Message("Lost " + count + " pt", 1, enemyColor);
                    }
                    else
                    {
                        // enemy is destroyed.
                        messageScript.Show_Message("Got " + count + " pt", 1, friendColor);
                    }
                }

            }
        }

        void Mission_Finished(bool isWinner)
        {
            isFinished = true;
            // Stop spawning.
            var spawnScripts = FindObjectsOfType<Spawner_CS>();
            for (int i = 0; i < spawnScripts.Length; i++)
            {
                // Disabling every spawner stops new units from appearing after the result.
                spawnScripts[i].enabled = false;
            }
            // Stop the battle.
            if (isWinner)
            {
                // On a win every AI in the scene, of either side, gets Cease_Fire; on a loss they
                // keep fighting.
                AI_Control_CS[] aiScripts = FindObjectsOfType<AI_Control_CS>();
                for (int i = 0; i < aiScripts.Length; i++)
                {
                    aiScripts[i].Cease_Fire();
                }
            }

            if (messageScript)
            {
                if (isWinner)
                {
                    messageScript.Show_Message(clearString, 3, friendColor);
                }
                else
                {
                    messageScript.Show_Message(failedString, 3, enemyColor);
                }
            }
            if (audioScript)
            {
                if (isWinner)
                {
                    audioScript.StartCoroutine("Play_Victory", 0.5f);
                }
                else
                {
                    audioScript.StartCoroutine("Play_Defeat", 0.5f);
                }
            }
            if (tankListScript)
            {
                // The tank list timer runs 30 s here, against 2 s at the opening.
                tankListScript.StartCoroutine("Display_Timer", 30f);
            }


        }

        void Pause()
        {
            // Each call flips the state, so a second call is needed to resume.
            isPaused = !isPaused;

            if (isPaused)
            {
                // A time scale of 0 also freezes the deltaTime-driven assignment timer in Update.
                Time.timeScale = 0;

                if (pauseCanvas)
                {
                    pauseCanvas.enabled = true;
                }

                Cursor.lockState = CursorLockMode.None;

            }
            else
            {
                Time.timeScale = 1;

                if (pauseCanvas)
                {
                    pauseCanvas.enabled = false;
                }

                if (!showCursor)
                {
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }

            // Notify all tanks of the pause state.
            ID_Control_CS[] idScripts = FindObjectsOfType<ID_Control_CS>();
            for (int i = 0; i < idScripts.Length; i++)
            {
                // Sent to each unit and all its children; receivers without a Pause method are
                // skipped.
                idScripts[i].BroadcastMessage("Pause", isPaused, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
