using UnityEngine;
using System.Collections;
using UnityEngine.AI;
namespace RenveVex.KTP
{
	public class AI_Control_CS : MonoBehaviour 
	{

		[Header ("AI settings")]

		[Tooltip ("Set 'Waypoint_Pack' in the scene.")]
		public GameObject waypointPack;
		[Tooltip ("Allowable range of each waypoint.")]
		public float waypointRadius = 5f;
		[Range (0, 1), Tooltip ("0 = Order, 1 = Random")]
		public int patrolType = 1;
		[Tooltip ("Visibility radius of this AI.")]
		public float visibilityRadius = 512f;
		[Tooltip ("Distance that this AI will approach the target.")]
		public float approachDistance = 128f;
		[Tooltip ("Time required for losing sight of the target.")]
		public float lostCount = 10f;
		[Tooltip ("Do not attack anything.")]
		public bool noAttack;
		[Tooltip ("Do not chase the target.")]
		public bool noChase;
		[Tooltip ("Time required for detecting the target.")]
		public float detectCount;
		
		[Tooltip ("Assign the 'AI_Eye'.")]
		public Transform eyeTransform;
		[Tooltip ("Assign the 'AI_Hand'.")]
		public AI_Hand_Control_CS handScript;
		[Tooltip ("Assign 'AI_Obstacle_Object' prefab.")]
		public GameObject obstaclePrefab;
		[Tooltip ("Assign 'AI_NavMeshAgent_Object' Prefab.'")]
		public GameObject navMeshAgentPrefab;
		[Tooltip ("Distance from the 'NavMeshAgent_Object'.")]
		public float agentDistance = 5f;

		[HideInInspector]
		public float speedOrder;
		[HideInInspector]
		public float turnOrder;
		[HideInInspector]
		public int actionType;			// 0 = WayPoint, 1 = Chase.
		[HideInInspector]
		public float targetAIUpperOffset;	// The transform value to aim.
		[HideInInspector]
		public Rigidbody targetRigidbody;
		[HideInInspector]
		public float targetDistance;
		[HideInInspector]
		public Transform targetRoot;
		[HideInInspector]
		public bool canAim;
		[HideInInspector]
		public bool detectFlag;

		private Transform parentTransform;
		private NavMeshAgent navAgent;
		private Transform navAgentTransform;
		private Vector3[] wayPoints;
		private int nextWayPoint = -1;
		private float setDestCount;
		private float searchingCount;
		private float searchingInterval = 1f;
		private float detectingCount;
		private Transform targetTransform;
		private bool approachFlag;
		private float losingCount;
		private bool obstacleFlag;
		/// <summary>
		/// Every layer except 2 and 10. Subtracting these bits from -1 (all bits set) clears only
		/// them.
		/// </summary>
		private int layerMask = -1 - (1 << 10) - (1 << 2);
		private Turret_Control_CS turretScript;
		private ID_Control_CS idScript;

		void Awake ()
		{ // Make component list, and check errors.
			parentTransform = transform.parent;
			if (eyeTransform == null) { // Not assigned.
				Debug.LogError ("'AI_Eye' is not assigned.");
				Destroy (this);
			}
			if (handScript == null) { // Not assigned.
				Debug.LogError ("'AI_Hand' is not assigned.");
				Destroy (this);
			}
			turretScript = parentTransform.GetComponentInChildren<Turret_Control_CS> ();

			GameObject tempAgentObject;
			if (navMeshAgentPrefab) { // Set the prefab.
				// The agent hangs under the grandparent, outside the vehicle, so it can lead the
				// vehicle instead of moving with it.
				tempAgentObject = Instantiate (
					                  navMeshAgentPrefab, transform.position,
					                  transform.rotation, transform.parent.parent);
				navAgent = tempAgentObject.GetComponent<NavMeshAgent> ();
			} else { // Make this components.
				tempAgentObject = new GameObject ("AI_NavMeshAgent_Object");
				tempAgentObject.transform.SetPositionAndRotation (transform.position, transform.rotation);
				tempAgentObject.transform.parent = transform.parent.parent;
				navAgent = tempAgentObject.AddComponent<NavMeshAgent> ();
			}
			navAgentTransform = tempAgentObject.transform;
			navAgent.acceleration = 120f;
			// Bitmask: only navigation area 3 (value 8) is walkable.
			navAgent.areaMask = 8;
			// 0 gives this agent the highest avoidance importance.
			navAgent.avoidancePriority = 0;

			For_Old_Versions ();
		}

		/// <summary>
		/// Destroy the old "NavMeshAgent" component for the older versions.
		/// </summary>
		void For_Old_Versions ()
		{
			NavMeshAgent tempAgent = GetComponent<NavMeshAgent> ();
			if (tempAgent) { // This game object has 'NavMeshAgent' component.
				Destroy (tempAgent);
			}
		}

