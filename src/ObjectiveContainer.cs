/*
 * Collects the BasicObjective components on its direct children at Awake. It can then swap the
 * ownership and the team-specific flags of every collected objective between the two teams.
 */
using System.Collections.Generic;

using UnityEngine;
using Invector.CharacterController;
public class ObjectiveContainer : MonoBehaviour
{
	private List<BasicObjective> objectives = new List<BasicObjective>();

	private void Awake()
	{
		// Only immediate children are scanned, so objectives nested deeper or added after Awake
		// are not collected.
		for (int i = 0; i < transform.childCount; i++)
		{
			BasicObjective item = transform.GetChild(i).gameObject.GetComponent<BasicObjective>();
			if (item != null)
				objectives.Add(item);
		}
	}

	//switches axis to allied - or vice versa, and swaps team0 &team1 bools
	public void ReverseAllObjectiveOwners()
	{
		foreach (BasicObjective objective in objectives)
		{
			// Only ALLIED and AXIS are exchanged; any other owner value, such as ALL, stays
			// unchanged.
			if (objective.owner == OwnerEnum.Owner.ALLIED)
			{
				objective.owner = OwnerEnum.Owner.AXIS;
			}
			else if (objective.owner == OwnerEnum.Owner.AXIS)
			{
				objective.owner = OwnerEnum.Owner.ALLIED;
			}

			// Old values are copied first so that each pair can be exchanged without one
			// assignment overwriting the other; running the method twice restores the original
			// state.
			bool oldRequiredForTeam0Win = objective.isRequiredForTeam0Win;
			bool oldRequiredForTeam1Win = objective.isRequiredForTeam1Win;
			bool oldTeam0TankSpawn = objective.team0TankSpawn;
			bool oldTeam1TankSpawn = objective.team1TankSpawn;
			bool oldTeam0Attack = objective.team0Attack;
			bool oldTeam1Attack = objective.team1Attack;
			bool oldTeam0DefendsOnSpawn = objective.team0DefendsOnSpawn;
			bool oldTeam1DefendsOnSpawn = objective.team1DefendsOnSpawn;

			objective.isRequiredForTeam0Win = oldRequiredForTeam1Win;
			objective.isRequiredForTeam1Win = oldRequiredForTeam0Win;
			objective.team0TankSpawn = oldTeam1TankSpawn;
			objective.team1TankSpawn = oldTeam0TankSpawn;
			objective.team0Attack = oldTeam1Attack;
			objective.team1Attack = oldTeam0Attack;

			objective.team0DefendsOnSpawn = oldTeam1DefendsOnSpawn;
			objective.team1DefendsOnSpawn = oldTeam0DefendsOnSpawn;
		}

		return;
	}
}
