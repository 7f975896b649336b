using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// What every map holds besides the battle, by its east edge away from the capture points: a road
/// that a tank drives down with an escort following it and a villager standing in its path, a
/// roadblock at its end, vegetation, road markers, a supply drop falling with its smoke, a cart
/// wheel, the map's title card and the scene utilities on the objectives' camera pivots and the
/// gameplay camera.
/// </summary>
public static class Ambient
{
    /// <summary>Called by the map builder after the gameplay camera and the objectives are made.</summary>
    public static void Build(float width)
    {
        float x = width / 2f - 15f;
        GameObject camera = GameObject.Find("GameplayCamera");
        camera.AddComponent<CameraRenderDistance>();
        foreach (Transform point in GameObject.Find("Objectives").transform)
        {
            point.Find("CameraPivot").gameObject.AddComponent<BasicCameraPivotLookAt>().target = point.gameObject;
        }
        TitleCard();

        // The tank only needs to be a heavy moving body whose name the roadkill script knows; the
        // collision report lets it drive on through what it has hit once.
        GameObject tank = Obj("MarkV_Tank");
        tank.transform.position = new Vector3(x, 1.3f, -30f);
        tank.AddComponent<BoxCollider>().size = new Vector3(3f, 2.5f, 6f);
        Rigidbody tankBody = tank.AddComponent<Rigidbody>();
        tankBody.mass = 30000f;
        tankBody.useGravity = false;
        tankBody.velocity = new Vector3(0f, 0f, 3f);
        tank.AddComponent<ReportCollisionObjects>();
        GameObject roadblock = Obj("Roadblock");
        roadblock.transform.position = new Vector3(x, 1f, 30f);
        roadblock.AddComponent<BoxCollider>().size = new Vector3(6f, 2f, 1f);

        GameObject villager = Character("Villager", new Vector3(x, 0f, -15f));
        Rigidbody body = villager.AddComponent<Rigidbody>();
        body.mass = 80f;
        body.useGravity = false;
        body.freezeRotation = true;
        body.drag = 4f;
        villager.AddComponent<BasicDeathAI>();
        villager.AddComponent<BasicLookAt>().target = tank;
        GameObject hitbox = Obj("Hitbox", villager.transform);
        CapsuleCollider capsule = hitbox.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0f, 1f, 0f);
        capsule.height = 1.8f;
        capsule.radius = 0.3f;
        hitbox.AddComponent<BasicRoadkill>();

        BasicFollowAI escort = Character("Escort", new Vector3(x, 0f, -38f)).AddComponent<BasicFollowAI>();
        escort.target = tank;
        escort.stoppingDistance = 6f;

        GameObject vegetation = Obj("Vegetation");
        vegetation.AddComponent<StaticBatchRoot>();
        vegetation.AddComponent<CreateDummyCamera>();
        DisableMeshRenderersAtStart markers = Obj("RoadMarkers").AddComponent<DisableMeshRenderersAtStart>();
        for (int i = 0; i < 4; i++)
        {
            GameObject tree = Obj("Tree" + i, vegetation.transform);
            tree.transform.position = new Vector3(x + 5f, 0f, -30f + i * 20f);
            tree.AddComponent<MeshRenderer>();
            GameObject marker = Obj("RoadMarker" + i, markers.transform);
            marker.transform.position = new Vector3(x, 0f, -30f + i * 20f);
            marker.AddComponent<MeshRenderer>();
            markers.objects.Add(marker);
        }

        GameObject drop = Obj("SupplyDrop");
        drop.transform.position = new Vector3(x + 8f, 40f, 0f);
        drop.AddComponent<BoxCollider>();
        drop.AddComponent<Rigidbody>().drag = 2f;
        ParticleSystem smoke = Obj("Smoke", drop.transform).AddComponent<ParticleSystem>();
        var main = smoke.main;
        main.playOnAwake = false;
        main.startLifetimeMultiplier = 1f;
        DsiableParticleAtYHeight smokeSwitch = drop.AddComponent<DsiableParticleAtYHeight>();
        smokeSwitch.particleSystem = smoke;
        smokeSwitch.disableThreshold = 1f;
        GameObject indicator = Obj("Indicator", drop.transform);
        indicator.transform.localPosition = new Vector3(0f, 3f, 0f);
        indicator.AddComponent<MeshRenderer>();
        indicator.AddComponent<IndicatorLookAtCamera>().camera = camera;

        GameObject wheel = Obj("CartWheel");
        wheel.transform.position = new Vector3(x - 6f, 1f, 0f);
        wheel.AddComponent<SphereCollider>();
        wheel.AddComponent<Rigidbody>().useGravity = false;
        ExampleWheelController controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 10f;
        controller.motionVectorRenderer = wheel.AddComponent<MeshRenderer>();
    }

    static GameObject Character(string name, Vector3 position)
    {
        GameObject go = Obj(name);
        go.transform.position = position;
        go.AddComponent<Animator>();
        go.AddComponent<NavMeshAgent>();
        return go;
    }

    /// <summary>The map's name and icons, shown for a few seconds when the map opens.</summary>
    static void TitleCard()
    {
        GameObject canvas = Canvas("MapTitleCanvas");
        HideAfterSeconds hide = canvas.AddComponent<HideAfterSeconds>();
        hide.objectsToHide.Add(Label("MapTitle", canvas.transform, Engine.ActiveScene).gameObject);
        IconPreview icons = Obj("MapIcons", canvas.transform).AddComponent<IconPreview>();
        icons.icons = new[] { new Sprite { name = "InfantryIcon" }, new Sprite { name = "TankIcon" }, new Sprite { name = "ObjectiveIcon" } };
        hide.objectsToHide.Add(icons.gameObject);
    }

    /// <summary>The terrain's detail settings and what the ambient characters and objects are doing.</summary>
    public static void Show(TextWriter output)
    {
        foreach (Terrain terrain in Engine.SceneComponents<Terrain>())
        {
            output.WriteLine(Format("terrain: detail distance {0:0}, density {1:0.00}", terrain.detailObjectDistance, terrain.detailObjectDensity));
        }
        foreach (BasicFollowAI follower in Engine.SceneComponents<BasicFollowAI>())
        {
            output.WriteLine(Format("{0}: follows {1} {2:0.0} m away, InputVertical {3:0}", follower.name, follower.target.name,
                Vector3.Distance(follower.transform.position, follower.target.transform.position), follower.GetComponent<Animator>().GetFloat("InputVertical")));
        }
        foreach (BasicDeathAI character in Engine.SceneComponents<BasicDeathAI>())
        {
            Vector3 p = character.transform.position;
            output.WriteLine(Format("{0}: {1} at ({2:0.0}, {3:0.0})", character.name, character.GetComponent<NavMeshAgent>().enabled ? "standing" : "down", p.x, p.z));
        }
        foreach (DsiableParticleAtYHeight drop in Engine.SceneComponents<DsiableParticleAtYHeight>())
        {
            output.WriteLine(Format("{0}: height {1:0.0}, smoke {2}", drop.name, drop.transform.position.y, drop.particleSystem.isPlaying ? "on" : "off"));
        }
        foreach (ExampleWheelController wheel in Engine.SceneComponents<ExampleWheelController>())
        {
            output.WriteLine(Format("{0}: spins {1:0.0} rad/s", wheel.name, 0f - wheel.GetComponent<Rigidbody>().angularVelocity.x));
        }
    }

    static string Format(string format, params object[] args)
    {
        return string.Format(CultureInfo.InvariantCulture, format, args);
    }
}
