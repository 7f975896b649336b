/*
 * Drives an AI-controlled character that moves on a NavMesh. Start launches three loops: a
 * decision tick at an adjustable rate, a fire tick paced by the weapon, and an aim tick at about
 * 60 Hz. Each loop does nothing while the character is dead or the agent is disabled. The decision
 * tick finds targets with line-of-sight casts, reacts to damage, chooses a move target, sets the
 * agent destination and handles grenades and vehicle entry. The fire and aim ticks read the
 * attackTarget, canSeeAttackTarget and hasTankTarget fields that the decision tick writes, and
 * most actions are rate limited by nextTimeTo timestamps compared with Time.time.
 */
using System.Collections;
using System.Collections.Generic;
using Invector;
using UnityEngine;
using UnityEngine.AI;

namespace Invector.CharacterController
{
	/// <summary>
	/// All AI state lives in fields of this component and there is no separate state object, so
	/// each Agent step in one AIUpdate call sees what the earlier steps in that call wrote.
	/// </summary>
	public class BasicBotController : MonoBehaviour
	{
		#region Variables
		/// <summary>
		/// The NavMeshAgent on this object or a child. Its enabled flag also gates the aim, fire
		/// and decision ticks, so disabling it pauses the whole AI.
		/// </summary>
		protected NavMeshAgent agent;
		[Tooltip("Banzai baby")]
		public bool banzai;
		[Tooltip("Can bot use special ability if it has one")]
		public bool useSpecialAbility = true;
		[Tooltip("Does this bot spawn from the air (used by botContainerController mostly")]
		public bool airborne;
		/// <summary>
		/// Seconds after deployment at which AgentHasLanded destroys the parachute object, whether
		/// or not the bot has reached the ground.
		/// </summary>
		protected float maxParachuteTime = 15.0f;
		protected GameObject parachute;
		[TooltipAttribute("Raycast length from gun when determing to shoot")]
		public float shootRange = 30.0f;
		[Tooltip("Ignore bot controller range variables, use what is on the bot itself")]
		public bool ignoreBotControllerRange;
		[Tooltip("Tanker driver")]
		public bool tanker;
		[Tooltip("Can issue commands to other bots")]
		public bool canIssueCommands = false;
		[Tooltip("Is this character meant to destroy tanks")]
		public bool isRocketeer;
		[Tooltip("How fast can the bot rotate when aiming at something?")]
		public float rotationSpeed = 10.0f;
		[Tooltip("Delay before an injured bot can return fire")]
		public float injuryReflexDelay = 1.0f;
		[Tooltip("Delay between bot jump attempts")]
		public float jumpDelay = 5.0f;
		[Tooltip("Delay before a jumping bot agent reenables itself")]
		public float agentJumpDelay = 0.75f;
		[Tooltip ("Distance between attack target and self to allow sprinting")]
		public float sprintDistance = 50.0f;
		[Tooltip ("Radius of enemy detection")]
		public float detectRadius = 20f;
		[Tooltip("Bots aiming accuracy prior to shooting. Lower means MORE accurate. This is seperate to weapon accuracy, which is applied during the shot.")]
		public float aimAccuracy = 0.02f;
		[Tooltip ("Distance bot will try to throw grenade")]
		public float grenadeRange = 20.0f;
		[Tooltip("Time between grenade throws")]
		public float grenadeThrowDelay = 10.0f;
		[Tooltip ("Time before bot rescans for targets")]
		public float targetUpdateDelay = 1.0f;
		[Tooltip ("Time for body to disappear")]
		public float bodyDecay = 60f;
		[Tooltip("How long bot waits before moving after firing")]
		public float shootingWaitDelay;
		[HideInInspector]
		public float stoppingPercentageForShooting = 1.0f;
		[HideInInspector]
		public bool shouldSeekTankToDrive;
		[HideInInspector]
		public bool defending;
		[HideInInspector]
		public bool followingPlayer;
		[HideInInspector]
		public bool holdingPosition;
		[HideInInspector]
		public bool movingToCommandedPosition;
		[HideInInspector]
		public bool beingCommanded;
		[HideInInspector]
		public float proneLength = 5.0f;
		[HideInInspector]
		public int proneLikeliness = 5;
		[HideInInspector]
		public int fallBackChance = 2;
		[HideInInspector]
		public float alertAlliesToEnemyRadius = 5f;
		protected float nextTimeToJump = 10f;
		[HideInInspector]
		public float nextTimeToSpawn = 0.0f;
		[Tooltip("Turn angle before stopping")]
		public float maxSteeringAngleBeforeMovement = 35f;
		[Tooltip("Can receive commands from other bots")]
		public bool canReceiveCommands = true;
		[Tooltip("Can this bot switch weapons?")]
		public bool canSwitchWeapons = true;
		[HideInInspector]
		public float specialAbilityRandomDelayOffset = 60f;
		[HideInInspector]
		public int specialAbilityRandomChance = 5;

		/// <summary>
		/// Object the agent walks toward. It is written through SetMoveTarget, except in
		/// ResetTankToEnter and Revive, which clear it directly, so commands can lock it.
		/// </summary>
		public GameObject moveTarget;
		/// <summary>
		/// Usually a spine bone object rather than a character root, because the hurt, alert and
		/// raycast paths all store the spine. It holds a vehicle when hasTankTarget is true.
		/// </summary>
		public GameObject attackTarget;
		/// <summary>
		/// Fallback move target when no attack target is visible. It is set through
		/// AgentSetObjectiveTarget unless ignoreObjectiveUpdate is true.
		/// </summary>
		public GameObject objectiveTarget;

		/// <summary>
		/// Candidate enemies. This class only clears, sorts and scans the list; it is sorted by
		/// distance at most once per second and walked by AgentRaycastAttackTarget.
		/// </summary>
		public List<GameObject> targets = new List<GameObject>(0);
		/// <summary>
		/// Fixed buffers for OverlapSphereNonAlloc. Hits beyond 128, or 1024 for vehicles, are
		/// dropped. alliedColliders is shared by SphereAlertToEnemy and FindNearestHurtAlly, so
		/// each call overwrites the other's results.
		/// </summary>
		protected Collider[] playerColliders = new Collider[128];
		protected Collider[] alliedColliders = new Collider[128];
		protected Collider[] tankColliders = new Collider[1024];
		/// <summary>
		/// This bot's own spine bone, used as the origin of grenade sightline casts.
		/// </summary>
		protected Transform spine;
		protected Rigidbody rigidbody;
		protected vThirdPersonController cc;
		/// <summary>
		/// Number of frames yielded after each in-range target is checked, which spreads the
		/// linecasts across frames.
		/// </summary>
		internal int numberOfFramesBetweenRayCasts = 1;
		/// <summary>
		/// Half-angle from transform.forward in which targets can be spotted. It is doubled to 90
		/// while commanded, which covers the whole front hemisphere.
		/// </summary>
		internal float viewConeAngle=45.0f;
		/// <summary>
		/// Read only by CalculateTickRates during Awake, so changing it later does not change the
		/// tick rates.
		/// </summary>
		internal float timeDelayForAIUpdate = 0.2f;
		internal bool isDead;
		internal bool goingForTank = false;
		protected bool hasTankTarget = false;
		/// <summary>
		/// Set while a medic walks to an ally or a tanker seeks a vehicle. While it is true,
		/// AgentSetObjectiveTarget keeps the old objective.
		/// </summary>
		internal bool ignoreObjectiveUpdate = false;
		protected bool isParachuteDeployed = false;
		protected bool canSeeAttackTarget = false;
		protected bool canThrowGrenadeAtVehicle = false;
		protected bool isMedicGivingHealth = false;

		/// <summary>
		/// Filled in Start. Colliders on the Default, Player and Smoke layers block sightline
		/// casts, so smoke on that layer hides targets.
		/// </summary>
		protected int sightlineMask;
		protected int playerMask;
		/// <summary>
		/// Last health value seen by AgentCheckIfHurt. The hurt response runs only when current
		/// health falls below it, and then the new value is stored.
		/// </summary>
		protected float previousHealth;
		protected float nextTimeToGrenade;
		protected float nextTimeToShoot;
		protected float nextTimeToTargetUpdate;
		protected float nextTimeToCheckIfUnderTerrain;
		protected float nextTimeToRaycastForGrenade;
		protected float nextTimeForGettingHurt;
		protected float nextTimeToProne;
		protected float nextTimeToSprint;
		protected float nextTimeToWeaponSwitch;
		protected float nextTimeToBayonet;
		protected float nextTimeToMoveFromShooting;
		protected float nextTimeToTargetSorting;
		protected float nextTimeToFallBackOver;
		protected float nextTimeToStopSprint;

