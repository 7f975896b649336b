using Invector.CharacterController;
using UnityEngine;
using static SceneKit;

/// <summary>
/// What the training scene holds besides a map's match: a lesson zone for each TutorialType (The
/// Basics beside the training camp, the stations in two rows north of it, sample capture points),
/// the tutorial canvas they open, the supply tent (RespawnZone), the training tank with its lesson
/// and indicator, and the tank range whose targets show when the tank drives in.
/// </summary>
public static class Training
{
    /// <summary>
    /// The lessons and where they stand: away from the straight paths between the capture points
    /// (x = 0), since a lesson opens for any soldier who walks in, bots too.
    /// </summary>
    static readonly (TutorialType type, float x, float z)[] lessons =
    {
        (TutorialType.BASICS, -25f, -50f),
        (TutorialType.SHOOTING, -30f, -30f), (TutorialType.SNIPING, -40f, -30f), (TutorialType.GRENADE, -50f, -30f),
        (TutorialType.SPECIALABILITY, -60f, -30f), (TutorialType.HEALTHCRATE, -70f, -30f),
        (TutorialType.CROUCH, 30f, -30f), (TutorialType.JUMP, 40f, -30f), (TutorialType.PRONE, 50f, -30f), (TutorialType.RESPAWN, 60f, -30f),
        (TutorialType.NEUTRALPOINT, -40f, 0f), (TutorialType.ENEMYPOINT, 40f, 0f)
    };

    public static void Build(GameObject camera)
    {
        // The canvas hides itself when it wakes, so the getter sits on the object that holds it.
        GameObject holder = Obj("Tutorial");
        GameObject canvas = Canvas("TutorialCanvas");
        canvas.transform.SetParent(holder.transform, false);
        TutorialUI tutorial = canvas.AddComponent<TutorialUI>();
        tutorial.title = Tmp("TutorialTitle", canvas.transform);
        tutorial.description = Tmp("TutorialDescription", canvas.transform);
        holder.AddComponent<TutorialCanvasGetter>().tutorialCanvas = tutorial;

        foreach (var lesson in lessons)
        {
            TutorialZone zone = Trigger(lesson.type + "Zone", new Vector3(lesson.x, 0f, lesson.z), 8f).AddComponent<TutorialZone>();
            zone.tutorialCanvas = tutorial;
            zone.type = lesson.type;
            zone.indicator = Indicator("Indicator", zone.transform, camera);
        }
        // The supply tent stands behind the respawn lesson.
        Trigger("SupplyTent", new Vector3(60f, 0f, -20f), 4f).AddComponent<RespawnZone>();
        GameObject tank = TrainingTank(camera);
        TankRange(tank);
    }

    static GameObject Trigger(string name, Vector3 position, float size)
    {
        return TriggerZone(name, position, new Vector3(size, 4f, size));
    }

    /// <summary>A marker over a lesson that keeps facing the gameplay camera.</summary>
    static GameObject Indicator(string name, Transform parent, GameObject camera)
    {
        GameObject indicator = Obj(name, parent);
        indicator.transform.localPosition = new Vector3(0f, 4f, 0f);
        indicator.AddComponent<MeshRenderer>();
        indicator.AddComponent<IndicatorLookAtCamera>().camera = camera;
        return indicator;
    }

    /// <summary>
    /// The tank placed on the training ground, as the map's prefab would place it: team 0's map
    /// tank, whose hull carries its tank lesson zone; InjectTutorialCanvasDepdenciesForTank wires
    /// that zone to the scene's tutorial canvas and to the tank indicator above the tank.
    /// </summary>
    static GameObject TrainingTank(GameObject camera)
    {
        Indicator("TankIndicator", null, camera).AddComponent<TankIndicator>().transform.position = new Vector3(-60f, 5f, 20f);
        BasicTeamPrefab team = Object.FindObjectOfType<BasicTeamPrefabsContainer>().allTeamPrefabs[0];
        GameObject tracer = team.teamPrefabs[0].GetComponent<vThirdPersonController>().weapons[0].GetComponent<BasicShoot>().tracerEffect;
        GameObject explosion = Engine.Prefab("TankExplosion");
        explosion.AddComponent<ParticleSystem>();
        GameObject prefab = Vehicles.MapTank(team.teamName + " Tank", team.teamId, Vehicles.Shell(), tracer, explosion);
        GameObject lesson = Trigger("TankZone", Vector3.zero, 12f);
        lesson.transform.SetParent(prefab.transform.Find("MainBody"), false);
        lesson.transform.localPosition = new Vector3(0f, -1f, 0f);
        TutorialZone zone = lesson.AddComponent<TutorialZone>();
        zone.type = TutorialType.TANK;
        prefab.AddComponent<InjectTutorialCanvasDepdenciesForTank>().tankTutorialZone = zone;
        GameObject tank = Object.Instantiate(prefab, new Vector3(-60f, 0f, 20f), Quaternion.identity);
        tank.name = "TrainingTank";
        return tank;
    }

    /// <summary>
    /// The tank range: its targets stand up when the training tank drives in. The trigger is told
    /// of the collider that enters, the tank's hull on its main body; the targets stand beside it,
    /// since the trigger destroys itself ten seconds after it fires.
    /// </summary>
    static void TankRange(GameObject tank)
    {
        ActivateIfEntered range = Trigger("TankRange", new Vector3(-60f, 0f, 50f), 20f).AddComponent<ActivateIfEntered>();
        range.Trigger.Add(tank.transform.Find("MainBody").gameObject);
        for (int i = 0; i < 3; i++)
        {
            GameObject target = Obj("TankTarget" + i);
            target.transform.position = range.transform.position + new Vector3(-6f + i * 6f, 1f, 15f);
            target.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.5f);
            target.AddComponent<MeshRenderer>();
            range.Objects.Add(target);
        }
    }
}
