/*
 * Builds one team's soldier class prefabs in code and returns them in teamPrefabs order. Build
 * makes a single Assets object, whose constructor creates each shared prefab once: tracer, casing,
 * blood, weapons, grenades, ammo box, parachute and the command markers. It then calls Soldier
 * once per class with that object, so all of a team's classes reference the same shared prefabs.
 * Soldier puts physics, a spine and head hierarchy, navigation, controller, bot, input, ability
 * and command components on a new object, and copies each weapon under its weapon container.
 */
using System.Collections.Generic;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The soldier prefabs of a team, as the game's prefab assets hold them: a rifleman, a support
/// soldier who drops ammo boxes and throws impact grenades, a flamethrower who carries sticky TNT
/// and a sniper, each with its weapons, grenade, special ability, audio and the parts that the bot
/// and the player scripts read (Abilities adds the classes that carry the other special
/// abilities; Vehicles makes the tank crew and the anti-tank soldier). Art is left blank.
/// </summary>
public static class Soldiers
{
    /// <summary>The soldier classes of one team, as BasicTeamPrefab.teamPrefabs lists them.</summary>
    public static List<GameObject> Build(BasicTeamPrefab team)
    {
        // One Assets per call: every class of this team shares its prefabs, and another team's
        // Build makes a separate set.
        Assets assets = new Assets();
        // Support and Flamethrower pass a last argument that replaces the hand grenade; the
        // rifleman passes no ability prefab.
        List<GameObject> classes = new List<GameObject>
        {
            Soldier(team, assets, "Rifleman", 100f, 3f, new[] { assets.rifle, assets.pistol }, false, SpecialAbilityEnum.SpecialAbility.FIRST_AID, null),
            Soldier(team, assets, "Support", 120f, 2.8f, new[] { assets.machineGun, assets.pistol }, false, SpecialAbilityEnum.SpecialAbility.AMMO_BOX, assets.ammoBox, assets.impactGrenade),
            Soldier(team, assets, "Flamethrower", 110f, 2.9f, new[] { assets.flamethrower, assets.pistol }, false, SpecialAbilityEnum.SpecialAbility.FIRST_AID, null, assets.tnt)
        };
        // Abilities gets a factory fixed to the rifleman's stats (100 health, run speed 3, rifle
        // and pistol, ordinary bot) and chooses only the class name, ability and ability prefab.
        Abilities.AddClasses(team, classes, (className, ability, prefab) => Soldier(team, assets, className, 100f, 3f, new[] { assets.rifle, assets.pistol }, false, ability, prefab));
        // The crew carry only a pistol. The finished prefab goes through Vehicles.Crew, with true
        // here and false for the anti-tank soldier below.
        classes.Add(Vehicles.Crew(Soldier(team, assets, "Tank Crew", 100f, 3f, new[] { assets.pistol }, false, SpecialAbilityEnum.SpecialAbility.FIRST_AID, null), true));
        classes.Add(Vehicles.Crew(Soldier(team, assets, "Anti-Tank", 100f, 2.9f, new[] { assets.launcher, assets.pistol }, false, SpecialAbilityEnum.SpecialAbility.FIRST_AID, null), false));
        // The sniper is the only class built with the sniper flag, which in Soldier picks
        // SniperBotController and the longer bot ranges.
        classes.Add(Soldier(team, assets, "Sniper", 90f, 3.1f, new[] { assets.sniperRifle, assets.pistol }, true, SpecialAbilityEnum.SpecialAbility.FIRST_AID, null));
        return classes;
    }

    /// <summary>The shared assets of a team's soldiers: weapons, bullets, grenade and ability props.</summary>
    sealed class Assets
    {
        /// <summary>
        /// One bullet prefab, used as tracerEffect by every weapon that Weapon builds.
        /// </summary>
        public readonly GameObject tracer;
        public readonly GameObject casing;
        public readonly GameObject blood;
        public readonly GameObject rifle;
        public readonly GameObject machineGun;
        public readonly GameObject sniperRifle;
        public readonly GameObject pistol;
        public readonly GameObject grenade;
        public readonly GameObject impactGrenade;
        public readonly GameObject tnt;
        public readonly GameObject flamethrower;
        public readonly GameObject launcher;
        public readonly GameObject bulletSnapSphere;
        public readonly GameObject ammoBox;
        public readonly GameObject parachute;
        public readonly GameObject abilityIndicator;
        public readonly GameObject commandFollowNode;
        public readonly GameObject followNodeAnchors;
        public readonly GameObject followEffect;
        public readonly GameObject moveToIcon;