		void Start()
		{
			Set_WayPoint ();
			Update_Next_WayPoint ();
		}
		
		void Set_WayPoint ()
		{
			if (waypointPack) { // Waypoints are assigned.
				int tempLength = waypointPack.transform.childCount;
				wayPoints = new Vector3[tempLength];
				for (int i = 0; i < tempLength; i++) { // Registrate all waypoint positions.
					wayPoints [i] = waypointPack.transform.GetChild (i).position;
				}
			} else { // Waypoints are not assigned.
				wayPoints = new Vector3[1];
				wayPoints [0] = transform.position;
			}
		}
		
		void Update_Next_WayPoint ()
		{
			switch (patrolType) {
			case 0: // Order mode.
				nextWayPoint += 1;
				// Order mode wraps back to the first waypoint.
				if (nextWayPoint >= wayPoints.Length) {
					nextWayPoint = 0;
				}
				break;
			case 1: // Randam mode.
				// Guards calls that arrive before Start has filled the array. Random.Range
				// excludes the upper bound, and it may pick the same waypoint again.
				if (wayPoints == null) {
					Set_WayPoint ();
				}
				nextWayPoint = Random.Range (0, wayPoints.Length);
				break;
			}
			// Set the new offset.
			navAgent.Warp (transform.position);
			navAgent.SetDestination (wayPoints [nextWayPoint]);
		}
		
		public void Set_Target (TankProp tankProp)
		{ // The 'targetRigidbody' may be 'null' here.
			// State is reset only when the target changes. Lost_Target clears the previous target
			// first.
			if (targetTransform != tankProp.bodyTransform) {
				Lost_Target ();

				targetTransform = tankProp.bodyTransform;
				targetRigidbody = tankProp.bodyRigidbody;
				// An Invector character is compared by its own transform, anything else by its
				// hierarchy root. Check_for_Searching matches raycast hits against this.
				targetRoot = targetTransform.gameObject.GetComponent<Invector.CharacterController.vThirdPersonController> () == null
					? targetTransform.root : targetTransform;

				targetAIUpperOffset = tankProp.aiUpperOffset;
			}
		}
		
		void Update()
		{ // Do the action.
			// Set the speed of the 'NavMeshAgent' object.
			float tempDis = Vector3.Distance (navAgentTransform.position, transform.position);
			// The agent runs ahead like a leash: speed 100 beside the vehicle, 0 at agentDistance
			// or beyond. For example, 2.5 of 5 gives 50.
			navAgent.speed = Mathf.Lerp(100f, 0f, tempDis / agentDistance);
			// Search for the target.
			if (targetTransform) { // Target is set.
				// Search runs once per searchingInterval. Lost_Target zeroes the count, so a new
				// target is checked on the next frame.
				searchingCount -= Time.deltaTime;
				if (searchingCount < 0) {
					searchingCount = searchingInterval;
					Search ();
				}
			}
			// Do the action.
			switch (actionType) {
			case 0: // No target.
				WayPoint_Mode ();
				break;
			case 1: // In chasing.
				if (targetTransform) {
					Chase_Mode ();
				} else { // Lost sight of the target.
					Lost_Target ();
				}
				break;
			}
			if (handScript.stopFlag) { // Hand is stucked.
				speedOrder = 0f;
			}
		}

		/// <summary>
		/// Replaces the agent object with the same settings and re-plans from the vehicle's
		/// position.
		/// </summary>
		void RebuildNavAgent()
		{
			Debug.Log("Rebuilding navAgent on " + parentTransform.gameObject.name);
			Destroy(navAgent.gameObject);

			GameObject tempAgentObject;
			if (navMeshAgentPrefab)
			{ // Set the prefab.
				tempAgentObject = Instantiate(
						  navMeshAgentPrefab, transform.position,
						  transform.rotation, transform.parent.parent);
				navAgent = tempAgentObject.GetComponent<NavMeshAgent>();
			}
			else
			{ // Make this components.
				tempAgentObject = new GameObject("AI_NavMeshAgent_Object");
				tempAgentObject.transform.SetPositionAndRotation(transform.position, transform.rotation);
				tempAgentObject.transform.parent = transform.parent.parent;
				navAgent = tempAgentObject.AddComponent<NavMeshAgent>();
			}
			navAgentTransform = tempAgentObject.transform;
			navAgent.acceleration = 120f;
			navAgent.areaMask = 8;
			navAgent.avoidancePriority = 0;

			Set_WayPoint();
			Update_Next_WayPoint();
		}
		
