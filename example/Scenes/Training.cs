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
        GameObject go = Obj(name);
        go.layer = LayerMask.NameToLayer("Ignore Raycast");
        go.transform.position = position;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 2f, 0f);
        box.size = new Vector3(size, 4f, size);
        return go;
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
    /// The tank placed on the training ground, as the tank prefab would be: its hull and its tank
    /// lesson zone, which InjectTutorialCanvasDepdenciesForTank wires to the scene's tutorial
    /// canvas and to the tank indicator above it.
    /// </summary>
    static GameObject TrainingTank(GameObject camera)
    {
        Indicator("TankIndicator", null, camera).AddComponent<TankIndicator>().transform.position = new Vector3(-60f, 5f, 20f);
        GameObject tank = Obj("TrainingTank");
        tank.transform.position = new Vector3(-60f, 0f, 20f);
        BoxCollider hull = tank.AddComponent<BoxCollider>();
        hull.center = new Vector3(0f, 1.2f, 0f);
        hull.size = new Vector3(3f, 2.4f, 6f);
        tank.AddComponent<Rigidbody>().isKinematic = true;
        tank.AddComponent<MeshRenderer>();
        GameObject lesson = Trigger("TankZone", tank.transform.position, 12f);
        lesson.transform.SetParent(tank.transform, true);
        TutorialZone zone = lesson.AddComponent<TutorialZone>();
        zone.type = TutorialType.TANK;
        tank.AddComponent<InjectTutorialCanvasDepdenciesForTank>().tankTutorialZone = zone;
        return tank;
    }

    /// <summary>The tank range: its targets stand up when the training tank drives in.</summary>
    static void TankRange(GameObject tank)
    {
        ActivateIfEntered range = Trigger("TankRange", new Vector3(-60f, 0f, 50f), 20f).AddComponent<ActivateIfEntered>();
        range.Trigger.Add(tank);
        for (int i = 0; i < 3; i++)
        {
            GameObject target = Obj("TankTarget" + i, range.transform);
            target.transform.localPosition = new Vector3(-6f + i * 6f, 1f, 15f);
            target.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.5f);
            target.AddComponent<MeshRenderer>();
            range.Objects.Add(target);
        }
    }
}
