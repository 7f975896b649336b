using System;
using System.Collections.Generic;
using Invector.CharacterController;
using UnityEngine;

/// <summary>
/// The soldier classes that carry the special abilities other than first aid and the ammo box,
/// and the prefabs those abilities spawn, as the game's prefab assets hold them: the medic's
/// medkit, the engineer's sandbags, the mortar barrage and its shells, and each team's air strike
/// (bomber, strafing plane, suicide plane or V2 rocket). Also the supply crate that the maps place
/// at each team's base. Art and sound are left blank.
/// </summary>
public static class Abilities
{
    /// <summary>Each team's officer calls in its own air strike.</summary>
    static readonly Dictionary<string, SpecialAbilityEnum.SpecialAbility> airStrikes = new Dictionary<string, SpecialAbilityEnum.SpecialAbility>
    {
        { "Americans", SpecialAbilityEnum.SpecialAbility.BOMBING_RUN },
        { "Germans", SpecialAbilityEnum.SpecialAbility.V2_ROCKET },
        { "British", SpecialAbilityEnum.SpecialAbility.STRAFING_RUN },
        { "Italians", SpecialAbilityEnum.SpecialAbility.KAMAKAZI }
    };

    /// <summary>Adds the medic, the engineer, the mortarman and the officer, made by soldier(className, ability, prefab).</summary>
    public static void AddClasses(BasicTeamPrefab team, List<GameObject> classes, Func<string, SpecialAbilityEnum.SpecialAbility, GameObject, GameObject> soldier)
    {
        GameObject explosion = Effect("Explosion");
        SoldierProps.ExplosionSound(explosion);
        classes.Add(soldier("Medic", SpecialAbilityEnum.SpecialAbility.MEDKIT, Medkit()));
        classes.Add(soldier("Engineer", SpecialAbilityEnum.SpecialAbility.DEPLOYABLE_SANDBAGS, Sandbags()));
        classes.Add(soldier("Mortarman", SpecialAbilityEnum.SpecialAbility.MORTAR_STRIKE, MortarStrike()));
        SpecialAbilityEnum.SpecialAbility strike = airStrikes[team.teamName];
        GameObject aircraft = strike == SpecialAbilityEnum.SpecialAbility.BOMBING_RUN ? Bomber()
            : strike == SpecialAbilityEnum.SpecialAbility.STRAFING_RUN ? StrafingPlane()
            : strike == SpecialAbilityEnum.SpecialAbility.KAMAKAZI ? SuicidePlane(explosion)
            : V2Rocket(explosion);
        classes.Add(soldier("Officer", strike, aircraft));
    }

