using UnityEngine;
using UnityEngine.AI;

namespace RenveVex.KTP
{
	/// <summary>
	/// The AI of a multiplayer tank, on the 'AI_Core' under the body; it works on the server as
	/// AI_Control_CS does in the single-player kit. A NavMeshAgent runs ahead on the way to the next
	/// waypoint, or to the target while chasing, and the tank is steered after it (speedOrder and
	/// turnOrder for UNET_Wheel_Control_CS). The target comes from UNET_Game_Controller_CS; once it
	/// is in sight, the turret locks on it and the AI chases it, stopping within approachDistance.
	/// </summary>
	public class UNET_AI_Control_CS : MonoBehaviour
	{
		[Header ("AI settings")]
		[Tooltip ("Set 'Waypoint_Pack' in the scene.")]
		public GameObject waypointPack;
		[Tooltip ("Allowable range of each waypoint.")]
		public float waypointRadius = 5.0f;
		[Tooltip ("Visibility radius of this AI.")]
		public float visibilityRadius = 512.0f;
		[Tooltip ("Distance that this AI will approach the target.")]
		public float approachDistance = 128.0f;
		[Tooltip ("Time required for losing sight of the target.")]
		public float lostCount = 10.0f;
		[Tooltip ("Do not attack anything.")]
		public bool noAttack;
		[Tooltip ("Assign the 'AI_Eye'. This object when not assigned.")]
		public Transform eyeTransform;
		[Tooltip ("Distance from the 'NavMeshAgent_Object'.")]
		public float agentDistance = 5.0f;

		[HideInInspector]
		public float speedOrder;
		[HideInInspector]
		public float turnOrder;
		[HideInInspector]
		public int actionType; // 0 = WayPoint, 1 = Chase.
		[HideInInspector]
		public float targetAIUpperOffset;
		[HideInInspector]
		public Rigidbody targetRigidbody;
		[HideInInspector]
		public float targetDistance;
		[HideInInspector]
		public bool detectFlag;

		NavMeshAgent navAgent;
		Vector3[] wayPoints;
		int nextWayPoint = -1;
		float setDestCount;
		float searchingCount;
		float losingCount;
		Transform targetTransform;
		UNET_Turret_Control_CS turretScript;
		UNET_ID_Control_CS idScript;
		int layerMask = ~((1 << 10) | (1 << 2)); // Except layers 10 and 'Ignore Raycast'.

		void Awake ()
		{
			if (eyeTransform == null) {
				eyeTransform = transform;
			}
			turretScript = transform.root.GetComponentInChildren<UNET_Turret_Control_CS> ();
			// The agent is not in the tank's body, so it can lead the tank.
			GameObject agentObject = new GameObject ("AI_NavMeshAgent_Object");
			agentObject.transform.SetPositionAndRotation (transform.position, transform.rotation);
			agentObject.transform.parent = transform.root;
			navAgent = agentObject.AddComponent<NavMeshAgent> ();
			navAgent.acceleration = 120.0f;
		}

		void Start ()
		{
			if (waypointPack) {
				wayPoints = new Vector3[waypointPack.transform.childCount];
				for (int i = 0; i < wayPoints.Length; i++) {
					wayPoints [i] = waypointPack.transform.GetChild (i).position;
				}
			} else {
				wayPoints = new Vector3[] { transform.position };
			}
			Update_Next_WayPoint ();
		}

		void Update_Next_WayPoint ()
		{
			nextWayPoint = (nextWayPoint + 1) % wayPoints.Length;
			navAgent.Warp (transform.position);
			navAgent.SetDestination (wayPoints [nextWayPoint]);
		}

		public void Set_Target (UNET_TankProp tankProp)
		{ // Called from 'UNET_Game_Controller'.
			if (targetTransform != tankProp.bodyTransform) {
				Lost_Target ();
				targetTransform = tankProp.bodyTransform;
				targetRigidbody = tankProp.bodyRigidbody;
				targetAIUpperOffset = tankProp.aiUpperOffset;
			}
		}

