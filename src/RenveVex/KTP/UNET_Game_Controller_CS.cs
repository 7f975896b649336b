/*
 * Keeps the server's list of multiplayer tanks, one list per side. Each tank's ID script hands
 * itself to Receive_ID, which also stores the new UNET_TankProp back on that ID script. Every
 * callAIInterval seconds, both sides' idle AIs are given the nearest enemy within their visibility
 * radius that their own check accepts. Kill points arrive through Update_KillCount. Once one
 * side's total reaches requiredKillCount, the game ends a single time and later points are
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenveVex.KTP
{

	/// <summary>
	/// Per-tank data the AI targeting reads: the body's transform and Rigidbody, the aim height,
	/// and the tank's AI script, which is null when the tank has none.
	/// </summary>
	[System.Serializable]
	public class UNET_TankProp
	{
		public Transform bodyTransform;
		public Rigidbody bodyRigidbody;
		public float aiUpperOffset;
		public UNET_AI_Control_CS aiScript;
	}

	/// <summary>
	/// The game controller of the kit's multiplayer scene, on the server. Every tank registers here
	/// with its side; the AI tanks get the closest visible enemy as their target, and the destroyed
	/// tanks are counted until one side has lost requiredKillCount points.
	/// </summary>
	public class UNET_Game_Controller_CS : MonoBehaviour
	{
		[Header ("Game settings")]
		[Tooltip ("The number of kills to win or lose the game.")]
		public int requiredKillCount = 3;
		[Tooltip ("Set the 'Kill Counter' in the scene.")]
		public KillCounter_CS killCounterScript;
		[Tooltip ("Text for displaying messages.")]
		public Text largeText;
		public Color friendColor = Color.blue;
		public Color enemyColor = Color.red;
		[Tooltip ("Interval for assigning the target of AI.")]
		public float callAIInterval = 3.0f;

		[HideInInspector]
		public List<UNET_TankProp> friendList = new List<UNET_TankProp> ();
		[HideInInspector]
		public List<UNET_TankProp> enemyList = new List<UNET_TankProp> ();

		/// <summary>
		/// Points lost by each side; friendKilledCount ends the game as a loss, enemyKilledCount as
		/// a win.
		/// </summary>
		int friendKilledCount;
		int enemyKilledCount;
		/// <summary>
		/// Seconds since the last target assignment; it is reset in Call_Assign_Target, which is
		/// public and may be called at other times too.
		/// </summary>
		float assignCount;
		bool isFinished;
		Message_Motion_CS messageScript;

		void Awake ()
		{
			// UNET_ID_Control_CS.Start finds this object by this tag.
			tag = "GameController";
			// The same layer rules as the single-player controller: wheels (9) ignore wheels and
			// bodies (11), reinforcements (10) ignore everything.
			for (int i = 0; i <= 11; i++) {
				Physics.IgnoreLayerCollision (9, i, false);
				Physics.IgnoreLayerCollision (11, i, false);
			}
			Physics.IgnoreLayerCollision (9, 9, true);
			Physics.IgnoreLayerCollision (9, 11, true);
			for (int i = 0; i <= 11; i++) {
				Physics.IgnoreLayerCollision (10, i, true);
			}
			// Shows the goal with zero points for both sides when the scene starts.
			if (killCounterScript) {
				killCounterScript.Update_KillCounter (true, requiredKillCount, 0, 0);
			}
			if (largeText) {
				messageScript = largeText.GetComponent<Message_Motion_CS> ();
			}
		}

		public void Receive_ID (UNET_ID_Control_CS idScript)
		{ // Called from 'UNET_ID_Control'.
			UNET_TankProp thisTank = new UNET_TankProp ();
			// The first Rigidbody under the tank is taken as its body, and its transform is read
			// next, so it must exist.
			thisTank.bodyRigidbody = idScript.GetComponentInChildren<Rigidbody> ();
			thisTank.bodyTransform = thisTank.bodyRigidbody.transform;
			// Enemy AIs aim this high above the body's origin.
			thisTank.aiUpperOffset = 0.5f;
			thisTank.aiScript = idScript.GetComponentInChildren<UNET_AI_Control_CS> ();
			// A relationship other than 0 or 1 puts the tank in neither list, so no AI targets it,
			// though storedTankProp is still set.
			switch (idScript.relationship) {
			case 0:
				friendList.Add (thisTank);
				break;
			case 1:
				enemyList.Add (thisTank);
				break;
			}
			idScript.storedTankProp = thisTank;
		}

		void Update ()
		{
			assignCount += Time.deltaTime;
			// The check is strictly greater, so with the default 3 s the assignment runs on the
			// first frame after 3 s have passed.
			if (assignCount > callAIInterval) {
				Call_Assign_Target ();
			}
		}

		public void Call_Assign_Target ()
		{
			assignCount = 0;
			Assign_Target (friendList, enemyList);
			Assign_Target (enemyList, friendList);
		}

		void Assign_Target (List<UNET_TankProp> teamA, List<UNET_TankProp> teamB)
		{
			for (int i = 0; i < teamA.Count; i++) {
				UNET_AI_Control_CS aiScript = teamA [i].aiScript;
				// AIs that may not attack or already have a target are left as they are.
				if (aiScript == null || aiScript.noAttack || aiScript.detectFlag) {
					continue;
				}
				// Starting from the visibility radius lets only closer enemies win: with a radius
				// of 100 and enemies at 120 and 80, the one at 80 is chosen if its check passes,
				// otherwise none.
				float closestDistance = aiScript.visibilityRadius;
				int closestID = -1;
				for (int j = 0; j < teamB.Count; j++) {
					// Wrecks are tagged "Finish" and are never targeted.
					if (teamB [j].bodyTransform.root.tag == "Finish") {
						continue;
					}
					float thisDistance = Vector3.Distance (teamA [i].bodyTransform.position, teamB [j].bodyTransform.position);
					if (thisDistance < closestDistance && aiScript.Check_for_Assigning (teamB [j])) {
						closestDistance = thisDistance;
						closestID = j;
					}
				}
				if (closestID >= 0) {
					aiScript.Set_Target (teamB [closestID]);
				}
			}
		}

		public void Update_KillCount (bool isFriend, int count)
		{ // Called from 'UNET_ID_Control' on the server.
			// With requiredKillCount 3, friendKilledCount 2 and count 1, the total becomes 3, the
			// game ends as a loss, and no "Lost" message is shown.
			if (isFinished) {
				return;
			}
			if (isFriend) {
				friendKilledCount += count;
			} else {
				enemyKilledCount += count;
			}
			if (killCounterScript) {
				killCounterScript.Update_KillCounter (isFriend, requiredKillCount, enemyKilledCount, friendKilledCount);
			}
			if (friendKilledCount >= requiredKillCount) {
				Mission_Finished (false);
			} else if (enemyKilledCount >= requiredKillCount) {
				Mission_Finished (true);
			} else if (messageScript) {
				if (isFriend) {
					messageScript.Show_Message ("Lost " + count + " pt", 1, enemyColor);
				} else {
					messageScript.Show_Message ("Got " + count + " pt", 1, friendColor);
				}
			}
		}

		void Mission_Finished (bool isWinner)
		{
			// This is set first, so later Update_KillCount calls return at once.
			isFinished = true;
			// No more tanks come, and the AIs stop fighting.
			foreach (UNET_Spawner_CS spawnerScript in FindObjectsOfType<UNET_Spawner_CS> ()) {
				spawnerScript.enabled = false;
			}
			foreach (UNET_AI_Control_CS aiScript in FindObjectsOfType<UNET_AI_Control_CS> ()) {
				aiScript.Cease_Fire ();
			}
			if (messageScript) {
				messageScript.Show_Message (isWinner ? "Mission Clear" : "Mission Failed", 3, isWinner ? friendColor : enemyColor);
			}
		}
	}
}