		/// <summary>
		/// Shared cast results. hit is overwritten by the grenade, sight and shot linecasts, so
		/// read it right after the cast that filled it.
		/// </summary>
		protected RaycastHit hit, tankHit, specialAbilityHit;
		protected vThirdPersonController ccHit, ccToHeal;
		protected BasicVehicle tankToEnter;

		protected bool tryRandomStop = false;
		/// <summary>
		/// When true, clearing the attack target also turns banzai off.
		/// </summary>
		protected bool tempBanzai;
		/// <summary>
		/// Keeps more than one AgentRaycastAttackTarget coroutine from running at once. It is reset
		/// when the scan ends and in Revive.
		/// </summary>
		protected bool raycasting = false;
		/// <summary>
		/// Copied into agent.isStopped by each AgentLocomotion call.
		/// </summary>
		protected bool stoppingToShoot = false;
		internal BotContainerController container;
		protected float nextTimeToIssueCommand;
		protected float parachuteDeployTime;
		/// <summary>
		/// Only the first AIUpdateTick after creation waits the 4 to 6 second startup delay. The
		/// tick restarted by Revive runs after one normal interval.
		/// </summary>
		private bool firstSpawnTick = true;
		/// <summary>
		/// Three-level state, changed one step at a time by ReduceTickRate and IncreaseTickRate.
		/// </summary>
		private AI_TICK_RATE aiTickRate = AI_TICK_RATE.STANDARD;
		private float currentTickRate = 1.0f;
		private float originalShootWaitDelay;
		private float lowTickRate;
		private float standardTickRate;
		private float highTickRate;
		internal BasicObjective defenseObjective;
		private GameObject defenseMoveTarget;
		/// <summary>
		/// Marker object created in InitializeCC that trails the bot. It is moved to the bot
		/// whenever the bot gets more than 10 units away, so falling back heads to a point at most
		/// about 10 units behind.
		/// </summary>
		private GameObject fallBackWhenHurtPosition;
		private float originalSpeed;
		private Vector3 prevSpineRotation;
		private Vector3 previousMoveTargetPosition;
		internal BasicObjective assignedObjective;
		#endregion
		#region Initalization
		/// <summary>
		/// Order matters here. Tick rates come from timeDelayForAIUpdate, then cc.Init runs, then
		/// the agent takes cc.strafeRunningSpeed. originalSpeed records that resulting speed.
		/// </summary>
		public virtual void Awake()
		{
			CalculateTickRates();
			InitializeCC();
			InitializeAgent();
			DisableFallDamamgeController();
			originalSpeed = agent.speed;
		}
		void DisableFallDamamgeController()
		{
			// Fall damage from this component is switched off for every bot at Awake.
			GetComponent<vThirdPersonFallDamage>().enabled = false;
		}
		public virtual void Start()
		{
			// Random offsets stagger bots created together, so their grenade and target checks do
			// not all fall on the same tick.
			nextTimeToRaycastForGrenade = Time.time + Random.Range(0f, 5f);
			nextTimeToTargetUpdate=Time.time + Random.Range(0f, 1f);
			cc.animator.SetInteger("WeaponType", cc.basicShoot.weaponType);
			sightlineMask = LayerMask.GetMask("Default", "Player", "Smoke");
			playerMask = LayerMask.GetMask("Player");
			// The three loops run until StopAllCoroutines in Revive, which restarts them.
			StartCoroutine(AIUpdateTick());
			StartCoroutine(AIShootTick());
			StartCoroutine(AIAimTick());
		}

		private void CalculateTickRates()
		{
			// With timeDelayForAIUpdate 0.2 this gives standard 0.2 s, low 0.8 s and high about
			// 0.167 s. The bot starts at the standard rate.
			standardTickRate = timeDelayForAIUpdate;
			lowTickRate = timeDelayForAIUpdate * 4;
			highTickRate = timeDelayForAIUpdate / 1.2f;
			currentTickRate = standardTickRate;
		}
		IEnumerator AIUpdateTick()
		{
			// The startup wait uses scaled time, while the loop below waits in real time.
			if (firstSpawnTick)
			{
				firstSpawnTick = false;
				yield return new WaitForSeconds(4f + Random.Range(0f, 2f));
			}
			while (true)
			{
				// Real-time waits keep the same real tick rate under any Time.timeScale, including
				// 0. The Time.time checks inside the steps stop advancing in that case.
				yield return new WaitForSecondsRealtime(currentTickRate);
				AIUpdate();
			}
		}
		IEnumerator AIShootTick()
		{
			while (true)
			{
				// Semi-automatic weapons are polled every 0.25 s, others every 1/fireRate + 0.01
				// s. For example, fireRate 10 gives 0.11 s, just past the 0.1 s that
				// AgentShootAttackTarget adds to nextTimeToShoot after a shot.
				yield return new WaitForSecondsRealtime((cc.basicShoot.isSemi == true) ? 0.25f : 1f / cc.basicShoot.fireRate + 0.01f);
				AIShoot();
			}
		}
		IEnumerator AIAimTick()
		{
			while (true)
			{
				yield return new WaitForSecondsRealtime(1 / 60f);
				AIAim();
			}
		}
		/// <summary>
		/// Returns true for weaponType 6 without further checks. Otherwise it reads canDamageTanks
		/// from the BasicTracer on the weapon's tracer effect, and returns false when there is no
		/// tracer or no such component.
		/// </summary>
		bool CanWeaponDamageTanks()
		{
			bool basicIsRocketeer = cc.basicShoot.weaponType == 6;
			if (basicIsRocketeer)
				return true;
			if (cc.basicShoot.tracerEffect == null)
				return false;
			BasicTracer basicShootTracerComponent = cc.basicShoot.tracerEffect.GetComponent<BasicTracer>();
			if (basicShootTracerComponent != null)
            {
				return basicShootTracerComponent.canDamageTanks;
            }
			return false;
		}
		/// <summary>
		/// Runs the setup only when a vThirdPersonController is present. nextTimeToGrenade,
		/// nextTimeToTargetUpdate, nextTimeToTargetSorting and nextTimeToJump get raw durations
		/// rather than Time.time plus a duration. Start then overwrites nextTimeToTargetUpdate with
		/// a Time.time-based value.
		/// </summary>
		private void InitializeCC()
		{
			cc = GetComponent<vThirdPersonController>();
			if (cc != null)
			{
				cc.Init();
				spine = cc.animator.GetBoneTransform(HumanBodyBones.Spine);
				prevSpineRotation = spine.transform.localEulerAngles;
				cc.isBot = true;
				previousHealth = cc.originalHealth;
				nextTimeToGrenade = grenadeThrowDelay;
				nextTimeToShoot = 0f;
				nextTimeToTargetUpdate=Random.Range(0f, 1f);
				nextTimeToTargetSorting = Random.Range(0f, 5f);
				nextTimeToJump=jumpDelay;
				// The grenade prefab must carry a BasicGrenade component. Its canDamageVehicle
				// flag decides whether AgentGrenadeAttackVehicle ever runs.
				canThrowGrenadeAtVehicle = cc.grenadePrefab.GetComponent<BasicGrenade>().canDamageVehicle;
				rigidbody = GetComponent<Rigidbody>();
				targets.Clear();
				// The first ability waits specialAbilityDelay plus up to 120 s. Later uses add up
				// to specialAbilityRandomDelayOffset instead.
				cc.timeToNextSpecialAbility = Time.time + cc.specialAbilityDelay + UnityEngine.Random.Range(0f, 120f);
				fallBackWhenHurtPosition = new GameObject("FallBackMarker");
				fallBackWhenHurtPosition.transform.position = this.transform.position;
			}
		}

		/// <summary>
		/// Crouches only from standing, so a prone bot stays prone.
		/// </summary>
		public void TakeCover()
        {
			if (!cc.isCrouching && !cc.isProning)
			{
				cc.Crouch(true);
			}
		}

		/// <summary>
		/// Leaves prone first and then crouch, so a bot in either state ends up standing.
		/// </summary>
		public void StandUp()
        {
			if (cc.isCrouching || cc.isProning)
			{
				if (cc.isProning)
				{
					cc.Prone(false);
				}
				if (cc.isCrouching)
				{
					cc.Crouch(false);
				}
			}
		}
		
		/// <summary>
		/// The agent starts at the controller's strafe running speed, which LateUpdate treats as an
		/// animator input of 1.
		/// </summary>
		private void InitializeAgent()
		{
			agent = GetComponentInChildren<NavMeshAgent>();
			if (agent == null)
			{
				Debug.LogError("Navmesh agent missing on bot");
				return;
			}
			agent.speed = cc.strafeRunningSpeed;
			agent.obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		}
		/// <summary>
		/// While the bot falls, the agent stays disabled so the rigidbody moves it. AgentHasLanded
		/// turns the agent back on.
		/// </summary>
		public void Airborne(bool airborneSpawn)
		{
			airborne = airborneSpawn;
			agent.enabled=(airborneSpawn == true) ? false : true;
			if (airborne == true)
				StartCoroutine(AIAirborne());
		}
		/// <summary>
		/// Runs every frame while airborne. The first pass deploys the parachute, and every pass
		/// tests for ground until AgentHasLanded clears airborne.
		/// </summary>
		IEnumerator AIAirborne()
		{
			while (airborne == true)
			{
				AgentDeployParachute();
				AgentHasLanded();
				yield return null;
			}
		}
		