		void Update ()
		{
			// The agent runs ahead like a leash: full speed beside the tank, none at agentDistance.
			navAgent.speed = Mathf.Lerp (100.0f, 0.0f, Vector3.Distance (navAgent.transform.position, transform.position) / agentDistance);
			if (targetTransform) {
				searchingCount -= Time.deltaTime;
				if (searchingCount < 0) {
					searchingCount = 1.0f;
					Search ();
				}
			}
			if (actionType == 1 && targetTransform) {
				setDestCount += Time.deltaTime;
				if (setDestCount > 1.0f) {
					setDestCount = 0;
					navAgent.SetDestination (targetTransform.position);
				}
				Auto_Drive (targetDistance < approachDistance);
			} else if (Vector3.Distance (transform.position, wayPoints [nextWayPoint]) < waypointRadius && wayPoints.Length == 1) {
				// A single waypoint: the tank parks there.
				speedOrder = 0;
				turnOrder = 0;
			} else {
				if (Vector3.Distance (transform.position, wayPoints [nextWayPoint]) < waypointRadius) {
					Update_Next_WayPoint ();
				}
				Auto_Drive (false);
			}
		}

		void Search ()
		{
			if (targetTransform.root.tag == "Finish") { // The target is destroyed.
				Lost_Target ();
				idScript.controllerScript.Call_Assign_Target ();
				return;
			}
			Vector3 targetPos = targetTransform.position + targetTransform.up * targetAIUpperOffset;
			targetDistance = Vector3.Distance (eyeTransform.position, targetPos);
			if (targetDistance < visibilityRadius && Can_See (targetTransform, targetPos)) {
				losingCount = lostCount;
				if (!detectFlag) {
					detectFlag = true;
					actionType = 1; // Start chase.
					setDestCount = 1.0f;
					turretScript.AI_Random_Offset ();
					turretScript.AI_Lock_On (targetTransform);
				}
			} else if (detectFlag) {
				losingCount -= 1.0f;
				if (losingCount < 0) {
					Lost_Target ();
				}
			}
		}

		bool Can_See (Transform target, Vector3 targetPos)
		{
			RaycastHit hitInfo;
			if (Physics.Linecast (eyeTransform.position, targetPos, out hitInfo, layerMask)) {
				return hitInfo.transform.root == target.root;
			}
			return true;
		}

		void Lost_Target ()
		{
			actionType = 0;
			detectFlag = false;
			searchingCount = 0;
			targetTransform = null;
			navAgent.SetDestination (wayPoints [nextWayPoint]);
			turretScript.AI_Lock_Off ();
		}

		void Auto_Drive (bool isApproached)
		{
			Vector3 localPos = transform.InverseTransformPoint (isApproached ? targetTransform.position : navAgent.transform.position);
			float angle = Vector2.Angle (Vector2.up, new Vector2 (localPos.x, localPos.z));
			// Full turn at 60 degrees or more; no turning within 1 degree.
			turnOrder = angle > 1.0f ? Mathf.Clamp (angle / 60.0f, 0.0f, 1.0f) * Mathf.Sign (localPos.x) : 0.0f;
			// Slow down while turning; stand while facing the approached target.
			speedOrder = isApproached ? 0.0f : 1.0f - Mathf.Abs (turnOrder);
			if (!isApproached && new Vector2 (localPos.x, localPos.z).magnitude < 1.0f) {
				speedOrder = 0;
				turnOrder = 0;
			}
		}

		/// <summary>
		/// Same visibility test as Search, against a candidate before it becomes the target.
		/// </summary>
		public bool Check_for_Assigning (UNET_TankProp targetTankProp)
		{ // Called from 'UNET_Game_Controller'.
			Transform target = targetTankProp.bodyTransform;
			return Can_See (target, target.position + target.up * targetTankProp.aiUpperOffset);
		}

		public void Cease_Fire ()
		{ // Called from 'UNET_Game_Controller'.
			wayPoints = new Vector3[] { transform.position };
			nextWayPoint = 0;
			noAttack = true;
			Lost_Target ();
		}

		void Destroy ()
		{ // Called from 'UNET_Damage_Control'.
			Destroy (navAgent.gameObject);
			speedOrder = 0;
			turnOrder = 0;
			Destroy (this);
		}

		void Get_ID_Script (UNET_ID_Control_CS tempScript)
		{ // Called from 'UNET_ID_Control'.
			idScript = tempScript;
		}
	}
}
