using System.Collections.Generic;
using Invector.CharacterController;
using RenveVex.KTP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The tank prefabs, as the game's prefab assets hold them: the root with the tank's identity and
/// hit points, the main body (rigidbody, hull collider, armour), the turret, the cannon with its
/// muzzle and gun camera, the AI core with its eye and hand, the camera pivot and the engine
/// sound. The shell and the position marker are prefabs of their own. Art is left blank.
/// </summary>
public static class Vehicles
{
    /// <summary>The main gun's shell: a small collider that Bullet_Nav_CS flies and explodes.</summary>
    public static GameObject Shell()
    {
        GameObject shell = Engine.Prefab("Shell");
        shell.layer = LayerMask.NameToLayer("Bullet");
        shell.AddComponent<SphereCollider>().radius = 0.1f;
        shell.AddComponent<Rigidbody>().mass = 10f;
        shell.AddComponent<Bullet_Nav_CS>();
        // Its splash hurts the soldiers around where it lands.
        shell.AddComponent<BasicTankShellExplosion>();
        return shell;
    }

    /// <summary>The anti-tank rocket that a launcher's BasicShoot fires (its rocketPrefab).</summary>
    public static GameObject Rocket()
    {
        GameObject rocket = Engine.Prefab("Rocket");
        rocket.layer = LayerMask.NameToLayer("Bullet");
        rocket.AddComponent<SphereCollider>().radius = 0.1f;
        Rigidbody body = rocket.AddComponent<Rigidbody>();
        body.mass = 3f;
        body.freezeRotation = true;
        rocket.AddComponent<BasicRocket>().explosionEffect = Engine.Prefab("RocketExplosion");
        rocket.GetComponent<BasicRocket>().explosionEffect.AddComponent<ParticleSystem>();
        return rocket;
    }

    /// <summary>The anti-tank launcher: its one round is the rocket, which the respawn screen shows by its tank damage.</summary>
    public static GameObject Launcher(GameObject weapon)
    {
        weapon.GetComponent<BasicShoot>().rocketPrefab = Rocket();
        return weapon;
    }

    /// <summary>
    /// A tank crew class (its bots seek a free tank when they spawn at a base with tanks) or an
    /// anti-tank class (its bots fire their launcher at enemy tanks).
    /// </summary>
    public static GameObject Crew(GameObject soldier, bool tanker)
    {
        BasicBotController bot = soldier.GetComponent<BasicBotController>();
        bot.tanker = tanker;
        bot.isRocketeer = !tanker;
        return soldier;
    }

    /// <summary>The marker that ID_Control_CS puts on the marker canvas for each tank.</summary>
    public static GameObject Marker()
    {
        GameObject marker = Engine.Prefab("PosMarker");
        marker.AddComponent<RectTransform>();
        marker.AddComponent<Image>();
        PosMarker_Control_CS script = marker.AddComponent<PosMarker_Control_CS>();
        script.friendColor = Color.blue;
        script.enemyColor = Color.red;
        return marker;
    }

    /// <summary>
    /// A tank of the kit's tank battle: a player's tank (driven with Simple_Control_CS and its own
    /// key bindings, its camera the main camera) or an AI tank.
    /// </summary>
    public static GameObject KitTank(string name, bool player, GameObject shell, GameObject marker)
    {
        GameObject tank = Engine.Prefab(name);
        ID_Control_CS id = tank.AddComponent<ID_Control_CS>();
        id.isPlayer = player;
        id.markerPrefab = marker;
        tank.AddComponent<Damage_Control_CS>().aiUpperOffset = 1.5f;
        GameObject body = Body(tank, shell);
        tank.AddComponent<Simple_Control_CS>().footColliders = new Collider[0];
        if (player)
        {
            // The kit's key bindings of the player's tank.
            vThirdPersonInput keys = tank.AddComponent<vThirdPersonInput>();
            keys.enabled = false;
            TankCamera(body).tag = "MainCamera";
        }
        else
        {
            AICore(body);
        }
        return tank;
    }

