using System.Linq;
using RenveVex.KTP;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The tank kit's multiplayer scene, hosted by this process: the game controller, the canvas of
/// the position markers and the aiming marker, and a NetworkStartPosition holding two player
/// spawners and three AI spawners (one friend, two enemies) with the network tank prefabs. Starting
/// the host adds the local player's connection object (UNET_Player_CS), which takes the first free
/// player spawner. A status line tells what the local player's tank is doing.
/// </summary>
public static class NetworkTankScene
{
    public const string Name = "NetworkTank";

    public static void Build()
    {
        Ground(400f, 400f);

        GameObject hud = Canvas("Canvas_Images");
        hud.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
        Obj("Marker", hud.transform).AddComponent<Image>();
        Text counter = Label("KillCounter", hud.transform, "");
        counter.gameObject.AddComponent<KillCounter_CS>();
        Text message = Label("LargeText", hud.transform, "");
        message.gameObject.AddComponent<Message_Motion_CS>();
        Label("Status", hud.transform, "").gameObject.AddComponent<NetworkTankStatus>();

        UNET_Game_Controller_CS controller = Obj("GameController").AddComponent<UNET_Game_Controller_CS>();
        controller.killCounterScript = counter.GetComponent<KillCounter_CS>();
        controller.largeText = message;

        GameObject marker = Engine.Prefab("PosMarker");
        marker.AddComponent<Image>();
        marker.AddComponent<UNET_PosMarker_Control_CS>();
        GameObject bullet = Engine.Prefab("Bullet");
        bullet.AddComponent<NetworkIdentity>();
        bullet.AddComponent<SphereCollider>().radius = 0.1f;
        bullet.AddComponent<Rigidbody>().mass = 10f;
        bullet.AddComponent<UNET_Bullet_Nav_CS>();
        GameObject playerTank = Tank("NetworkTank", false, marker, bullet);
        GameObject aiTank = Tank("NetworkTank_AI", true, marker, bullet);

        GameObject waypoints = Obj("Waypoint_Pack");
        Vector3[] points = { new Vector3(-30f, 0f, 60f), new Vector3(30f, 0f, 60f) };
        foreach (Vector3 point in points) Obj("Waypoint", waypoints.transform).transform.position = point;

        GameObject start = Obj("NetworkStartPosition");
        start.AddComponent<NetworkStartPosition>();
        Spawner(start, "Player_Spawner_1", playerTank, true, 0, new Vector3(0f, 0f, 0f), 0f, null);
        Spawner(start, "Player_Spawner_2", playerTank, true, 1, new Vector3(0f, 0f, 80f), 180f, null);
        Spawner(start, "AI_Spawner_Friend", aiTank, false, 0, new Vector3(-12f, 0f, 0f), 0f, null);
        Spawner(start, "AI_Spawner_Enemy_1", aiTank, false, 1, new Vector3(-15f, 0f, 60f), 180f, waypoints);
        Spawner(start, "AI_Spawner_Enemy_2", aiTank, false, 1, new Vector3(15f, 0f, 60f), 180f, waypoints);

        // Starting the host: the local player's connection gets its player object.
        GameObject player = Obj("NetworkPlayer");
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<UNET_Player_CS>();
        NetworkServer.AddPlayerForConnection(new NetworkConnection(), player, 0);
    }

    static void Spawner(GameObject start, string name, GameObject prefab, bool isPlayer, int relationship, Vector3 position, float yaw, GameObject waypoints)
    {
        GameObject go = Obj(name, start.transform);
        go.transform.SetPositionAndRotation(position, Quaternion.Euler(0f, yaw, 0f));
        UNET_Spawner_CS spawner = go.AddComponent<UNET_Spawner_CS>();
        spawner.tankPrefab = prefab;
        spawner.isPlayer = isPlayer;
        spawner.relationship = relationship;
        spawner.respawnTimes = 1;
        spawner.waypointPack = waypoints;
    }

