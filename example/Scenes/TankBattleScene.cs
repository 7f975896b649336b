using RenveVex.KTP;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using static SceneKit;

/// <summary>
/// The tank kit's tank battle, as its scene file holds it: flat ground with its NavMesh, the game
/// controller with its kill counter, message text, music and tank list, the canvas of the position
/// markers, the AI tanks' patrol waypoints, the touch controls, and the spawners: the player's tank and a friend AI tank
/// against two enemy AI tanks. Destroying three tanks of a side ends the mission.
/// </summary>
public static class TankBattleScene
{
    public const string Name = "TankBattle";

    public static void Build()
    {
        Obj("Sun").AddComponent<Light>();
        Ground(300f, 300f);

        Obj("Explosions").AddComponent<BasicExplosion>();
        GameObject markers = Canvas("Canvas_Images");
        markers.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);

        GameObject waypoints = Waypoints("Waypoint_Pack", 60f, 100f);
        GameObject friendWaypoints = Waypoints("Friend_Waypoint_Pack", -60f, -20f);

        GameObject shell = Vehicles.Shell();
        GameObject marker = Vehicles.Marker();
        GameObject playerTank = Vehicles.KitTank("Player_Tank", true, shell, marker);
        GameObject aiTank = Vehicles.KitTank("AI_Tank", false, shell, marker);
        Spawner_CS[] spawners =
        {
            Spawner("Player_Spawner", playerTank, 0, new Vector3(0f, 0f, -40f), 0, null),
            Spawner("Friend_Spawner", aiTank, 0, new Vector3(-20f, 0f, -50f), 2, friendWaypoints),
            Spawner("Enemy_Spawner_1", aiTank, 1, new Vector3(-20f, 0f, 80f), 2, waypoints),
            Spawner("Enemy_Spawner_2", aiTank, 1, new Vector3(20f, 0f, 80f), 2, waypoints)
        };
        Controller(spawners);

        // The touch controls, which the rig hides on a desktop: a throttle lever on the vertical axis.
        GameObject touch = Canvas("Touch_Controls");
        touch.AddComponent<MobileControlRig>();
        Slider lever = Slider("Throttle_Lever", touch.transform, 0f, 1f);
        InputAxisScrollbar axis = lever.gameObject.AddComponent<InputAxisScrollbar>();
        axis.axis = "Vertical";
        lever.onValueChanged.AddListener(axis.HandleInput);
    }

    public const string TrackDemo = "TrackDemo";

    /// <summary>
    /// The track kit's demo: a tracked hull on the ground whose road wheels grow in, and the
    /// simple camera, whose pivot the mouse turns and whose camera (its child, out along its x
    /// axis and looking back at it) the scroll wheel moves in and out.
    /// </summary>
    public static void BuildTrackDemo()
    {
        Obj("Sun").AddComponent<Light>();
        Obj("Terrain").AddComponent<TerrainCollider>().gameObject.AddComponent<Terrain>();
        GameObject hull = Obj("Track_Vehicle");
        hull.transform.position = new Vector3(0f, 1f, 0f);
        hull.AddComponent<BoxCollider>().size = new Vector3(3f, 1.6f, 6f);
        hull.AddComponent<MeshRenderer>();
        for (int i = 0; i < 2; i++)
        {
            GameObject wheel = Obj("RoadWheel_" + (i == 0 ? "L" : "R"), hull.transform);
            wheel.transform.localPosition = new Vector3(i == 0 ? -1.4f : 1.4f, -0.6f, 0f);
            wheel.AddComponent<MeshRenderer>();
            wheel.AddComponent<RenveVex.PTS.PTS_Wheel_Resize_CS>();
        }
        GameObject pivot = Obj("Camera_Pivot");
        pivot.transform.SetPositionAndRotation(hull.transform.position, Quaternion.Euler(0f, 0f, 20f));
        GameObject cam = Obj("Main Camera", pivot.transform);
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(15f, 0f, 0f);
        cam.transform.localRotation = Quaternion.LookRotation(Vector3.left);
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        pivot.AddComponent<RenveVex.PTS.PTS_Simple_Camera_CS>();
    }

    /// <summary>A patrol of four waypoints: the corners of a rectangle 80 m wide that spans the two distances north.</summary>
    static GameObject Waypoints(string name, float near, float far)
    {
        GameObject pack = Obj(name);
        for (int i = 0; i < 4; i++)
        {
            Obj("Waypoint" + i, pack.transform).transform.position = new Vector3(i % 2 == 0 ? -40f : 40f, 0f, i < 2 ? near : far);
        }
        return pack;
    }

    static Spawner_CS Spawner(string name, GameObject tank, int relationship, Vector3 position, int respawnTimes, GameObject waypoints)
    {
        GameObject go = Obj(name);
        go.transform.position = position;
        go.transform.rotation = Quaternion.LookRotation(relationship == 0 ? Vector3.forward : Vector3.back);
        Spawner_CS spawner = go.AddComponent<Spawner_CS>();
        spawner.tankPrefab = tank;
        spawner.relationship = relationship;
        spawner.respawnTimes = respawnTimes;
        spawner.waypointPack = waypoints;
        return spawner;
    }

    /// <summary>The game controller with what it reads, and the tank list with one row per spawner.</summary>
    static void Controller(Spawner_CS[] spawners)
    {
        GameObject go = Obj("Game_Controller");
        GameObject hud = Canvas("Canvas_Texts");
        Text counter = Label("Kill_Counter", hud.transform, "");
        counter.gameObject.AddComponent<KillCounter_CS>();
        Text message = Label("Large_Text", hud.transform, "");
        message.gameObject.AddComponent<Message_Motion_CS>();
        GameObject pause = Canvas("Pause_Canvas");
        Label("Paused", pause.transform, "Pause");

        GameObject list = Canvas("Tank_List_Canvas");
        Tank_List_CS tankList = list.AddComponent<Tank_List_CS>();
        tankList.tankList = new tankListProp[spawners.Length];
        for (int i = 0; i < spawners.Length; i++)
        {
            GameObject row = Obj(spawners[i].name + "_Row", list.transform);
            tankList.tankList[i] = new tankListProp
            {
                spawnerScript = spawners[i],
                hpText = Label("HP", row.transform, ""),
                killsText = Label("Kills", row.transform, ""),
                killedText = Label("Killed", row.transform, "")
            };
        }

        Audio_Manager_CS audio = go.AddComponent<Audio_Manager_CS>();
        audio.musicClip = AudioClip.Create("BattleMusic", 44100, 2, 44100, false);
        audio.victoryClip = AudioClip.Create("Victory", 44100, 2, 44100, false);
        audio.defeatClip = AudioClip.Create("Defeat", 44100, 2, 44100, false);
        // On phones the enemies are weaker; on a desktop the manager removes itself.
        go.AddComponent<Mobile_Difficulty_Manager_CS>();
        Game_Controller_CS controller = go.AddComponent<Game_Controller_CS>();
        controller.killCounterScript = counter.GetComponent<KillCounter_CS>();
        controller.largeText = message;
        controller.pauseCanvas = pause.GetComponent<Canvas>();
        controller.tankListScript = tankList;
    }
}