    /// <summary>
    /// The map scenes' vehicles: each team's tank and artillery prefabs in their lists; beside
    /// each team's base a tank spawner, an artillery spawner, a vehicle depot and a Flak 88; the
    /// tanks' patrol waypoints over the capture points (the first point is team 0's base, the
    /// last team 1's); and the scenery.
    /// </summary>
    public static void AddToMap(BasicTeamPrefabsContainer teams, List<Vector3> points)
    {
        GameObject shell = Shell();
        GameObject tracer = teams.allTeamPrefabs[0].teamPrefabs[0].GetComponent<vThirdPersonController>().weapons[0].GetComponent<BasicShoot>().tracerEffect;
        GameObject explosion = Engine.Prefab("TankExplosion");
        explosion.AddComponent<ParticleSystem>();
        foreach (BasicTeamPrefab team in teams.allTeamPrefabs)
        {
            team.tankList = team.gameObject.AddComponent<TankList>();
            team.tankList.tankPrefabs.Add(MapTank(team.teamName + " Tank", team.teamId, shell, tracer, explosion));
            // The artillery piece is a gun on a hull that does not drive.
            GameObject artillery = MapTank(team.teamName + " Artillery", team.teamId, shell, tracer, explosion);
            artillery.GetComponentInChildren<Wheel_Control_CS>().maxSpeed = 0f;
            team.artilleryList = team.gameObject.AddComponent<ArtilleryList>();
            team.artilleryList.artilleryPrefabs.Add(artillery);
        }
        // The host of the explosions' pushes, one in the scene.
        SceneKit.Obj("Explosions").AddComponent<BasicExplosion>();
        GameObject waypoints = SceneKit.Obj("TankWaypoints");
        waypoints.AddComponent<TankWaypointsContainer>();
        foreach (Vector3 point in points)
        {
            SceneKit.Obj("Waypoint", waypoints.transform).transform.position = point;
        }
        Scenery(points[points.Count / 2]);
        for (int team = 0; team < 2; team++)
        {
            Vector3 teamBase = points[team == 0 ? 0 : points.Count - 1];
            // The tank crews who spawn at the base look for the tanks parked beside it.
            BasicObjective home = System.Array.Find(Object.FindObjectsOfType<BasicObjective>(), o => o.transform.position == teamBase);
            if (team == 0) home.team0TankSpawn = true;
            else home.team1TankSpawn = true;
            GameObject spawner = SceneKit.Obj("TankSpawner" + team);
            spawner.transform.position = teamBase + new Vector3(14f, 0f, 0f);
            spawner.transform.rotation = Quaternion.LookRotation(-teamBase.normalized);
            spawner.AddComponent<BasicTankSpawner>().team = team == 0 ? OwnerEnum.Owner.ALLIED : OwnerEnum.Owner.AXIS;
            GameObject gun = SceneKit.Obj("ArtillerySpawner" + team);
            gun.transform.SetPositionAndRotation(teamBase + new Vector3(-14f, 0f, 0f), spawner.transform.rotation);
            gun.AddComponent<BasicArtillerySpawner>().team = spawner.GetComponent<BasicTankSpawner>().team;

            GameObject depot = SceneKit.TriggerZone("VehicleDepot" + team, teamBase + new Vector3(14f, 0f, team == 0 ? 16f : -16f), new Vector3(8f, 4f, 8f));
            AudioSource repairSound = depot.AddComponent<AudioSource>();
            repairSound.clip = AudioClip.Create("Repair", 44100, 1, 44100, false);
            depot.AddComponent<VehicleDepot>().source = repairSound;

            GameObject flak = Object.Instantiate(MapTank("Flak88_" + team, team, shell, tracer, explosion, true));
            flak.name = "Flak88_" + team;
            flak.transform.SetPositionAndRotation(teamBase + new Vector3(0f, 0f, team == 0 ? 16f : -16f), spawner.transform.rotation);
        }
    }