		void Search ()
		{ // Search the target ship or tank.
			Vector3 tempTargetPos = targetTransform.position + targetTransform.up * targetAIUpperOffset;
			targetDistance = Vector3.Distance (eyeTransform.position, tempTargetPos);
			// The "Finish" tag marks a destroyed target.
			if (targetRoot.tag != "Finish") {
				if (targetDistance < visibilityRadius && Check_for_Searching (tempTargetPos)) { // The target is within visibility.
					detectFlag = true;
					switch (actionType) {
					case 0: // Not detected yet.
						// Each check stands for about one interval, so detectCount is roughly
						// seconds of continuous sight. With 0, the first sighting triggers.
						detectingCount += Time.deltaTime + searchingInterval;
						if (detectingCount > detectCount) {
							if (!noChase) {
								actionType = 1; // Start chase.
							}
							// Above 1, so Chase_Mode sets the destination on its first frame.
							setDestCount = 5f;
							turretScript.AI_Lock_On (targetTransform);
						}
						break;
					case 1: // In chasing.
						losingCount = lostCount;  
						break;
					}
				} else { // The target is not found.
					detectFlag = false;
					detectingCount = 0f;
					if (actionType == 1) {
						// With lostCount 10, about ten failed checks in a row drop the target.
						losingCount -= Time.deltaTime + searchingInterval;
						if (losingCount < 0f) {
							Lost_Target ();
						}
					}
				}
			} else { // The target is destroyed.
				Lost_Target ();
				idScript.controllerScript.Call_Assign_Target ();
			}
		}
		
		bool TargetCCIsDead ()
		{
			return targetTransform.gameObject.GetComponent<Invector.CharacterController.vThirdPersonController> () == null
				? true : targetTransform.gameObject.GetComponent<Invector.CharacterController.vThirdPersonController> ().isDead;
		}
		
		bool Check_for_Searching (Vector3 targetPos)
		{ // Check whether this AI can see the target.
			RaycastHit tempHit;
			// Cast the line to the target.
			if (Physics.Linecast (eyeTransform.position, targetPos, out tempHit, layerMask)) { // The line hits something.
				if (tempHit.transform.root == targetRoot) { // The line hits the target.
					return true;
				} else { // The line hits something else.
					return false;
				}
			} else { // The line does not hit anything.
				return true;
			}
		}
		
		void Lost_Target ()
		{
			// While paused (disabled), the current state is kept.
			if (enabled) {
				actionType = 0;  // Wayponint mode.
				setDestCount = 0f;
				detectFlag = false;
				detectingCount = 0f;
				searchingCount = 0f;
				losingCount = lostCount;
				approachFlag = false;
				targetTransform = null;

				navAgent.SetDestination (wayPoints [nextWayPoint]);

				turretScript.AI_Lock_Off ();
			}
		}
		
		void WayPoint_Mode ()
		{// Drive to the current way point.
			// An empty path means the agent lost its route. Warp it back to the vehicle and
			// re-plan.
			if (navAgent.path.corners.Length == 0) {
				navAgent.Warp (transform.position);
				navAgent.ResetPath ();
				navAgent.SetDestination (wayPoints [nextWayPoint]);
			}
			float distance = Vector3.Distance (transform.position, wayPoints [nextWayPoint]);
			if (distance < waypointRadius) { // Reached the goal.
				// With a single waypoint the vehicle parks there instead of re-picking it.
				if (wayPoints.Length > 1) {
					Update_Next_WayPoint ();
				} else { // No way point. Stop.
					speedOrder = 0f;
					turnOrder = 0f;
					return;
				}
			}
			Auto_Drive ();
		}
		
		void Chase_Mode ()
		{ // Drive to the target.
			if (navAgent.path.corners.Length == 0) {
				navAgent.ResetPath ();
				navAgent.SetDestination (targetTransform.position);
			}
			setDestCount += Time.deltaTime;
			// The destination follows the target about once per second.
			if (setDestCount > 1f) {
				navAgent.SetDestination (targetTransform.position);
				setDestCount = 0f;
			}
			// Decide whether approach or not
			if (approachDistance != Mathf.Infinity) { // Approachable.
				if (targetDistance < approachDistance && canAim) { // Go away.
					approachFlag = true;
				} else { // Go aggress.
					approachFlag = false;
				}
			} else { // Go agress.
				approachFlag = true;
			}
			Auto_Drive ();
		}
		