		private void AIAim()
		{
			if (cc.isDead == true || agent.enabled == false)
				return;
			AgentAim();
		}
		private void AIShoot()
		{
			if (cc.isDead == true || agent.enabled == false)
				return;
			AgentMasterAttackTarget();
		}
		
		/// <summary>
		/// AgentCheckIfHurt runs after AgentCheckForAttackTarget, so a damage source replaces any
		/// target found earlier. The move target is then chosen from the result. Dead targets are
		/// cleared only near the end, so a move target chosen this tick can still be a target that
		/// has just died.
		/// </summary>
		private void AIUpdate()
		{
			// Handles brain processing of bot characters
			if (cc.isDead == false && agent.enabled == true && banzai == false)
			{
				// The sight scan runs across frames as a coroutine. The flag stops a new scan from
				// starting before the previous one finishes.
				if (raycasting == false)
					StartCoroutine(AgentRaycastAttackTarget());
				AgentCheckIfUnderTerrain();
				AgentLocomotion();
				AgentSpecialAbility();
				AgentCheckForAttackTarget();
				AgentCheckIfHurt();
				AgentAssignMoveTargetIfNoAttackTarget();
				AgentMoveToTarget();
				AgentGrenadeAttackVehicle();
				AgentClearAttackTarget();
				AgentAttemptToEnterTank();
				AgentStopFollowingPlayerIfPlayerDead();
				AgentUpdateFallBackPosition();
			}

			if (isDead == false && agent.enabled == true && banzai == true)
			{
				AgentCheckIfUnderTerrain();
				AgentLocomotion();
				AgentSpecialAbility();
				AgentFindBanzaiTarget();
				AgentMoveToTarget();
				AgentClearAttackTarget();
			}
		}
		
		private void AgentUpdateFallBackPosition()
		{
			// The 10-unit threshold keeps the fall-back marker a short way behind a moving bot
			// instead of on top of it.
			if (Vector3.Distance(transform.position, fallBackWhenHurtPosition.transform.position) > 10f)
            {
				fallBackWhenHurtPosition.transform.position = transform.position;
            }
		}

		private void AgentOfficerCommands()
		{
			// Rate limited to once every 10 seconds, and only for bots with canIssueCommands.
			if (Time.time > nextTimeToIssueCommand && canIssueCommands)
            {
				Debug.Log("Bot issuing command");
				nextTimeToIssueCommand = Time.time + 10f;
            }
		}

		private void AgentStopFollowingPlayerIfPlayerDead()
        {
			// Assumes moveTarget is set while following. Once followingPlayer is cleared,
			// SetMoveTarget can change the move target again.
			if (followingPlayer)
            {
				vThirdPersonController followedCC = moveTarget.GetComponent<vThirdPersonController>();
				if (followedCC != null && followedCC.isDead)
                {
					followingPlayer = false;
                }
            }
		}

		/// <summary>
		/// Picks the nearest living enemy controller among Player-layer colliders within
		/// detectRadius, and sets it as both attack and move target. When none is found, the bot
		/// heads for objectiveTarget.
		/// </summary>
		private void AgentFindBanzaiTarget()
		{
			if (Time.time > nextTimeToTargetUpdate)
			{
				float distance = Mathf.Infinity;
				bool canMove=false;
				int playerCount = Physics.OverlapSphereNonAlloc(transform.position, detectRadius, playerColliders, playerMask);
				for (int i = 0; i < playerCount; i++)
				{
					Collider playerCollider = playerColliders[i];
					if (playerCollider != null)
					{
						vThirdPersonController playercc = playerCollider.gameObject.GetComponentInParent<vThirdPersonController>();
						if (playercc == null)
							continue;
						float playerccDistanceFromSelf = Vector3.Distance(transform.position, playercc.gameObject.transform.position);
						// If player cc is not on the same team, isn't dead, and the distance from player to self is lower than last closest track GO
						if (playercc != null)
						{
							if (playercc.Team != cc.Team && playercc.isDead == false && playerccDistanceFromSelf < distance)
							{
								distance = playerccDistanceFromSelf;
								attackTarget = playercc.gameObject;
								SetMoveTarget(playercc.gameObject);
								canMove = true;
							}
						}
					}
				}
				nextTimeToTargetUpdate = Time.time + targetUpdateDelay;
				if (canMove == false)
				{
					SetMoveTarget(objectiveTarget);
				}
			}
		}
		private void AgentGrenadeAttackVehicle()
        {
			if (canThrowGrenadeAtVehicle && Time.time > nextTimeToGrenade)
			{
				GrenadeAttackVehicle();
			}
		}
		
		/// <summary>
		/// The agent's velocity is zeroed and the agent stopped before it is disabled. The body
		/// becomes kinematic with its capsule off, so it neither falls nor blocks others.
		/// </summary>
		internal void AgentDie()
		{
			isDead = true;
			agent.velocity = Vector3.zero;
			agent.isStopped=true;
			agent.enabled=false;
			cc._rigidbody.isKinematic=true;
			cc._capsuleCollider.enabled = false;
		}