    /// <summary>
    /// The scenery beside the middle point: a crate that breaks when run over or shelled, a lamp
    /// post knocked loose, a shed that gets physics when hit, a barrel that explodes when shot
    /// enough, and an invisible wall that keeps vehicles out but lets shells through.
    /// </summary>
    static void Scenery(Vector3 middle)
    {
        GameObject crate = Prop("Crate", middle + new Vector3(-20f, 0.5f, 0f), new Vector3(1f, 1f, 1f));
        crate.AddComponent<DestroyOnRunOver>();
        GameObject lamp = Prop("LampPost", middle + new Vector3(-20f, 2f, 6f), new Vector3(0.3f, 4f, 0.3f));
        lamp.AddComponent<Rigidbody>().mass = 80f;
        SceneKit.Obj("Lamp", lamp.transform).AddComponent<Light>();
        lamp.AddComponent<DislodgeOnRunover>().dislodgeSound = AudioClip.Create("Dislodge", 4410, 1, 44100, false);
        GameObject shed = SceneKit.Obj("Shed");
        shed.transform.position = middle + new Vector3(-20f, 1.5f, -8f);
        shed.AddComponent<MeshCollider>().size = new Vector3(3f, 3f, 3f);
        shed.AddComponent<MeshRenderer>();
        shed.AddComponent<AddPhysicsOnRunOver>();
        GameObject barrel = Prop("Barrel", middle + new Vector3(40f, 0.6f, 0f), new Vector3(0.6f, 1.2f, 0.6f));
        barrel.AddComponent<BasicDestroyOnBulletDamage>().effectType = EffectType.METAL;
        Prop("InvisibleWall", middle + new Vector3(30f, 5f, 0f), new Vector3(1f, 10f, 40f)).AddComponent<BasicInvisibleWall>().GetComponent<MeshRenderer>().enabled = false;
    }

    static GameObject Prop(string name, Vector3 position, Vector3 size)
    {
        GameObject prop = SceneKit.Obj(name);
        prop.transform.position = position;
        prop.AddComponent<BoxCollider>().size = size;
        prop.AddComponent<MeshRenderer>();
        return prop;
    }

    /// <summary>
    /// A tank of the map scenes: the hull (BasicVehicle) that players and bots get into, driven by
    /// its tracks (Wheel_Control_CS), with the hull machine gun.
    /// </summary>
    public static GameObject MapTank(string name, int relationship, GameObject shell, GameObject tracer, GameObject explosion, bool flak = false)
    {
        GameObject tank = Engine.Prefab(name);
        ID_Control_CS id = tank.AddComponent<ID_Control_CS>();
        id.isPlayer = false;
        id.relationship = relationship;
        Damage_Control_CS hitPoints = tank.AddComponent<Damage_Control_CS>();
        hitPoints.aiUpperOffset = 1.5f;
        hitPoints.durability = 1000f;
        hitPoints.dyingEffectPrefab = Engine.Prefab("TankSmoke");
        hitPoints.dyingEffectPrefab.AddComponent<ParticleSystem>();
        GameObject body = Body(tank, shell);
        body.AddComponent<Wheel_Control_CS>();
        body.AddComponent<NavMeshObstacle>().enabled = false;
        GameObject cam = TankCamera(body);
        AI_Control_CS ai = AICore(body);
        // The hull machine gun sits ahead of the front plate at a standing soldier's chest height; it
        // hangs from the turret, whose marker it shares, and fires where the turret faces.
        BasicTankMachinegun mg = Child("Machinegun", body.transform.Find("Turret").gameObject, new Vector3(0.6f, -0.5f, 3.4f)).AddComponent<BasicTankMachinegun>();
        mg.tracerEffect = tracer;
        mg.fire = AudioClip.Create("TankMG", 4410, 1, 44100, false);
        // A soldier in front of the moving hull is run over.
        GameObject runOver = Child("RunOver", body, new Vector3(0f, -0.2f, 3.2f));
        runOver.layer = LayerMask.NameToLayer("Run Over");
        BoxCollider bumper = runOver.AddComponent<BoxCollider>();
        bumper.isTrigger = true;
        bumper.size = new Vector3(3.2f, 1.2f, 0.6f);
        runOver.AddComponent<MeshRenderer>();
        runOver.AddComponent<BasicRunOver>();
        // The aiming marker and the gun sight are the match HUD's tank images.
        body.GetComponentInChildren<Turret_Control_CS>().markerName = "TankCrosshair";
        body.GetComponentInChildren<GunCamera_Control_CS>().reticleName = "TankSightOverlay";
        BasicVehicle vehicle = flak ? body.AddComponent<BasicVehicleFlak88>() : body.AddComponent<BasicVehicle>();
        if (flak)
        {
            // The gunner sits in the open behind the gun, and the gun does not drive.
            ((BasicVehicleFlak88)vehicle).seat = Child("Seat", body, new Vector3(0f, 0.8f, -2f));
            body.GetComponent<Wheel_Control_CS>().maxSpeed = 0f;
        }
        vehicle.cam = cam.GetComponent<Camera>();
        vehicle.listener = cam.GetComponent<AudioListener>();
        vehicle.aiCore = ai.gameObject;
        vehicle.DestroyExplosionPrefab = explosion;
        return tank;
    }

