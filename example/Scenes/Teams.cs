using UnityEngine;

/// <summary>
/// The team prefabs that the Instant Action panel and the map scenes share: each team's name,
/// side and icon. In the map scenes each team prefab also lists its soldier prefabs; the main menu
/// only shows the teams, so it builds them without soldiers.
/// </summary>
public static class Teams
{
    public static BasicTeamPrefabsContainer Build(bool withSoldiers = false)
    {
        BasicTeamPrefabsContainer container = SceneKit.Obj("Teams").AddComponent<BasicTeamPrefabsContainer>();
        container.allTeamPrefabs = new System.Collections.Generic.List<BasicTeamPrefab>
        {
            Team("Americans", OwnerEnum.Owner.ALLIED, 0),
            Team("Germans", OwnerEnum.Owner.AXIS, 1),
            Team("British", OwnerEnum.Owner.ALLIED, 0),
            Team("Italians", OwnerEnum.Owner.AXIS, 1)
        };
        if (withSoldiers)
        {
            foreach (BasicTeamPrefab team in container.allTeamPrefabs) team.teamPrefabs = Soldiers.Build(team);
        }
        return container;
    }

    static BasicTeamPrefab Team(string name, OwnerEnum.Owner owner, int id)
    {
        BasicTeamPrefab team = Engine.Prefab(name).AddComponent<BasicTeamPrefab>();
        team.teamName = name;
        team.teamOwner = owner;
        team.teamId = id;
        team.teamIcon = new Sprite { name = name + "Icon" };
        return team;
    }
}
