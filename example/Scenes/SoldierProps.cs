using Invector.CharacterController;
using UnityEngine;

/// <summary>
/// The soldier prefabs' explosives, flamethrower, bayonet, near-miss sphere and voice and
/// footstep clips, and the sounds of the impact and explosion effects and of struck metal, as
/// the game's prefab assets hold them. Sounds are blank clips.
/// </summary>
public static class SoldierProps
{
    static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 4410, 1, 44100, false);
    }

    /// <summary>A thrown explosive: a small body that bounces with a sound, can be thrown back, and goes off after its delay.</summary>
    public static BasicGrenade Grenade(string name, float damage, float radius, float delay)
    {
        GameObject go = Engine.Prefab(name);
        go.AddComponent<SphereCollider>().radius = 0.06f;
        go.AddComponent<Rigidbody>().mass = 0.6f;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<ThrowBack>();
        BasicGrenade grenade = go.AddComponent<BasicGrenade>();
        grenade.icon = new Sprite { name = name + "Icon" };
        grenade.damage = damage;
        grenade.radius = radius;
        grenade.delay = delay;
        grenade.typeOfExplosion = EffectType.DIRT;
        grenade.canDamageVehicle = false;
        grenade.sourceForBounceSound = go.AddComponent<AudioSource>();
        grenade.sourceForBounceSound.clip = Clip(name + "Bounce");
        return grenade;
    }

    /// <summary>The support soldier's grenade: it goes off where it first lands.</summary>
    public static GameObject ImpactGrenade()
    {
        BasicGrenade grenade = Grenade("Impact Grenade", 100f, 5f, 10f);
        grenade.explodeOnCollision = true;
        grenade.destroyOnCollision = true;
        grenade.canBeThrownBack = false;
        return grenade.gameObject;
    }

    /// <summary>The flamethrower's TNT: it sticks to a vehicle it hits, rings before it blows, and a bullet sets it off.</summary>
    public static GameObject Tnt()
    {
        BasicGrenade tnt = Grenade("TNT", 200f, 8f, 6f);
        tnt.isSticky = true;
        tnt.explodeOnBulletHit = true;
        tnt.canDamageVehicle = true;
        tnt.vehicleDamage = 400f;
        tnt.canBeThrownBack = false;
        tnt.tntBell = Clip("TntBell");
        tnt.tntBellBias = 1f;
        return tnt.gameObject;
    }

    /// <summary>
    /// Turns a weapon into the flamethrower: its shots are flames, each a trigger that flies until
    /// it catches on something and then burns (its second child holds the fire).
    /// </summary>
    public static GameObject Flamethrower(GameObject weapon)
    {
        GameObject flame = Engine.Prefab("Flame");
        flame.AddComponent<SphereCollider>().radius = 0.3f;
        flame.AddComponent<AudioSource>().clip = Clip("FlameBurn");
        Engine.Prefab("Glow").transform.SetParent(flame.transform, false);
        GameObject fire = Engine.Prefab("Fire");
        fire.transform.SetParent(flame.transform, false);
        var main = fire.AddComponent<ParticleSystem>().main;
        main.duration = 4f;
        main.loop = false;
        flame.AddComponent<BasicFlames>();

        BasicShoot shoot = weapon.GetComponent<BasicShoot>();
        shoot.tracerEffect = flame;
        shoot.flameRange = 15f;
        return weapon;
    }

    /// <summary>
    /// The rifle's bayonet: a blade past the muzzle whose collider is off until the thrust
    /// (vThirdPersonController.BayonetAttack) turns it on.
    /// </summary>
    public static void Bayonet(GameObject rifle)
    {
        rifle.GetComponent<BasicShoot>().bayonet = true;
        GameObject blade = Engine.Prefab("Bayonet");
        blade.layer = LayerMask.NameToLayer("Player");
        blade.transform.SetParent(rifle.transform, false);
        blade.transform.localPosition = new Vector3(0f, 0.05f, 0.8f);
        BoxCollider edge = blade.AddComponent<BoxCollider>();
        edge.size = new Vector3(0.03f, 0.03f, 0.4f);
        edge.enabled = false;
        blade.AddComponent<Bayonet>();
    }

    /// <summary>A spent casing: thrown from the weapon, it clinks once when it lands.</summary>
    public static GameObject Casing()
    {
        GameObject go = Engine.Prefab("Casing");
        go.AddComponent<Rigidbody>().mass = 0.01f;
        CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
        capsule.radius = 0.005f;
        capsule.height = 0.03f;
        go.AddComponent<AudioSource>().clip = Clip("CasingClink");
        go.AddComponent<BasicCasing>();
        return go;
    }

    /// <summary>The player's near-miss sphere: an enemy bullet passing through it snaps.</summary>
    public static GameObject BulletSnapSphere()
    {
        GameObject go = Engine.Prefab("BulletSnapSphere");
        go.layer = LayerMask.NameToLayer("Ignore Raycast");
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 4f;
        sphere.center = new Vector3(0f, 1f, 0f);
        BulletSnapSphere snap = go.AddComponent<BulletSnapSphere>();
        snap.bulletSnaps.Add(Clip("BulletSnap"));
        // A grenade that comes within the sphere dings for the player.
        go.AddComponent<GrenadeDing>().grenadeDing = Clip("GrenadeDing");
        return go;
    }

    /// <summary>Metal that a bullet, rocket or tank shell strikes dings.</summary>
    public static void BulletDing(GameObject metal)
    {
        metal.AddComponent<BulletDing>().bulletDing = Clip("BulletDing");
    }

    /// <summary>A big explosion's sound, played as the effect appears.</summary>
    public static void ExplosionSound(GameObject effect)
    {
        effect.AddComponent<ExplosionSoundOnAwake>().explosions.Add(Clip("ExplosionSound"));
    }

    /// <summary>The sound of scenery breaking, played by whatever shows the debris effect.</summary>
    public static void BreakSound(GameObject effect)
    {
        AudioSource source = effect.AddComponent<AudioSource>();
        source.clip = Clip("WoodBreak");
        source.playOnAwake = false;
        effect.AddComponent<PlayOneShotOnAwake>().source = source;
    }

    /// <summary>An impact effect's sound, played each time the pooled effect is shown.</summary>
    public static void ImpactSound(GameObject effect)
    {
        effect.AddComponent<BulletImpactRicochet>().impacts.Add(Clip(effect.name + "Sound"));
    }

    /// <summary>A soldier's voice lines, footsteps and resupply sounds.</summary>
    public static void Audio(vThirdPersonAudioController audio)
    {
        audio.footSteps.Add(Clip("Footstep"));
        audio.battleCries.Add(Clip("BattleCry"));
        audio.reloading.Add(Clip("Reloading"));
        audio.enemySpotted.Add(Clip("EnemySpotted"));
        audio.tankSpotted.Add(Clip("TankSpotted"));
        audio.medicCall.Add(Clip("MedicCall"));
        audio.grenadeThrow.Add(Clip("GrenadeOut"));
        audio.hurtMoans.Add(Clip("HurtMoan"));
        audio.finalMoans.Add(Clip("FinalMoan"));
        audio.finalMoanRunOver.Add(Clip("FinalMoanRunOver"));
        audio.ammoResupply = Clip("AmmoResupply");
        audio.healthResupply = Clip("HealthResupply");
        audio.grenadePullAndThrow = Clip("GrenadePullAndThrow");
    }
}