    static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject child = Engine.Prefab(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>The main body with its hull, armour, turret, cannon, gun and engine sound.</summary>
    static GameObject Body(GameObject tank, GameObject shell)
    {
        GameObject body = Child("MainBody", tank, new Vector3(0f, 1f, 0f));
        body.layer = LayerMask.NameToLayer("Tank Body");
        Rigidbody rigidbody = body.AddComponent<Rigidbody>();
        rigidbody.mass = 30000f;
        BoxCollider hull = body.AddComponent<BoxCollider>();
        hull.size = new Vector3(3f, 1.6f, 6f);
        body.AddComponent<MeshRenderer>();

        // The front plate is thick: hits there do half the damage.
        GameObject front = Child("Armor_Front", body, new Vector3(0f, 0f, 3.05f));
        front.AddComponent<BoxCollider>().size = new Vector3(3f, 1.6f, 0.1f);
        front.AddComponent<MeshRenderer>();
        front.AddComponent<Armor_Collider_CS>().damageMultiplier = 0.5f;

        GameObject turret = Child("Turret", body, new Vector3(0f, 1.1f, 0f));
        turret.AddComponent<Turret_Control_CS>();
        GameObject cannon = Child("Cannon", turret, new Vector3(0f, 0.3f, 1f));
        cannon.AddComponent<Cannon_Control_CS>();
        GameObject muzzle = Child("Fire_Point", cannon, new Vector3(0f, 0f, 3.5f));
        Fire_Control_CS fire = muzzle.AddComponent<Fire_Control_CS>();
        fire.bulletPrefab = shell;
        fire.fireClip = AudioClip.Create("CannonShot", 4410, 1, 44100, false);
        Child("Gun_Camera", cannon, new Vector3(0.5f, 0.3f, 0f)).AddComponent<Camera>().gameObject.AddComponent<GunCamera_Control_CS>();
        Child("Engine_Sound", body, Vector3.zero).AddComponent<SE_Control_CS>();
        // The road wheels made by the track kit grow in to their full size.
        for (int i = 0; i < 2; i++)
        {
            Child("RoadWheel_" + (i == 0 ? "L" : "R"), body, new Vector3(i == 0 ? -1.4f : 1.4f, -0.6f, 0f)).AddComponent<RenveVex.PTS.PTS_Wheel_Resize_CS>();
        }
        return body;
    }

    /// <summary>The camera pivot that the mouse turns, with the zooming camera behind the tank.</summary>
    static GameObject TankCamera(GameObject body)
    {
        GameObject pivot = Child("Camera_Pivot", body, new Vector3(0f, 2.5f, 0f));
        pivot.AddComponent<Camera_Rotate_CS>();
        GameObject cam = Child("Tank_Camera", pivot, new Vector3(0f, 3f, -12f));
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        cam.AddComponent<Camera_Zoom_CS>();
        return cam;
    }

    /// <summary>The AI core: its eye, and its hand that feels when the tank is stuck.</summary>
    static AI_Control_CS AICore(GameObject body)
    {
        GameObject core = Child("AI_Core", body, Vector3.zero);
        GameObject hand = Child("AI_Hand", core, new Vector3(0f, 0f, 3.3f));
        BoxCollider feel = hand.AddComponent<BoxCollider>();
        feel.isTrigger = true;
        feel.size = new Vector3(2.8f, 1f, 0.5f);
        AI_Control_CS ai = core.AddComponent<AI_Control_CS>();
        ai.eyeTransform = Child("AI_Eye", core, new Vector3(0f, 1.8f, 0f)).transform;
        ai.handScript = hand.AddComponent<AI_Hand_Control_CS>();
        ai.approachDistance = 60f;
        return ai;
    }
}
