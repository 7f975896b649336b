using System.Collections.Generic;

using UnityEngine;
using Invector.CharacterController;
/// <summary>
/// Collects the BasicObjective components of its direct children only, once, in Awake.
/// </summary>
public class ObjectiveContainer : MonoBehaviour
{
	private List<BasicObjective> objectives = new List<BasicObjective>();

	private void Awake()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			BasicObjective item = transform.GetChild(i).gameObject.GetComponent<BasicObjective>();
			// Children without a BasicObjective are skipped.
			if (item != null)
				objectives.Add(item);
		}
	}

	//switches axis to allied - or vice versa, and swaps team0 &team1 bools
	public void ReverseAllObjectiveOwners()
	{
		foreach (BasicObjective objective in objectives)
		{
			// Objectives owned by anyone other than ALLIED or AXIS keep their owner.
			if (objective.owner == OwnerEnum.Owner.ALLIED)
			{
				objective.owner = OwnerEnum.Owner.AXIS;
			}
			else if (objective.owner == OwnerEnum.Owner.AXIS)
			{
				objective.owner = OwnerEnum.Owner.ALLIED;
			}

			// All four pairs are copied before any write, so each team0 flag takes the old team1
			// value and the reverse.
			bool swap = objective.isRequiredForTeam0Win;
			bool swap2 = objective.isRequiredForTeam1Win;
			bool swap3 = objective.team0TankSpawn;
			bool swap4 = objective.team1TankSpawn;
			bool swap5 = objective.team0Attack;
			bool swap6 = objective.team1Attack;
			bool swap7 = objective.team0DefendsOnSpawn;
			bool swap8 = objective.team1DefendsOnSpawn;

			objective.isRequiredForTeam0Win = swap2;
			objective.isRequiredForTeam1Win = swap;
			objective.team0TankSpawn = swap4;
			objective.team1TankSpawn = swap3;
			objective.team0Attack = swap6;
			objective.team1Attack = swap5;

			objective.team0DefendsOnSpawn = swap8;
			objective.team1DefendsOnSpawn = swap7;
		}

		return;
	}
}