        /// <summary>
        /// Tracer and casing come first because Weapon reads both fields. Being readonly, every
        /// field must be set in this constructor.
        /// </summary>
        public Assets()
        {
            tracer = Tracer();
            casing = SoldierProps.Casing();
            blood = Engine.Prefab("Blood");
            blood.AddComponent<ParticleSystem>();
            // Rifle: type 1, 40 damage, 8-round magazine, 64 in reserve, fire rate 2,
            // semi-automatic, accuracy 0.015, 2.2 s reload, no scope.
            rifle = Weapon("Rifle", 1, 40f, 8, 64, 2f, true, 0.015f, 2.2f, false);
            // The bayonet goes on the rifle prefab itself, so every soldier's copy of the rifle
            // carries it.
            SoldierProps.Bayonet(rifle);
            machineGun = Weapon("Machine Gun", 2, 22f, 30, 240, 8f, false, 0.03f, 3.5f, false);
            sniperRifle = Weapon("Sniper Rifle", 3, 95f, 5, 150, 0.6f, true, 0.004f, 2.8f, true);
            pistol = Weapon("Pistol", 4, 20f, 8, 32, 3f, true, 0.03f, 1.5f, false);
            // Grenade returns a component; its GameObject is what the soldiers reference.
            grenade = SoldierProps.Grenade("Hand Grenade", 120f, 6f, 3.5f).gameObject;
            impactGrenade = SoldierProps.ImpactGrenade();
            tnt = SoldierProps.Tnt();
            // The flamethrower starts as an ordinary BasicShoot weapon, which
            // SoldierProps.Flamethrower then extends.
            flamethrower = SoldierProps.Flamethrower(Weapon("Flamethrower", 5, 8f, 100, 200, 10f, false, 0.02f, 3f, false));
            // Unlike the other weapons, the launcher takes its weapon type from
            // SpecialAbilityEnum.WeaponType.TANK_SHELL, not a number.
            launcher = Vehicles.Launcher(Weapon("Rocket Launcher", SpecialAbilityEnum.WeaponType.TANK_SHELL, 120f, 1, 6, 0.5f, true, 0.01f, 3f, false));
            // Soldier reads a BulletSnapSphere component from this prefab, so the prefab has to
            // carry one.
            bulletSnapSphere = SoldierProps.BulletSnapSphere();
            ammoBox = AmmoBox();
            parachute = Engine.Prefab("Parachute");
            abilityIndicator = Engine.Prefab("AbilityIndicator");
            commandFollowNode = CommandFollowNodePrefab();
            followNodeAnchors = FollowNodeAnchors();
            followEffect = FollowEffect();
            moveToIcon = Engine.Prefab("MoveToIcon");
            moveToIcon.AddComponent<MeshRenderer>();
        }

        /// <summary>A pooled bullet: a small collider with a trail; BasicTracer gives it its rigidbody.</summary>
        GameObject Tracer()
        {
            GameObject bullet = Engine.Prefab("Bullet");
            bullet.layer = LayerMask.NameToLayer("Bullet");
            bullet.AddComponent<SphereCollider>().radius = 0.05f;
            bullet.AddComponent<TrailRenderer>();
            bullet.AddComponent<BasicTracer>();
            return bullet;
        }

        /// <summary>
        /// Fills a new weapon's BasicShoot from the arguments. The magazine starts full, and the
        /// firespot and muzzlespot sit at the same point, 0.6 forward and 0.05 up.
        /// </summary>
        GameObject Weapon(string weaponName, int weaponType, float damage, int capacity, int reserve, float fireRate, bool semi, float accuracy, float reload, bool scoped)
        {
            GameObject weapon = Engine.Prefab(weaponName);
            BasicShoot shoot = weapon.AddComponent<BasicShoot>();
            weapon.AddComponent<AudioSource>();
            weapon.AddComponent<MeshRenderer>();
            shoot.weaponName = weaponName;
            shoot.icon = new Sprite { name = weaponName + "Icon" };
            shoot.weaponType = weaponType;
            shoot.damage = damage;
            shoot.capacity = capacity;
            shoot.currentAmmo = capacity;
            shoot.ammoReserve = reserve;
            // Integer division: 64 / 8 = 8 for the rifle, 150 / 5 = 30 for the sniper, 200 / 100 =
            // 2 for the flamethrower. A remainder is dropped, and a capacity of 0 would throw
            // DivideByZeroException.
            shoot.maxAmmoReserveMultiplier = reserve / capacity;
            shoot.fireRate = fireRate;
            shoot.isSemi = semi;
            shoot.standingAccuracy = accuracy;
            shoot.reloadDelay = reload;
            shoot.scoped = scoped;
            shoot.scopeOverlay = scoped ? new Sprite { name = "ScopeOverlay" } : null;
            shoot.tracerEffect = tracer;
            // Semi-automatic weapons pool 6 tracers and automatic ones 12.
            shoot.tracerPoolSize = semi ? 6 : 12;
            shoot.casingPrefab = casing;
            // Each clip is 4410 samples, mono, at 44100 Hz: 0.1 s of silence.
            shoot.fireSound = AudioClip.Create(weaponName + "Shot", 4410, 1, 44100, false);
            shoot.reloadSound = AudioClip.Create(weaponName + "Reload", 4410, 1, 44100, false);
            shoot.holsterSound = AudioClip.Create(weaponName + "Holster", 4410, 1, 44100, false);
            shoot.firespot = Child("Firespot", weapon, new Vector3(0f, 0.05f, 0.6f));
            shoot.muzzlespot = Child("Muzzlespot", weapon, new Vector3(0f, 0.05f, 0.6f));
            return weapon;
        }