    /// <summary>
    /// The network tank: the root with its identity, ID and hit points; the body with the driving and
    /// the trigger, its wheels, the turret with the muzzle, the gun camera and the camera pivot; the
    /// AI's core on an AI tank.
    /// </summary>
    static GameObject Tank(string name, bool isAI, GameObject marker, GameObject bullet)
    {
        GameObject root = Engine.Prefab(name);
        root.AddComponent<NetworkIdentity>();
        UNET_ID_Control_CS id = root.AddComponent<UNET_ID_Control_CS>();
        id.markerPrefab = marker;
        root.AddComponent<UNET_Damage_Control_CS>();

        GameObject body = Obj("MainBody", root.transform);
        body.transform.localPosition = new Vector3(0f, 1f, 0f);
        // The hull rides on its wheels, clear of the ground.
        BoxCollider hull = body.AddComponent<BoxCollider>();
        hull.center = new Vector3(0f, 0.4f, 0f);
        hull.size = new Vector3(3f, 1.2f, 6f);
        Rigidbody hullBody = body.AddComponent<Rigidbody>();
        hullBody.mass = 3000f;
        body.AddComponent<UNET_Wheel_Control_CS>();
        body.AddComponent<UNET_Fire_Control_CS>();
        body.AddComponent<SE_Control_CS>();

        // The wheels' axle is their local y, the parent's y points to the left side.
        GameObject wheels = Obj("Wheels", body.transform);
        wheels.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        wheels.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
        for (int i = 0; i < 4; i++)
        {
            bool left = i < 2;
            GameObject wheel = Obj(left ? "Wheel_L" : "Wheel_R", wheels.transform);
            wheel.transform.localPosition = new Vector3(0f, left ? 1.6f : -1.6f, i % 2 == 0 ? 2f : -2f);
            wheel.transform.localRotation = Quaternion.Euler(0f, 0f, left ? 0f : 180f);
            wheel.AddComponent<SphereCollider>().radius = 0.5f;
            wheel.AddComponent<Rigidbody>().mass = 100f;
            HingeJoint axle = wheel.AddComponent<HingeJoint>();
            axle.connectedBody = hullBody;
            axle.axis = Vector3.up;
            wheel.AddComponent<UNET_Wheel_Rotate_CS>();
        }

        GameObject turret = Obj("Turret", body.transform);
        turret.transform.localPosition = new Vector3(0f, 0.8f, 0f);
        // The turret sits on the hull; blown off a destroyed tank, it lands on the ground.
        BoxCollider turretShape = turret.AddComponent<BoxCollider>();
        turretShape.center = new Vector3(0f, 0.5f, 0f);
        turretShape.size = new Vector3(2.4f, 0.8f, 3f);
        UNET_Turret_Control_CS turretScript = turret.AddComponent<UNET_Turret_Control_CS>();
        GameObject fireObj = Obj("FireObj", turret.transform);
        fireObj.transform.localPosition = new Vector3(0f, -0.4f, 4.5f);
        fireObj.AddComponent<UNET_Fire_Spawn_CS>().bulletPrefab = bullet;
        GameObject gunCamera = Obj("Gun_Camera", turret.transform);
        gunCamera.transform.localPosition = new Vector3(0.5f, 0f, 1f);
        gunCamera.AddComponent<Camera>().fieldOfView = 15f;
        turretScript.gunCameraScript = gunCamera.AddComponent<UNET_GunCamera_Control_CS>();
        GameObject pivot = Obj("Camera_Pivot", turret.transform);
        pivot.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        turretScript.cameraRotateScript = pivot.AddComponent<UNET_Camera_Rotate_CS>();
        GameObject view = Obj("Main Camera", pivot.transform);
        view.tag = "MainCamera";
        view.transform.localPosition = new Vector3(0f, 2f, -10f);
        view.AddComponent<Camera>().enabled = false;

        if (isAI)
        {
            GameObject core = Obj("AI_Core", body.transform);
            // The AI's eye looks out above the hull.
            core.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            core.AddComponent<UNET_AI_Control_CS>().approachDistance = 40f;
        }
        return root;
    }
}

/// <summary>
/// What the local player's tank shows on the screen: its throttle on each track, the parking brake,
/// the turret's angle and aim, the gun sight, its hit points and where it is.
/// </summary>
public class NetworkTankStatus : MonoBehaviour
{
    Text text;

    void Awake()
    {
        text = GetComponent<Text>();
    }

    void LateUpdate()
    {
        UNET_ID_Control_CS id = FindObjectsOfType<UNET_ID_Control_CS>().FirstOrDefault(i => i.isLocalPlayer);
        if (id == null || id.storedTankProp == null || id.tag == "Finish")
        {
            text.text = "no tank";
            return;
        }
        Rigidbody body = id.storedTankProp.bodyRigidbody;
        UNET_Turret_Control_CS turret = id.GetComponentInChildren<UNET_Turret_Control_CS>();
        UNET_GunCamera_Control_CS gunCamera = id.GetComponentInChildren<UNET_GunCamera_Control_CS>();
        text.text = string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "{0} (side {1}) tracks L {2:0.0} R {3:0.0}{4} | turret {5:0.0}{6}{7} | hp {8:0} | at {9:0.0}, {10:0.0}",
            id.spawnerScript.name, id.relationship, id.wheelLeftRate, id.wheelRightRate,
            body.constraints != RigidbodyConstraints.None ? " parked" : "",
            Mathf.DeltaAngle(0f, id.turretAng), turret && turret.isTracking ? " tracking" : "",
            gunCamera && gunCamera.GetComponent<Camera>().enabled ? " gun sight" : "",
            id.GetComponent<UNET_Damage_Control_CS>().durability, body.transform.position.x, body.transform.position.z);
    }
}