		/// <summary>
		/// Claims the nearest allied vehicle that has no driver and no bot already heading for it.
		/// It marks botAttemptingToEnter so other bots skip that vehicle, and sets a zero stopping
		/// distance. On success ignoreObjectiveUpdate keeps the value the caller set; when nothing
		/// qualifies it is cleared.
		/// </summary>
		private void FindTankToPilot()
		{
			if (shouldSeekTankToDrive == false)
			{
				ignoreObjectiveUpdate = false;
				return;
			}
			// Scans every BasicVehicle in the scene and sorts them by distance on each call.
			BasicVehicle[] staticTanks = FindObjectsOfType<BasicVehicle>();
			List<BasicVehicle> sortableStaticTanks = new List<BasicVehicle>(staticTanks);
			sortableStaticTanks.Sort(delegate (BasicVehicle a, BasicVehicle b)
			{
				if (a == null || b == null)
					return 1;
				return Vector3.Distance(transform.position, a.transform.position).CompareTo(Vector3.Distance(transform.position, b.transform.position));
			});
			for (int i = 0; i < sortableStaticTanks.Count; i++)
			{
				if (sortableStaticTanks[i].idcs.relationship == cc.Team && sortableStaticTanks[i].driver == null && sortableStaticTanks[i].botAttemptingToEnter == false)
				{
					SetMoveTarget(sortableStaticTanks[i].gameObject);
					goingForTank = true;
					sortableStaticTanks[i].botAttemptingToEnter = true;
					tankToEnter = sortableStaticTanks[i];
					agent.stoppingDistance = 0f;
					return;
				}
			}
			ignoreObjectiveUpdate = false;
		}
		/// <summary>
		/// Each ability type picks its own target. The cooldown is reset whenever an ability
		/// exists, even if no branch used it. For example, a strafing run with no visible target
		/// still waits a full new delay.
		/// </summary>
		public void AgentSpecialAbility()
		{
			if (useSpecialAbility && Time.time >= cc.timeToNextSpecialAbility && Random.Range(0, specialAbilityRandomChance + 1) == 0)
			{
				if (cc.specialAbility != null)
				{
					if (cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.STRAFING_RUN)
					{
						if (attackTarget != null && canSeeAttackTarget)
						{
							cc.SpecialAbility(attackTarget);
						}
					}
					else if (cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.P17_DIVE_BOMBING || cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.KAMAKAZI || cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.V2_ROCKET || cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.MORTAR_STRIKE)
					{
						BasicVehicle nearestEnemyTank = FindNearestEnemyTank(detectRadius);
						if (nearestEnemyTank != null && canSeeAttackTarget)
						{
							cc.SpecialAbility(nearestEnemyTank.gameObject);
						}
						else if (canSeeAttackTarget && attackTarget != null)
						{
							cc.SpecialAbility(attackTarget);
						}
					}
					else if (cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.MEDKIT)
					{
						if (isMedicGivingHealth == false)
						{
							// A medic keeps its chosen ally until it heals them. This bot's own
							// collider is inside the search sphere, so a hurt medic can pick
							// itself at distance 0.
							ccToHeal = FindNearestHurtAlly(50.0f);
						}
						if (ccToHeal != null)
						{
							ignoreObjectiveUpdate = true;
							isMedicGivingHealth = true;
							// Heals once closer than the agent's stopping distance, which
							// AgentMoveToTarget sets to 1 for a plain move target. Otherwise it
							// keeps walking to the ally.
							if (Vector3.Distance(ccToHeal.transform.position, this.transform.position) < agent.stoppingDistance)
							{
								cc.SpecialAbility(ccToHeal.gameObject);
								ignoreObjectiveUpdate = false;
								isMedicGivingHealth = false;
								ccToHeal = null;
							}
							else
							{
								SetMoveTarget(ccToHeal.gameObject);
							}
						}
					}
					else if (cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.AMMO_BOX || cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.DEPLOYABLE_SANDBAGS)
					{
						if (cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.DEPLOYABLE_SANDBAGS)
						{
							// Deploying sandbags also stops movement for 2 seconds.
							nextTimeToMoveFromShooting = Time.time + 2f;
							StartCoroutine(AgentStopToShoot(2f));
						}
						cc.SpecialAbility(transform.gameObject);
					}
					else if (cc.specialAbility.abilityHolder.getType() == SpecialAbilityEnum.SpecialAbility.FIRST_AID)
					{
						cc.SpecialAbility(transform.gameObject);
					}
					cc.timeToNextSpecialAbility = Time.time + cc.specialAbilityDelay + UnityEngine.Random.Range(0f, specialAbilityRandomDelayOffset);
				}
			}
		}
		/// <summary>
		/// A tanker whose move target was cleared by ResetTankToEnter stops seeking the vehicle. A
		/// bot seeking a vehicle keeps that vehicle as its move target.
		/// </summary>
		protected virtual void AgentAssignMoveTargetIfNoAttackTarget()
		{
			if (goingForTank && moveTarget == null)
			{
				goingForTank = false;
				ignoreObjectiveUpdate = false;
			}
			// A medic walking to a hurt ally keeps the ally as its move target.
			if (goingForTank == true || ccToHeal != null)
				return;
			// A visible target is chased. Otherwise the bot heads to the objective, although
			// SetMoveTarget ignores both while a follow or move command is active.
			if (attackTarget != null && canSeeAttackTarget)
			{
				SetMoveTarget(attackTarget);
				return;
			}
			else
			{
				SetMoveTarget(objectiveTarget);
			}
		}
		private void AgentClearAttackTarget()
		{
			if (attackTarget != null && AgentIsTargetDead())
			{
				AgentResetAttackParameters();
			}
		}
		private void AgentAttemptToEnterTank()
		{
			if (tanker && goingForTank)
			{
				// Another driver took the claimed vehicle, so the claim is dropped and the search
				// starts again.
				if (tankToEnter != null && tankToEnter.driver != null)
				{
					ResetTankToEnter();
					FindTankToPilot();
				}
				// Distance is measured to the agent destination, not to the vehicle itself.
				if (Vector3.Distance(agent.destination, this.gameObject.transform.position) < 5.0f)
				{
					// Entry counts as done when cc.PerformAction(KeyCode.E) returns true or this
					// object has been deactivated. The animator is then switched off.
					if (cc.PerformAction(KeyCode.E) || this.gameObject.activeSelf == false)
					{
						cc.animator.enabled = false;
						goingForTank = false;
						return;
					}
				}
			}
		}
		private void ResetTankToEnter()
		{
			goingForTank = false;
			tankToEnter = null;
			moveTarget = null;
		}
		/// <summary>
		/// Runs on the fire tick. Non-banzai bots fire only within an aim cone. Under 2 units any
		/// angle is allowed; from 2 to 10 units the angle must be at most 45°; beyond 10 units it
		/// must be at most 30°. For example, a target 15 units away at 40° is skipped.
		/// </summary>
		private void AgentMasterAttackTarget()
		{
			if (attackTarget == null)
				return;
			if (banzai == false)
			{
				float targetDistance = Mathf.Abs(Vector3.Distance(attackTarget.transform.position, transform.position));
				float targetAngle = DetermineAngleBetweenToAndFrom(attackTarget.transform.position, transform.position);
				if (targetDistance > 2f)
				{
					if (targetDistance > 10f && targetAngle > 30f)
						return;
					if (targetAngle > 45f)
						return;
				}
				// A vehicle target uses only the rocket path, with no bayonet or grenade.
				if (hasTankTarget == true)
				{
					AgentFireAtTank();
					return;
				}
				AgentBayonetAttackTarget();
				AgentShootAttackTarget();
				if (banzai == false)
					AgentGrenadeAttackTarget();
			}
			else
			{
				AgentBayonetAttackTarget();
				AgentShootAttackTarget();
				if (banzai == false)
					AgentGrenadeAttackTarget();
			}
		}
		private void AgentDeployParachute()
		{
			// Deploys once per life. The parachute is parented to the bot, and the rigidbody
			// becomes non-kinematic so the bot falls.
			if (isParachuteDeployed == false && cc.parachute != null)
			{
				isParachuteDeployed = true;
				cc.isParachuting = true;
				parachute = Instantiate(cc.parachute, transform.position, transform.rotation, transform);
				parachuteDeployTime = Time.time;
				cc._rigidbody.isKinematic = false;
			}
		}
		private void AgentHasLanded()
		{
			// The timeout removes the parachute but does not end the landing checks below.
			if (Time.time > parachuteDeployTime + maxParachuteTime || cc.isDead)
			{
				if (parachute != null)
				{
					Destroy(parachute);
				}
			}
			RaycastHit hit;
			// Ground is a hit within one capsule height straight down. The bot then needs a
			// NavMesh point within 10 units to land alive.
			if (Physics.Raycast(transform.position, Vector3.down, out hit, GetComponent<CapsuleCollider>().height))
			{
				NavMeshHit hitNavMesh;
				if (NavMesh.SamplePosition(transform.position, out hitNavMesh, 10.0f, NavMesh.AllAreas))
				{
					airborne = false;
					agent.enabled = true;
					cc.isParachuting = false;
					cc._rigidbody.isKinematic = true;
					// Snaps the bot onto the sampled NavMesh point so the re-enabled agent is on
					// the mesh.
					transform.position = hitNavMesh.position;
					Destroy(parachute);
				}
				else
				{
					// Can't land on navmesh, so either die in the air or destroy self
					cc._rigidbody.isKinematic = true;
					airborne = false;
					cc.Die();
					Destroy(parachute);
				}
			}
			else
			{
				agent.enabled = false;
				cc.AdjustParachuteFallSpeed();
			}
		}

		/// <summary>
		/// Fires only for rocketeers with a vehicle target inside shootRange. An empty magazine
		/// starts a reload and delays both shooting and weapon switching by reloadDelay.
		/// </summary>
		private void AgentFireAtTank()
		{
			if (attackTarget == null || hasTankTarget == false || isRocketeer == false) // just make sure
				return;
			if (cc.basicShoot.currentAmmo <= 0)
			{
				StartCoroutine(AgentReloadCrouch());
				StartCoroutine(cc.basicShoot.Reload());
				this.nextTimeToWeaponSwitch = Time.time + cc.basicShoot.reloadDelay;
				nextTimeToShoot = Time.time + cc.basicShoot.reloadDelay;
			}
			if (cc.isReloading == false && Time.time >= nextTimeToShoot)
			{
				float attackTargetDistance = Vector3.Distance(attackTarget.transform.position, transform.position);
				if (attackTargetDistance > shootRange)
					return;
				Vector3 fireDirection = cc.basicShoot.firespot.transform.forward;
				cc.basicShoot.firespot.transform.forward = fireDirection;
				// aimAccuracy is zeroed only for the duration of the cc.Shoot call and restored
				// right after it.
				float aimAccuracyTemp = aimAccuracy;
				aimAccuracy = 0.0f;
				cc.Shoot();
				aimAccuracy = aimAccuracyTemp;
				nextTimeToShoot = Time.time + 1.0f / cc.basicShoot.fireRate;
				// The muzzle's local rotation is reset to muzzleForward after every shot.
				cc.basicShoot.muzzlespot.transform.localRotation = Quaternion.Euler(cc.basicShoot.muzzleForward);
			}
		}

		private void AgentGrenadeAttackTarget()
		{
			// Needs both the throw cooldown and the sightline-check cooldown to have passed.
			if (attackTarget == null || Time.time < nextTimeToGrenade || Time.time < nextTimeToRaycastForGrenade)
				return;
			float playerDistance = Vector3.Distance(this.transform.position, attackTarget.transform.position);
			if (playerDistance <= grenadeRange && playerDistance >= grenadeRange / 2f)
			{
				GrenadeAttackCC();
			}
		}