        /// <summary>The ammo box a support soldier puts down: its trigger resupplies whoever walks in.</summary>
        GameObject AmmoBox()
        {
            GameObject box = Engine.Prefab("AmmoBox");
            // A trigger, not a solid box: 1.5 m on every side around the box's origin.
            BoxCollider trigger = box.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(1.5f, 1.5f, 1.5f);
            box.AddComponent<MeshRenderer>();
            box.AddComponent<BasicAmmoBox>();
            return box;
        }

        GameObject CommandFollowNodePrefab()
        {
            GameObject node = Engine.Prefab("CommandFollowNode");
            node.AddComponent<NavMeshAgent>();
            node.AddComponent<CommandFollowNode>();
            return node;
        }

        GameObject FollowNodeAnchors()
        {
            GameObject root = Engine.Prefab("FollowNodeAnchors");
            // Four anchors on a circle of radius 3 whose centre is 2 back along z: i = 0 gives (3,
            // 0, -2), i = 1 gives about (0, 0, 1), i = 2 gives (-3, 0, -2), i = 3 gives about (0,
            // 0, -5).
            for (int i = 0; i < 4; i++)
            {
                float angle = i * Mathf.PI / 2f;
                Child("FollowAnchor" + i, root, new Vector3(Mathf.Cos(angle) * 3f, 0f, Mathf.Sin(angle) * 3f - 2f));
            }
            return root;
        }