    /// <summary>A supply crate in the scene: every 10 s it heals and resupplies the soldiers around it.</summary>
    public static void HealthCrate(Vector3 position)
    {
        GameObject crate = new GameObject("SupplyCrate");
        crate.transform.position = position;
        crate.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.8f, 0.8f);
        crate.AddComponent<MeshRenderer>();
        crate.AddComponent<BasicHealthCrate>().anim = crate.AddComponent<Animator>();
    }

    /// <summary>The medkit's root, with the pickup trigger one level below it as BasicMedkit expects.</summary>
    static GameObject Medkit()
    {
        GameObject root = Engine.Prefab("Medkit");
        root.AddComponent<MeshRenderer>();
        GameObject pickup = Soldiers.Child("Pickup", root, Vector3.zero);
        BoxCollider trigger = pickup.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(1.5f, 1.5f, 1.5f);
        pickup.AddComponent<BasicMedkit>();
        return root;
    }

    /// <summary>A row of sandbags that falls to the ground and is then frozen there.</summary>
    static GameObject Sandbags()
    {
        GameObject bags = Engine.Prefab("Sandbags");
        bags.AddComponent<BoxCollider>().size = new Vector3(1.6f, 0.5f, 0.4f);
        bags.AddComponent<Rigidbody>().mass = 200f;
        bags.AddComponent<MeshRenderer>();
        bags.AddComponent<FreezeSandbagsInPlace>();
        return bags;
    }

    /// <summary>Three mortar guns, 10 m apart, each dropping three shells around its spot.</summary>
    static GameObject MortarStrike()
    {
        GameObject shell = Engine.Prefab("MortarShell");
        shell.AddComponent<MeshRenderer>();
        BasicArtilleryShell script = shell.AddComponent<BasicArtilleryShell>();
        script.rb = shell.AddComponent<Rigidbody>();
        script.rb.mass = 5f;
        CapsuleCollider body = shell.AddComponent<CapsuleCollider>();
        body.radius = 0.1f;
        body.height = 0.6f;
        body.direction = 2;
        script.col = body;
        script.explosionEffectType = EffectType.DIRT;
        script.damage = 100f;
        script.radius = 8f;

        GameObject barrage = Engine.Prefab("MortarStrike");
        for (int i = 0; i < 3; i++)
        {
            ArtillerySpawner gun = Soldiers.Child("Mortar" + i, barrage, new Vector3((i - 1) * 10f, 0f, 0f)).AddComponent<ArtillerySpawner>();
            gun.artilleryShell = shell;
            gun.shellCount = 3;
            gun.radius = 8f;
        }
        return barrage;
    }

    /// <summary>A bomber that comes down to 40 m over the target and drops five bombs on it.</summary>
    static GameObject Bomber()
    {
        GameObject bomb = Engine.Prefab("Bomb");
        CapsuleCollider casing = bomb.AddComponent<CapsuleCollider>();
        casing.radius = 0.25f;
        casing.height = 1.2f;
        casing.direction = 2;
        bomb.AddComponent<Rigidbody>().mass = 250f;
        bomb.AddComponent<MeshRenderer>();
        BasicGrenade grenade = bomb.AddComponent<BasicGrenade>();
        grenade.damage = 200f;
        grenade.vehicleDamage = 400f;
        grenade.radius = 12f;
        grenade.delay = 30f;
        grenade.explodeOnCollision = true;
        grenade.destroyOnCollision = true;
        grenade.canDamageVehicle = true;
        grenade.canBeThrownBack = false;
        grenade.typeOfExplosion = EffectType.DIRT;
        grenade.scale = 3f;

        GameObject plane = Plane("Bomber");
        AirplaneBombingRun run = plane.AddComponent<AirplaneBombingRun>();
        run.nose = plane.transform.Find("Nose").gameObject;
        run.bombBay = Soldiers.Child("BombBay", plane, new Vector3(0f, -1.5f, 0f));
        run.bomb = bomb;
        // Thrown forward slowly enough to land near the aimed point from 40 m up.
        run.bombDropForwardSpeed = 15f;
        return plane;
    }

    /// <summary>A fighter that dives on the target firing its two wing guns.</summary>
    static GameObject StrafingPlane()
    {
        GameObject tracer = Engine.Prefab("PlaneBullet");
        tracer.layer = LayerMask.NameToLayer("Bullet");
        tracer.AddComponent<SphereCollider>().radius = 0.05f;
        tracer.AddComponent<TrailRenderer>();
        tracer.AddComponent<BasicTracer>();

        GameObject plane = Plane("StrafingPlane");
        AirplaneStrafingRun run = plane.AddComponent<AirplaneStrafingRun>();
        run.nose = plane.transform.Find("Nose").gameObject;
        // Keeps firing down to 20 m over the target.
        run.pullUpDistance = 20f;
        run.guns = new BasicAirplaneMachinegun[2];
        for (int i = 0; i < 2; i++)
        {
            BasicAirplaneMachinegun gun = Soldiers.Child("Gun" + i, plane, new Vector3(i == 0 ? -0.3f : 0.3f, 0f, 2f)).AddComponent<BasicAirplaneMachinegun>();
            gun.tracerEffect = tracer;
            gun.fire = AudioClip.Create("PlaneGunShot", 4410, 1, 44100, false);
            run.guns[i] = gun;
        }
        return plane;
    }

    /// <summary>A plane that dives into the target and blows up on impact.</summary>
    static GameObject SuicidePlane(GameObject explosion)
    {
        GameObject plane = Plane("SuicidePlane");
        Explosive(plane, explosion);
        plane.AddComponent<BasicSuicidePlane>().nose = plane.transform.Find("Nose").gameObject;
        return plane;
    }

    /// <summary>A rocket that flies level, noses over onto the target and blows up on impact.</summary>
    static GameObject V2Rocket(GameObject explosion)
    {
        GameObject rocket = Engine.Prefab("V2Rocket");
        rocket.AddComponent<MeshRenderer>();
        Explosive(rocket, explosion);
        BasicV2Rocket script = rocket.AddComponent<BasicV2Rocket>();
        script.speed = 100f;
        // Turns 90 degrees a second, so it comes down on the target from any launch point, even one
        // right above it.
        script.turnSpeed = 90f;
        script.pyschologicalSfx = Soldiers.Child("Whistle", rocket, Vector3.zero).AddComponent<AudioSource>();
        script.pyschologicalSfx.clip = AudioClip.Create("V2Whistle", 44100, 1, 44100, false);
        return rocket;
    }

    static GameObject Plane(string name)
    {
        GameObject plane = Engine.Prefab(name);
        plane.AddComponent<MeshRenderer>();
        plane.AddComponent<AudioSource>().clip = AudioClip.Create(name + "Engine", 44100, 1, 44100, false);
        Soldiers.Child("Nose", plane, new Vector3(0f, 0f, 5f));
        return plane;
    }

    /// <summary>The trigger and charge that blow the whole object up when it touches anything solid.</summary>
    static void Explosive(GameObject root, GameObject explosion)
    {
        BoxCollider trigger = root.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // Wider than 2 m each way, so that the blast's line of sight, which starts 1 m above the
        // centre, starts inside it and is not stopped by it.
        trigger.size = new Vector3(2.5f, 2.5f, 8f);
        BasicExplodeOnCollision charge = root.AddComponent<BasicExplodeOnCollision>();
        charge.destroyEffect = explosion;
        charge.gameobjectToDestroy = root;
    }

    static GameObject Effect(string name)
    {
        GameObject effect = Engine.Prefab(name);
        ParticleSystem particles = effect.AddComponent<ParticleSystem>();
        var main = particles.main;
        main.duration = 2f;
        main.loop = false;
        return effect;
    }
}
