using Invector.CharacterController;
using UnityEngine;
using static SceneKit;

/// <summary>
/// The Riverside map's hazards as its scene holds them, beside the allied base: a burning wreck
/// that hurts whoever stands in it, a cloud of gas and a lookout tower, reached by a ramp, whose
/// platform is high enough to hurt a soldier who drops from it.
/// </summary>
public static class Hazards
{
    public static void Build()
    {
        GameObject wreck = Zone("BurningWreck", new Vector3(-20f, 0f, -50f), new Vector3(4f, 3f, 4f));
        wreck.AddComponent<BasicHurtTrigger>().damagePerSecond = 30f;

        GameObject gas = Zone("GasCloud", new Vector3(25f, 0f, -50f), new Vector3(8f, 4f, 8f));
        gas.AddComponent<PoisonGas>().damage = 10f;

        // The platform's top is 11.75 m up; the ramp climbs to it from the south at 22 degrees.
        GameObject platform = Obj("LookoutPlatform");
        platform.transform.position = new Vector3(-40f, 11.25f, -40f);
        platform.AddComponent<BoxCollider>().size = new Vector3(6f, 1f, 6f);
        platform.AddComponent<MeshRenderer>();
        GameObject ramp = Obj("LookoutRamp");
        ramp.transform.SetPositionAndRotation(new Vector3(-40f, 5.75f, -57f), Quaternion.Euler(-22f, 0f, 0f));
        ramp.AddComponent<BoxCollider>().size = new Vector3(4f, 0.5f, 31f);
        ramp.AddComponent<MeshRenderer>();
    }

    static GameObject Zone(string name, Vector3 position, Vector3 size)
    {
        GameObject zone = TriggerZone(name, position, size);
        zone.AddComponent<ParticleSystem>();
        return zone;
    }
}