		void Auto_Drive ()
		{ // Drive where the 'NavMeshAgent' shows.
			Vector3 tempPos;
			if (approachFlag) { // Aim to the target.
				tempPos = targetTransform.position;
			} else if (navAgent.path.corners.Length > 0) { // Aim to the position of the 'NavMeshAgent'.
				tempPos = navAgentTransform.position;
			} else { // No target postion.
				turnOrder = 0f;
				speedOrder = 0f;
				return;
			}
			Vector3 tempLocalPos = transform.InverseTransformPoint (tempPos);
			// Unsigned angle 0–180 given the sign of local x, so targets to the right are
			// positive. Sign(0) is 1.
			float tempAngle = Vector2.Angle (Vector2.up, new Vector2 (tempLocalPos.x, tempLocalPos.z)) * Mathf.Sign (tempLocalPos.x);
			float tempSign = Mathf.Sign (tempAngle);
			tempAngle = Mathf.Abs (tempAngle) ;
			if (tempAngle > 1f) { // Wants to turn.
				// Full turn at 60° or more. For example, 30° gives 0.5. Within 1° there is no
				// turning.
				turnOrder = tempAngle / 60f;
				turnOrder = Mathf.Clamp (turnOrder, 0f, 1f);
			} else { // Directing to the target.
				turnOrder = 0f;
			}
			if (approachFlag) {  
				speedOrder = 0f;
			} else {  
				// Slow down while turning. For example, turn 0.5 leaves speed 0.5.
				speedOrder = 1f - turnOrder;
				float tempDis;
				// corners[0] is the path start, so corners[1] is the next bend. This branch is
				// only reached with at least one corner.
				if (navAgent.path.corners.Length > 1) {
					tempDis = Vector3.Distance (transform.position, navAgent.path.corners [1]);
				} else {
					tempDis = Vector3.Distance (transform.position, navAgent.path.corners [0]);
				}
				// 0.25 of speed at the corner, full speed from 20 units away.
				speedOrder *= Mathf.Lerp (0.25f, 1f, tempDis / 20f);
			}
			turnOrder *= tempSign;
			// Stop when the agent is within 1 unit horizontally.
			if (Mathf.Abs(transform.position.x - navAgent.transform.position.x) < 1f)
			{
				if (Mathf.Abs(transform.position.z - navAgent.transform.position.z) < 1f)
				{
					turnOrder = 0;
					speedOrder = 0;
				}
			}
		} //* Auto_Drive
		
		public void Escape_Stuck ()
		{
			navAgentTransform.position = transform.position;
			// One chance in three (0–2) to drop an obstacle, at most once per 20 s via
			// Obstacle_Timer.
			if (!obstacleFlag && Random.Range (0, 3) == 0) {
				obstacleFlag = true;
				if (obstaclePrefab) {
					Instantiate (obstaclePrefab, transform.position, transform.rotation);
				}
				StartCoroutine ("Obstacle_Timer");
			} else if (actionType == 0) {
				Update_Next_WayPoint ();
			}
		}
		
		IEnumerator Obstacle_Timer ()
		{
			yield return new WaitForSeconds (20f);
			obstacleFlag = false;
		}
		
		/// <summary>
		/// Same visibility test as Check_for_Searching, but against a candidate before it becomes
		/// the target.
		/// </summary>
		public bool Check_for_Assigning (TankProp targetTankProp)
		{ // Check whether this AI can see the target during assigning.
			Vector3 tempTargetPos = targetTankProp.bodyTransform.position + targetTankProp.bodyTransform.up * targetTankProp.aiUpperOffset;
			RaycastHit tempHit;
			// Cast the line to the target.
			if (Physics.Linecast (eyeTransform.position, tempTargetPos, out tempHit, layerMask)) { // The line hits something.
				if (tempHit.transform.root == targetTankProp.bodyTransform.root) { // The line hits the target.
					return true;
				} else { // The line hits something else.
					return false;
				}
			} else { // The line does not hit anything.
				return true;
			}
		}
		
		void Destroy ()
		{
			// The agent object is not a child of this one.
			Destroy (navAgent.gameObject);
		}
		
		void Get_ID_Script (ID_Control_CS tempScript)
		{
			idScript = tempScript;
		}

		/// <summary>
		/// From "HQ_Control_CS" script.
		/// </summary>
		/// <param name="isPaused">If set to <c>true</c> this ship is paused.</param>
		public void Pause (bool isPaused)
		{
			// Disabling stops Update and makes Lost_Target skip its reset.
			enabled = !isPaused;
		}

		/// <summary>
		/// Called from "ID_Control_CS" script.
		/// </summary>
		public void Cease_Fire ()
		{
			// A single waypoint at the current position makes WayPoint_Mode stop the vehicle here.
			wayPoints = new Vector3[1];
			wayPoints [0] = transform.position;
			nextWayPoint = 0;
			noAttack = true;
			Lost_Target ();
		}

	} //* AI_Control_CS
} //*Namespace