		/// <summary>
		/// Throws at the nearest enemy vehicle within grenadeRange, but only if the first collider
		/// on the sightline belongs to that vehicle.
		/// </summary>
		private void GrenadeAttackVehicle()
		{
			BasicVehicle nearestEnemyTank = FindNearestEnemyTank(grenadeRange);
			if (nearestEnemyTank == null)
				return;
			GameObject nearestEnemyTankGameObject = nearestEnemyTank.gameObject;
			if (Physics.Linecast(spine.transform.position, nearestEnemyTankGameObject.transform.position, out hit, sightlineMask))
			{
				if (hit.transform.gameObject.GetComponentInParent<BasicVehicle>() == nearestEnemyTank)
				{
					nextTimeToGrenade = Time.time + grenadeThrowDelay;
					// Setting nextTimeToShoot to now allows a shot on the next fire tick after the
					// throw.
					nextTimeToShoot = Time.time;
					StartCoroutine(cc.ThrowGrenadeAtTarget(nearestEnemyTankGameObject));
					cc.audioController.PlayGrenadeThrow();
				}
			}
			nextTimeToRaycastForGrenade = Time.time + grenadeThrowDelay;
		}
		/// <summary>
		/// Also updates canSeeAttackTarget from the cast. If the cast hits nothing, the flag keeps
		/// its previous value.
		/// </summary>
		private void GrenadeAttackCC()
		{
			if (Physics.Linecast(spine.transform.position, attackTarget.transform.position, out hit, sightlineMask))
			{
				ccHit = hit.transform.gameObject.GetComponentInParent<vThirdPersonController>();
				if (ccHit == attackTarget.GetComponentInParent<vThirdPersonController>())
				{
					canSeeAttackTarget = true;
					nextTimeToGrenade = Time.time + grenadeThrowDelay;
					nextTimeToShoot = Time.time;
					StartCoroutine(cc.ThrowGrenadeAtTarget(attackTarget));
					cc.audioController.PlayGrenadeThrow();
				}
				else
				{
					canSeeAttackTarget = false;
				}
			}
			nextTimeToRaycastForGrenade = Time.time + grenadeThrowDelay;
		}