        GameObject FollowEffect()
        {
            GameObject effect = Engine.Prefab("FollowEffect");
            effect.AddComponent<CommandFollowNodeEffect>();
            // The ring's renderer is on a child at the effect's origin, not on the effect itself.
            Child("Ring", effect, Vector3.zero).AddComponent<MeshRenderer>();
            return effect;
        }
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the local position, so the offset is measured
    /// from the parent. It is internal, so other classes in the assembly can build their children
    /// the same way.
    /// </summary>
    internal static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject child = Engine.Prefab(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>One soldier prefab, its weapons already in its weapon container.</summary>
    static GameObject Soldier(BasicTeamPrefab team, Assets assets, string className, float health, float runSpeed, GameObject[] weapons, bool sniper, SpecialAbilityEnum.SpecialAbility ability, GameObject abilityPrefab, GameObject grenade = null)
    {
        GameObject soldier = Engine.Prefab(className);
        // Every class gets the Player tag and layer, the ones bots drive included.
        soldier.tag = "Player";
        soldier.layer = LayerMask.NameToLayer("Player");

        Rigidbody body = soldier.AddComponent<Rigidbody>();
        body.mass = 80f;
        // freezeRotation keeps physics from tipping the capsule over.
        body.freezeRotation = true;
        CapsuleCollider capsule = soldier.AddComponent<CapsuleCollider>();
        // A 1.8 m capsule centred at 0.9 runs from the root's origin (0.9 - 0.9 = 0) up to 1.8.
        capsule.height = 1.8f;
        capsule.radius = 0.35f;
        capsule.center = new Vector3(0f, 0.9f, 0f);

        GameObject spine = Child("Spine", soldier, new Vector3(0f, 1.3f, 0f));
        // The head ends up 1.3 + 0.4 = 1.7 m above the root. The weapon container also hangs from
        // the spine, so both follow it.
        GameObject head = Child("Head", spine, new Vector3(0f, 0.4f, 0f));
        head.AddComponent<MeshRenderer>();
        Child("Body", soldier, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        GameObject container = Child("WeaponContainer", spine, new Vector3(0.2f, 0.1f, 0.25f));
        container.AddComponent<BasicWeaponContainer>();
        // Each weapon is copied under the container and given the prefab's name, without Unity's
        // "(Clone)" suffix. cc.weapons below holds the shared prefabs, not these copies.
        foreach (GameObject weapon in weapons) Object.Instantiate(weapon, container.transform).name = weapon.name;

        Animator animator = soldier.AddComponent<Animator>();
        animator.SetBone(HumanBodyBones.Spine, spine.transform);

        NavMeshAgent agent = soldier.AddComponent<NavMeshAgent>();
        // The agent and strafe running speeds are both the class speed. Sprint is 1.5 times it,
        // e.g. 3 to 4.5 for a rifleman and 3.1 to 4.65 for the sniper.
        agent.speed = runSpeed;
        agent.angularSpeed = 360f;
        agent.acceleration = 10f;
        agent.stoppingDistance = 1f;

        soldier.AddComponent<AudioSource>();
        soldier.AddComponent<BasicDeath>();
        soldier.AddComponent<BulletImpactForceTransfer>();

        vThirdPersonController cc = soldier.AddComponent<vThirdPersonController>();
        cc.Team = team.teamId;
        cc.className = className;
        cc.displayName = className;
        cc.originalHealth = health;
        cc.weapons = new List<GameObject>(weapons);
        // Support gets the impact grenade, Flamethrower the TNT, and every other class the shared
        // hand grenade.
        cc.grenadePrefab = grenade ?? assets.grenade;
        cc.grenadeRearmDelay = 15f;
        cc.specialAbilityDelay = 60f;
        cc.parachute = assets.parachute;
        cc.strafeRunningSpeed = runSpeed;
        cc.strafeSprintSpeed = runSpeed * 1.5f;
        cc.spine = spine;
        cc.head = head;
        cc.bloodEffect = assets.blood;

        // The sniper component is stored as BasicBotController. Its ranges are 70 shoot and 45
        // detect with aim accuracy 0.003, against 30, 20 and 0.008 for the rest.
        BasicBotController bot = sniper ? soldier.AddComponent<SniperBotController>() : soldier.AddComponent<BasicBotController>();
        bot.shootRange = sniper ? 70f : 30f;
        bot.detectRadius = sniper ? 45f : 20f;
        bot.aimAccuracy = sniper ? 0.003f : 0.008f;
        bot.grenadeRange = 20f;
        bot.grenadeThrowDelay = 15f;
        // Every class starts with isRocketeer and tanker false here, the anti-tank and crew
        // prefabs included.
        bot.isRocketeer = false;
        bot.tanker = false;

        vThirdPersonInput input = soldier.AddComponent<vThirdPersonInput>();
        // Added disabled, so the prefab has no player input until something enables it.
        input.enabled = false;
        // Deploying switches the player's fall damage on.
        soldier.AddComponent<vThirdPersonFallDamage>().enabled = false;

        SoldierProps.Audio(soldier.AddComponent<vThirdPersonAudioController>());
        // GetComponent gives null when the snap sphere prefab lacks BulletSnapSphere, and that
        // null is what gets stored.
        soldier.AddComponent<vThirdPersonBulletSnap>().bulletSnapSphere = assets.bulletSnapSphere.GetComponent<BulletSnapSphere>();

        SpecialAbilityHolder holder = soldier.AddComponent<SpecialAbilityHolder>();
        holder.specialAbilityType = ability;
        holder.specialAbilityPrefab = abilityPrefab;
        // The enum's name is used, so FIRST_AID gives a sprite named "FIRST_AIDIcon".
        holder.specialAbilitySprite = new Sprite { name = ability + "Icon" };
        holder.abilityPositionIndicator = assets.abilityIndicator;
        holder.indicatorDelay = 10f;
        soldier.AddComponent<BasicSpecialAbility>().abilityHolder = holder;

        vThirdPersonCommandInput command = soldier.AddComponent<vThirdPersonCommandInput>();
        command.commandFollowNodePrefab = assets.commandFollowNode;
        command.followNodeAnchorsRootPrefab = assets.followNodeAnchors;
        command.followEffectPrefab = assets.followEffect;
        command.moveToPrefab = assets.moveToIcon;
        // SquadMarker.Prefab is called once per soldier, so each class gets its own marker. The
        // other command prefabs come shared from Assets.
        soldier.AddComponent<vThirdPersonCommandIconController>().underCommandNodePrefab = SquadMarker.Prefab();
        return soldier;
    }
}