		private void AgentBayonetAttackTarget()
		{
			// char is bayoneting
			if (Vector3.Distance(attackTarget.transform.position, transform.position) < 5.0f && cc.basicShoot.bayonet == true && Time.time > nextTimeToBayonet)
			{
				vThirdPersonController targetCC = attackTarget.GetComponent<vThirdPersonController>();
				if (targetCC != null && cc.isDead == false)
				{
					cc.basicShoot.firespot.transform.LookAt(attackTarget.transform.position);
					cc.BayonetAttackRaycast();
					nextTimeToBayonet = Time.time + 0.5f;
				}
			}
		}
		/// <summary>
		/// Reacts only when health has dropped since the last check and a damage source is set. The
		/// early return for a source beyond shootRange also skips the prone and fall-back rolls for
		/// that hit.
		/// </summary>
		private void AgentCheckIfHurt()
		{
			if (cc != null)
			{
				if (cc.damageSource != null && cc.currentHealth < previousHealth)
				{
					previousHealth = cc.currentHealth;
					vThirdPersonController damageInstigatorCC = cc.damageSource.GetComponentInParent<vThirdPersonController>();
					if (damageInstigatorCC != null && damageInstigatorCC.Team != cc.Team)
					{
						if (Vector3.Distance(damageInstigatorCC.gameObject.transform.position, transform.position) > shootRange)
							return;
						// Targets the attacker's spine bone, matching what the sight scan stores.
						attackTarget = damageInstigatorCC.animator.GetBoneTransform(HumanBodyBones.Spine).gameObject;
						nextTimeToShoot = Time.time;
						hasTankTarget = false;
						canSeeAttackTarget = true;
						nextTimeForGettingHurt = Time.time + 5.0f;
						SphereAlertToEnemy();
					}
					
					// Below half of original health, and no sooner than nextTimeToProne, the bot
					// may go prone and call for a medic.
					if (cc.currentHealth < cc.originalHealth / 2f && Time.time > nextTimeToProne)
					{
						if (Random.Range(0, proneLikeliness + 1) == 0)
						{
							StartCoroutine(AgentProneForSeconds(proneLength));
							cc.audioController.PlayMedicCall();
						}
					}

					// Falling back moves the bot toward the trailing marker at once and resumes
					// movement. Further fall-backs are blocked for 3 to 10 seconds.
					if (Time.time > nextTimeToFallBackOver && Random.Range(0, fallBackChance) == 0)
                    {
						SetMoveTarget(fallBackWhenHurtPosition);
						AgentMoveToTarget();
						nextTimeToFallBackOver = Time.time + Random.Range(3f, 10f);
						nextTimeToMoveFromShooting = Time.time;
						cc.animator.SetTrigger("IsWipingSweat");
					}
				}
			}
		}
		/// <summary>
		/// Uses an all-layer sphere. Every same-team collider whose controller has a
		/// BasicBotController is alerted, including this bot's own and repeats for allies with
		/// several colliders.
		/// </summary>
		private void SphereAlertToEnemy()
		{
			int allyCount = Physics.OverlapSphereNonAlloc(transform.position, alertAlliesToEnemyRadius, alliedColliders);
			for (int i = 0; i < allyCount; i++)
            {
				Collider allyCollider = alliedColliders[i];
				if (allyCollider != null)
                {
					vThirdPersonController allyCharacter = allyCollider.gameObject.GetComponentInParent<vThirdPersonController>();
					if (allyCharacter != null && cc.Team == allyCharacter.Team)
                    {
						BasicBotController bbc = allyCharacter.GetComponent<BasicBotController>();
						if (bbc != null)
                        {
							bbc.AlertToEnemy(cc.damageSource);
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Looks for the controller on the damage source object itself and targets its spine field.
		/// New target scans are pushed back by targetUpdateDelay.
		/// </summary>
		public void AlertToEnemy(vThirdPersonController newDamageSource)
        {
			vThirdPersonController damageInstigatorCC = newDamageSource.gameObject.GetComponent<vThirdPersonController>();
			if (damageInstigatorCC != null)
			{
				attackTarget = damageInstigatorCC.spine;
				nextTimeToShoot = Time.time;
				nextTimeToTargetUpdate = Time.time + targetUpdateDelay; // this will suppress any attempts to check for new target
				hasTankTarget = false;
				canSeeAttackTarget = true;
				nextTimeForGettingHurt = Time.time + 1f;
			}
		}
		
		IEnumerator AgentProneForSeconds(float seconds)
		{
			cc.Prone(true);
			// The next prone may start as soon as this one ends.
			nextTimeToProne = Time.time + seconds;
			yield return new WaitForSeconds(seconds);
			cc.Prone(false);
		}
		/// <summary>
		/// Scans only when there is no attack target. For rocketeers, a visible enemy vehicle
		/// becomes the target. The loop body returns on its first pass, so at most one weapon
		/// switch happens per call.
		/// </summary>
		private void AgentCheckForAttackTarget()
		{
			if (Time.time < nextTimeToTargetUpdate || attackTarget != null)
				return;
			nextTimeToTargetUpdate = Time.time + targetUpdateDelay;
			if (isRocketeer == true && AgentCheckForTankTarget() == true)
			{
				while (CanWeaponDamageTanks() == false && canSwitchWeapons == true)
				{
					cc.SelectWeapon(true);
					this.nextTimeToShoot = Time.time + 1.0f;
					this.nextTimeToWeaponSwitch = Time.time + cc.basicShoot.reloadDelay;
					return;
				}
			}
		}

		public void SortTargets()
        {
			// Sorted at most once per second. The scan can start from a stale order in between.
			if (Time.time > nextTimeToTargetSorting)
			{
				targets.Sort(CompareTargetDistance);
				nextTimeToTargetSorting = Time.time + 1f;
			}
		}
		/// <summary>
		/// Checks the in-range targets in distance order, one per numberOfFramesBetweenRayCasts
		/// frames. A target must be within viewConeAngle and have a clear line to its spine. The
		/// first collider hit only has to belong to some living enemy, and attackTarget is then set
		/// to targets[i]'s spine.
		/// </summary>
		IEnumerator AgentRaycastAttackTarget()
		{
			SortTargets();
			raycasting = true;

			for (int i = 0; i < targets.Count; i++)
			{
				if (isDead)
					break;
				if (targets[i] != null && Vector3.Distance(transform.position, targets[i].transform.position) <= shootRange)
				{
					vThirdPersonController targetCC = targets[i].GetComponentInParent<vThirdPersonController>();
					GameObject targetLOF = null;
					if (targetCC != null && targetCC.gameObject.activeSelf)
						targetLOF = targetCC.spine;
					if (DetermineAngleBetweenToAndFrom(targets[i].transform.position, transform.position) < viewConeAngle )
					{
						if (targetLOF != null && Physics.Linecast(cc.spine.transform.position, targetLOF.transform.position, out hit, sightlineMask))
						{
							Debug.DrawLine(cc.spine.transform.position, hit.point, Color.red, 1.0f);
							ccHit = hit.transform.gameObject.GetComponentInParent<vThirdPersonController>();
							if (ccHit != null && ccHit.isDead == false && ccHit.Team != cc.Team)
							{
								canSeeAttackTarget = true;
								cc.audioController.PlayEnemySpotted();
								raycasting = false;
								attackTarget = targetLOF;
								break;
							}
						}
					}
					// The yield sits inside the range check, so out-of-range entries are skipped
					// without waiting a frame.
					for (int j = 0; j < numberOfFramesBetweenRayCasts; ++j)
						yield return 0;
				}
			}
			raycasting = false;
		}
		
		/// <summary>
		/// The linecast is unmasked, so any collider blocks the view. If the cast hits nothing, the
		/// previous target state is kept.
		/// </summary>
		private bool AgentCheckForTankTarget()
		{
			BasicVehicle nearestEnemyTank = FindNearestEnemyTank(detectRadius);
			if (nearestEnemyTank != null)
			{
				if (Physics.Linecast(cc.spine.transform.position, nearestEnemyTank.gameObject.transform.position, out tankHit))
				{
					BasicVehicle tankHitVehicle = tankHit.transform.gameObject.GetComponentInParent<BasicVehicle>();

					if (tankHitVehicle == null)
					{
						// The collider hit may sit above the vehicle component in the hierarchy,
						// so children are searched as well.
						tankHitVehicle = tankHit.transform.gameObject.GetComponentInChildren<BasicVehicle>();
					}

					if (tankHitVehicle == nearestEnemyTank && nearestEnemyTank != null)
					{
						attackTarget = tankHitVehicle.transform.gameObject;
						hasTankTarget = true;
						canSeeAttackTarget = true;
						cc.audioController.PlayTankSpotted();
					}
					else
					{
						attackTarget = null;
						hasTankTarget = false;
						canSeeAttackTarget = false;
					}
				}
			}
			else
			{
				attackTarget = null;
				hasTankTarget = false;
				canSeeAttackTarget = false;
			}
			return hasTankTarget;
		}
		/// <summary>
		/// Uses an all-layer sphere. It skips vehicles whose root is tagged "Finish" and those for
		/// which IsDriverSameTeamAsCCDefaultTrue is true, and keeps the closest remaining one. A
		/// vehicle with several colliders is tested once per collider.
		/// </summary>
		private BasicVehicle FindNearestEnemyTank(float radius)
		{
			int tankCount = Physics.OverlapSphereNonAlloc(transform.position, radius, tankColliders);
			float distance = Mathf.Infinity;
			BasicVehicle enemyTank = null;
			for (int i = 0; i < tankCount; i++)
			{
				Collider tankCollider = tankColliders[i];
				if (tankCollider != null)
				{
					BasicVehicle tankVehicle = tankCollider.gameObject.GetComponentInParent<BasicVehicle>();
					if (tankVehicle)
					{
						float tankDistance = Vector3.Distance(tankVehicle.gameObject.transform.position, transform.position);
						if (cc != null && tankVehicle != null && tankVehicle.transform.root.tag != "Finish" && tankDistance < distance && tankVehicle.IsDriverSameTeamAsCCDefaultTrue(cc.Team) == false)
						{
							distance = tankDistance;
							enemyTank = tankVehicle;
						}
					}
				}
			}
			return enemyTank;
		}
		/// <summary>
		/// Returns the closest same-team controller below its original health within radius, or
		/// null.
		/// </summary>
		private vThirdPersonController FindNearestHurtAlly(float radius)
		{
			int friendCount = Physics.OverlapSphereNonAlloc(transform.position, radius, alliedColliders);
			float distance = Mathf.Infinity;
			vThirdPersonController nearestHurtAlly = null;
			for (int i = 0; i < friendCount; i++)
			{
				Collider friendCollider = alliedColliders[i];
				if (friendCollider != null)
				{
					vThirdPersonController friendColliderCC = friendCollider.gameObject.GetComponentInParent<vThirdPersonController>();
					if (friendColliderCC)
					{
						float friendColliderCCDistance = Vector3.Distance(friendColliderCC.gameObject.transform.position, transform.position);
						if (cc != null && friendColliderCC != null && friendColliderCC.currentHealth < friendColliderCC.originalHealth && friendColliderCCDistance < distance && cc.Team == friendColliderCC.Team)
						{
							distance = friendColliderCCDistance;
							nearestHurtAlly = friendColliderCC;
						}
					}
				}
			}
			return nearestHurtAlly;
		}
		int CompareVehicleDistance(BasicVehicle a, BasicVehicle b)
		{
			if (a == null || b == null)
				return 1;
			return Vector3.Distance(transform.position, a.transform.position).CompareTo(Vector3.Distance(transform.position, b.transform.position));
		}
		/// <summary>
		/// Compares by distance from this bot; any null entry compares as greater.
		/// </summary>
		int CompareTargetDistance(GameObject a, GameObject b)
        {
			if (a == null || b == null)
				return 1;
			return Vector3.Distance(transform.position, a.transform.position).CompareTo(Vector3.Distance(transform.position, b.transform.position));
		}
		#endregion
		/// <summary>
		/// Stops every coroutine, including airborne, prone and stop-to-shoot waits, then restarts
		/// the three ticks. BiasBotToBeNormal runs before beingCommanded is cleared, so any command
		/// scaling is undone.
		/// </summary>
		public virtual void Revive()
		{
			StopAllCoroutines();
			raycasting = false;
			stoppingToShoot = false;
			BiasBotToBeNormal();
			cc.animator.enabled = true;
			isParachuteDeployed = false;
			isDead = false;
			cc.isProning = false;
			cc.isCrouching = false;
			cc._rigidbody.isKinematic = true;
			cc._capsuleCollider.enabled = true;

			// The agent is re-enabled, and set going again when it is on the navmesh. Warp then places
			// it at the current position.
			agent.enabled = true;
			if (agent.isOnNavMesh)
			{
				agent.isStopped = false;
			}

			agent.Warp(transform.position);

			ignoreObjectiveUpdate = false;
			ccToHeal = null;
			isMedicGivingHealth = false;
			attackTarget = null;
			moveTarget = null;
			// With the objective cleared, a bot without a visible target has nowhere to go until
			// AgentSetObjectiveTarget is called again.
			objectiveTarget = null;
			hasTankTarget = false;
			canSeeAttackTarget = false;
			previousHealth = cc.currentHealth;
			nextTimeToGrenade = Time.time;
			nextTimeToShoot = Time.time;
			nextTimeToTargetUpdate = Time.time + Random.Range(0f, 2f);
			nextTimeToCheckIfUnderTerrain = Time.time;
			nextTimeToRaycastForGrenade = Time.time + Random.Range(1f, 10f);
			nextTimeToProne = Time.time;
			followingPlayer = false;
			holdingPosition = false;
			movingToCommandedPosition = false;
			beingCommanded = false;
			agent.speed = cc.strafeRunningSpeed;
			// A tanker blocks objective updates and immediately searches for a vehicle to drive.
			if (tanker)
			{
				ignoreObjectiveUpdate = true;
				FindTankToPilot();
			}
			else if (moveTarget != null || goingForTank == false && tanker == true)
				agent.SetDestination(moveTarget.transform.position);
			StartCoroutine(AIUpdateTick());
			StartCoroutine(AIShootTick());
			StartCoroutine(AIAimTick());
		}
		void LateUpdate()
		{
			// The vertical input is speed divided by running speed, so running gives 1. At sprint
			// speed a ratio of 1 or more becomes 1.5, which AgentShootAttackTarget reads as
			// sprinting. The horizontal input is the raw local sideways velocity.
			Vector3 velocity = transform.InverseTransformDirection(agent.velocity);
			float xVelocity = velocity.x;
			float zVelocity = (agent.velocity.magnitude) / cc.strafeRunningSpeed;
			if (agent.speed == cc.strafeSprintSpeed && zVelocity >= 1f)
			{
				zVelocity = 1.5f;
			}
			cc.animator.SetFloat("InputVertical", zVelocity, 0.1f, Time.deltaTime);
			cc.animator.SetFloat("InputHorizontal", xVelocity, 0.1f, Time.deltaTime);
		}
		/// <summary>
		/// Sprinting has hysteresis. Starting a sprint allows it to stop only after 1 s, and
		/// stopping allows a new sprint only after 1 s. Crouching or prone then halves the running
		/// speed, overriding either choice.
		/// </summary>
		private void AgentLocomotion()
		{
			if (cc.isParachuting || cc.isMounted)
				return;
			// Applies any pending stop-to-shoot before speeds are chosen.
			agent.isStopped = stoppingToShoot;
			// Leaves prone when the path climbs, shown by an upward desired velocity above 0.25.
			if (agent.desiredVelocity.y > 0.25f)
			{
				cc.Prone(false);
			}
			if (moveTarget != null && canSeeAttackTarget == false && Time.time > nextTimeToSprint && Vector3.Distance(moveTarget.transform.position, this.transform.position) > sprintDistance)
			{
				nextTimeToStopSprint = Time.time + 1f;
				agent.speed = cc.strafeSprintSpeed;
			}
			else if (canSeeAttackTarget && Time.time > nextTimeToStopSprint)
			{
				nextTimeToSprint = Time.time + 1f;
				agent.speed = cc.strafeRunningSpeed;
			}
			if (cc.isCrouching || cc.isProning)
			{
				agent.speed = cc.strafeRunningSpeed / 2;
			}
		}
		private void AgentCheckIfUnderTerrain()
		{
			if (Time.time > nextTimeToCheckIfUnderTerrain)
			{
				// This is a general method to check if the bot is below terrain (bad bot pathing)
				if (transform.position.y + 5f < -10f)
				{
					Debug.Log("Killed " + this.gameObject.name + " was under floor");
					cc.Die();
				}
				nextTimeToCheckIfUnderTerrain = Time.time + 5f;
			}
		}

		/// <summary>
		/// Stopping distance is 5 when chasing the attack target and 1 otherwise. A vehicle target
		/// overrides it with 20 and banzai with 0.5, in that order, and this also overrides the 0
		/// set by FindTankToPilot.
		/// </summary>
		private void AgentMoveToTarget()
		{
			if (moveTarget == null)
				return;
			if (agent.isOnNavMesh)
			{
				if (defending == false && holdingPosition == false)
				{
					agent.stoppingDistance = attackTarget == moveTarget ? 5f : 1f;
					if (hasTankTarget == true)
					{
						agent.stoppingDistance = 20f;
					}
					if (banzai == true)
					{
						agent.stoppingDistance = 0.5f;
					}
					agent.SetDestination(moveTarget.transform.position);
					previousMoveTargetPosition = moveTarget.transform.position;
				}
			}
		}
		/// <summary>
		/// A commanded bot turns its whole body toward the target or its path. The agent's own
		/// rotation is off while commanded. An uncommanded bot turns to a visible target, or
		/// otherwise its spine follows the path horizontally.
		/// </summary>
		protected virtual void AgentAim()
		{
			if (beingCommanded)
			{
				if (canSeeAttackTarget && attackTarget != null)
				{
					cc.RotateToTarget(attackTarget.transform);
					cc.basicShoot.firespot.transform.LookAt(attackTarget.transform.position);
				}
				else
				{
					InstantlyTurn(agent.steeringTarget);
				}
				return;
			}

			if (attackTarget != null && canSeeAttackTarget == false)
			{
				Vector3 aimPoint = attackTarget.transform.position;
				if (hasTankTarget == true)
					aimPoint = AgentBiasAimPointForDistance(aimPoint);
				if (banzai == true && tempBanzai == false)
				{
					cc.RotateSpineTowardAnotherTransform(attackTarget.transform);
				}
			}
			else if (attackTarget != null && canSeeAttackTarget == true)
			{
				cc.RotateToTarget(attackTarget.transform);
				cc.basicShoot.firespot.transform.LookAt(attackTarget.transform.position);
			}
			else
			{
				cc.RotateSpineTowardAnotherPointOnlyHorizontal(agent.steeringTarget);
			}
		}

		/// <summary>
		/// Within twice the stopping distance of the move target, turns toward a point 25 units
		/// along that target's forward, so the bot faces the way it does.
		/// </summary>
		public void AimSameDirectionAsPlayerWhenClose()
        {
			if (moveTarget != null)
            {
				if (Vector3.Distance(transform.position, moveTarget.transform.position) < agent.stoppingDistance * 2f)
				{
					// Bot is close to the target, so try to mimic the player characters rotation
					InstantlyTurn(moveTarget.transform.position + moveTarget.transform.forward * 25f);
				}
			}
        }
		Vector3 AgentBiasAimPointForDistance(Vector3 aimPoint)
		{
			// Formula for tank aim bias is that the bot aims 1 meter higher for every 7 meters between target
			float distance = Vector3.Distance(aimPoint, transform.position);
			// For example, a vehicle 35 units away gives a bias of 5 units up.
			float bias = distance / 7.0f;
			aimPoint = aimPoint + bias * Vector3.up;
			return aimPoint;
		}
		protected virtual void AgentShootAttackTarget()
		{
			// An InputVertical above 1 means the sprint value of 1.5 that LateUpdate writes, so
			// sprinting bots do not fire.
			if (attackTarget == null || cc.animator.GetFloat("InputVertical") > 1f)
				return;
			if (banzai == false)
			{
				// When the current weapon can damage tanks but the target is not a tank, the bot
				// cycles weapons and waits 1 s before shooting.
				if (CanWeaponDamageTanks() == true && hasTankTarget == false && canSwitchWeapons == true && Time.time > nextTimeToWeaponSwitch)
				{
					// bot is not afraid of switching temporarily to rocket launcher
					cc.SelectWeapon(true);
					this.nextTimeToShoot = Time.time + 1.0f;
					this.nextTimeToWeaponSwitch = Time.time + cc.basicShoot.reloadDelay;
					return;
				}
				float attackTargetDistance = Vector3.Distance(transform.position, attackTarget.transform.position);
				if (cc.basicShoot.currentAmmo <= 0)
				{
					// bot needs reload
					StartCoroutine(AgentReloadCrouch());
					StartCoroutine(cc.basicShoot.Reload());
					this.nextTimeToShoot = Time.time + cc.basicShoot.reloadDelay;
					cc.audioController.PlayReloading();
					// While reloading with a visible target, a bot holding more than one weapon
					// switches instead of waiting.
					if (canSeeAttackTarget && cc.basicWeaponContainer.transform.childCount > 1 && Time.time > nextTimeToWeaponSwitch && canSwitchWeapons == true)
					{
						cc.SelectWeapon(true);
						this.nextTimeToShoot = Time.time + 1.0f;
						this.nextTimeToWeaponSwitch = Time.time + cc.basicShoot.reloadDelay;
						return;
					}
					this.nextTimeToWeaponSwitch = Time.time + cc.basicShoot.reloadDelay;
					return;
				}
				if (Time.time >= nextTimeToShoot && attackTargetDistance < shootRange)
				{
					float AIM_ANGLE_TOLERANCE = 5f;
					float attackTargetAngle = DetermineAngleBetweenToAndFrom(attackTarget.transform.position, transform.position);
					// The firespot is pointed at the target only within 5° of forward, or while
					// defending. Otherwise the shot goes along the firespot's current direction.
					if (attackTargetAngle <= AIM_ANGLE_TOLERANCE || defending)
					{
						cc.basicShoot.firespot.transform.LookAt(attackTarget.transform.position);
					}
					Vector3 fireDirection = cc.basicShoot.firespot.transform.forward;
					fireDirection.x += UnityEngine.Random.Range(-aimAccuracy, aimAccuracy);
					fireDirection.y += UnityEngine.Random.Range(-aimAccuracy, aimAccuracy);
					fireDirection.z += UnityEngine.Random.Range(-aimAccuracy, aimAccuracy);
					
					ccHit = null;
					// The shot is fired only if the first collider on the line from the firespot
					// is a living enemy.
					if (Physics.Linecast(cc.basicShoot.firespot.transform.position, attackTarget.transform.position, out hit, sightlineMask))
					{
						Debug.DrawLine(cc.basicShoot.firespot.transform.position, hit.point, Color.red, 1.0f);
						ccHit = hit.transform.gameObject.GetComponentInParent<vThirdPersonController>();
						// attack target is in target sight, LETS GO
					}
					if (ccHit != null && ccHit.isDead == false && ccHit.Team != cc.Team && !cc.isSprinting)
					{
						canSeeAttackTarget = true;
						cc.basicShoot.firespot.transform.forward = fireDirection;
						cc.Shoot();
						nextTimeToShoot = Time.time + 1.0f / cc.basicShoot.fireRate;
						StartCoroutine(AgentStopToShoot(shootingWaitDelay));
					}
					cc.basicShoot.muzzlespot.transform.localRotation = Quaternion.Euler(cc.basicShoot.muzzleForward);
				}
			}
			else
			{
				// bot is doing a banzai charge, shoot without considering reloading
				if (Vector3.Distance(attackTarget.transform.position, transform.position) < shootRange)
				{
					// In a charge, weaponType 5 ignores the shot cooldown.
					if (cc.basicShoot.weaponType != 5 && Time.time < nextTimeToShoot)
						return;
					cc.Shoot();
					nextTimeToShoot = Time.time + 1.0f / cc.basicShoot.fireRate;
				}
			}

			// Running locomotion right after a shot applies the new stoppingToShoot to the agent
			// without waiting for the decision tick.
			cc.UpdateAnimator();
			AgentLocomotion();
		}
		/// <summary>
		/// Several waits can overlap, and whichever finishes first clears stoppingToShoot. Nothing
		/// happens when the agent is off the NavMesh or disabled.
		/// </summary>
		IEnumerator AgentStopToShoot(float waitDelay)
		{
			if (agent.isOnNavMesh && agent.isActiveAndEnabled)
			{
				nextTimeToMoveFromShooting = Time.time + waitDelay;
				stoppingToShoot = true;
				yield return new WaitForSeconds(waitDelay);
				stoppingToShoot = false;
			}
		}
		private void AgentResetAttackParameters()
		{
			if (attackTarget != null)
			{
				attackTarget = null;
				canSeeAttackTarget = false;
				hasTankTarget = false;
				if (tempBanzai == true)
				{
					banzai = false;
				}
			}
		}
		/// <summary>
		/// A vehicle counts as dead when its root is tagged "Finish". A character counts as dead
		/// when its controller reports isDead or no controller is found.
		/// </summary>
		private bool AgentIsTargetDead()
		{
			if (hasTankTarget == true)
			{
				BasicVehicle basicVehicleController = attackTarget.GetComponentInChildren<BasicVehicle>();
				if (basicVehicleController == null)
				{
					basicVehicleController = attackTarget.GetComponentInParent<BasicVehicle>();
				}
				if (basicVehicleController != null)
				{
					if (basicVehicleController.gameObject.transform.root.tag == "Finish")
					{
						return true;
					}
					return false;
				}
				return false;
			}
			else
			{
				vThirdPersonController attackTargetCC = attackTarget.GetComponentInParent<vThirdPersonController>();
				return attackTargetCC != null ? attackTargetCC.isDead : true;
			}
		}
		// Command targets
		public void AgentSetObjectiveTarget(GameObject objective)
		{
			// The battle cry plays even when the objective change is ignored.
			if (isDead == false)
				cc.audioController.PlayBattleCry();
			if (ignoreObjectiveUpdate == false)
				objectiveTarget = objective;
		}
		/// <summary>
		/// Crouches from standing for a random reloadDelay to reloadDelay + 10 seconds. After that,
		/// shooting is pushed back by reloadDelay again.
		/// </summary>
		IEnumerator AgentReloadCrouch()
		{
			if (cc.isCrouching == false && cc.isProning == false)
			{
				cc.Crouch(true);
				yield return new WaitForSeconds(Random.Range(cc.basicShoot.reloadDelay, cc.basicShoot.reloadDelay + 10f));
				cc.Crouch(false);
			}
			nextTimeToShoot = Time.time + cc.basicShoot.reloadDelay;
		}
		void OnDisable()
		{
			agent.enabled = false;
		}
		void OnEnable()
		{
			agent.enabled = true;
			// Warping re-places the agent at the current transform after re-enabling.
			agent.Warp(transform.position);
		}
		/// <summary>
		/// Returns the angle in degrees from 0 to 180 between transform.forward and the direction
		/// from from to to. For example, a target directly to the right gives 90.
		/// </summary>
		float DetermineAngleBetweenToAndFrom(Vector3 to, Vector3 from)
		{
			Vector3 direction = to - from;
			direction = direction.normalized;
			float dot = Vector3.Dot(direction, transform.forward);
			float radAngle = Mathf.Acos(dot);
			float angle = radAngle * Mathf.Rad2Deg;
			return angle;
		}
		/// <summary>
		/// Skips points within 1 unit. Each call rotates Time.deltaTime * rotationSpeed of the way,
		/// for example 0.016 * 10 = 0.16 per call.
		/// </summary>
		void InstantlyTurn(Vector3 destination)
		{
			if ((destination - transform.position).magnitude < 1.0f)
				return;
			Vector3 characterToDestinationDirection = (destination - transform.position).normalized;
			Quaternion lookRotation = Quaternion.LookRotation(characterToDestinationDirection);
			transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, Time.deltaTime * rotationSpeed);
		}

		/// <summary>
		/// Guarded by beingCommanded, so the scaling applies only once per command period. Agent
		/// rotation is turned off so that AgentAim turns the body.
		/// </summary>
		private void BiasBotToBeSmarter()
        {
			if (!beingCommanded)
            {
				if (agent != null)
					agent.updateRotation = false;
				shootRange *= 2f;
				detectRadius *= 2f;
				viewConeAngle *= 2f;
				sprintDistance /= 2f;
				originalShootWaitDelay = shootingWaitDelay;
				shootingWaitDelay = 0f;
            }
        }
		private void BiasBotToBeNormal()
        {
			// Reverses the scaling only while beingCommanded is still true, which pairs it with
			// one earlier BiasBotToBeSmarter.
			if (beingCommanded)
			{
				if (agent != null)
					agent.updateRotation = true;
				shootRange /= 2f;
				detectRadius /= 2f;
				viewConeAngle /= 2f;
				sprintDistance *= 2f;
				shootingWaitDelay = originalShootWaitDelay;
			}
		}

		#region Command
		// call this to make the AI follow you
		public void FollowPlayer(GameObject objectToFollow)
		{
			// Vehicle-seeking bots and bots with canReceiveCommands off ignore this command.
			if (goingForTank == true || canReceiveCommands == false)
				return;
			holdingPosition = false;
			movingToCommandedPosition = false;
			// Both lock flags are cleared first so SetMoveTarget accepts the new target.
			followingPlayer = false;
			this.SetMoveTarget(objectToFollow);
			followingPlayer = true;
			// BiasBotToBeSmarter runs before beingCommanded is set, so a bot already under command
			// is not biased again.
			BiasBotToBeSmarter();
			beingCommanded = true;
			defending = false;
		}
		// Call this to move the AI close to a position
		public void MoveToCommandedPosition(GameObject moveToObject)
		{
			if (canReceiveCommands == false || goingForTank == true)
				return;
			holdingPosition = false;
			followingPlayer = false;
			// followingPlayer is cleared first. Once movingToCommandedPosition is set,
			// SetMoveTarget keeps this target until a follow, hold or dismissal clears that flag.
			this.SetMoveTarget(moveToObject);
			movingToCommandedPosition = true;
			BiasBotToBeSmarter();
			beingCommanded = true;
			defending = false;
		}
		// Call this to force ai to hold current position
		public void HoldPosition(bool value)
		{
			if (canReceiveCommands == false || goingForTank == true)
				return;
			// The hold flag stops destination updates, and clearing movingToCommandedPosition lets
			// SetMoveTarget work again. followingPlayer keeps its value.
			holdingPosition = value;
			movingToCommandedPosition = false;
			BiasBotToBeSmarter();
			beingCommanded = true;
			defending = false;
		}
		// Call this to let the AI revert to default
		public void DismissFromCommand()
		{
			// Undoes the range scaling, then clears every command flag so targeting and movement
			// return to normal.
			BiasBotToBeNormal();
			holdingPosition = false;
			followingPlayer = false;
			movingToCommandedPosition = false;
			beingCommanded = false;
		}
		#endregion
		public void SetMoveTarget(GameObject target)
		{
			// Any caller is ignored while a follow or move command is active.
			if (followingPlayer == false && movingToCommandedPosition == false)
			{
				this.moveTarget = target;
			}
		}

		internal void ReduceTickRate()
		{
			// One step down per call: HIGH goes to STANDARD and STANDARD goes to LOW. At LOW
			// nothing changes. The new interval applies from the next wait of AIUpdateTick.
			if (aiTickRate == AI_TICK_RATE.STANDARD)
			{
				aiTickRate = AI_TICK_RATE.LOW;
				currentTickRate = lowTickRate;
			}
			else if (aiTickRate == AI_TICK_RATE.HIGH)
			{
				aiTickRate = AI_TICK_RATE.STANDARD;
				currentTickRate = standardTickRate;
			}
		}

		internal void IncreaseTickRate()
		{
			// One step up per call: LOW goes to STANDARD and STANDARD goes to HIGH. At HIGH
			// nothing changes.
			if (aiTickRate == AI_TICK_RATE.STANDARD)
			{
				aiTickRate = AI_TICK_RATE.HIGH;
				currentTickRate = highTickRate;
			}
			else if (aiTickRate == AI_TICK_RATE.LOW)
			{
				aiTickRate = AI_TICK_RATE.STANDARD;
				currentTickRate = standardTickRate;
			}
		}

		public BotContainerController GetBotContainer()
		{
			return container;
		}
	}
}
