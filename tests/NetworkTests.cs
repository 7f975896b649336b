/*
 * Runs the tank kit's networked scene, with this process hosting and its local player tank, and
 * checks spawning, driving, turret and camera controls, AI tanks, damage, respawns and the end of
 * the game. The constructor loads the scene before every test and waits until two enemies and a
 * fully set-up local tank exist. The helpers look up the single game controller, tanks by their
 * spawner and their wheel controls. Destroyed tanks are tagged "Finish", so the lookups skip them.
 * UI script strings press keys, move the mouse and wait frames.
 */
using System.Linq;
using RenveVex.KTP;
using UnityEngine;
using Xunit;

/// <summary>The tank kit's multiplayer scene, hosted by this process with its local player.</summary>
public class NetworkTests : Game
{
    public NetworkTests()
    {
        Engine.LoadScene(NetworkTankScene.Name);
        // The wait lasts up to 2 seconds; storedTankProp must be set too, because most tests read
        // the body and AI through it.
        Assert.True(MatchTests.RunUntil(() => Controller.enemyList.Count == 2 && LocalTank != null && LocalTank.storedTankProp != null, 2f));
    }

    static UNET_Game_Controller_CS Controller
    {
        get { return Engine.SceneComponents<UNET_Game_Controller_CS>().Single(); }
    }

    static UNET_ID_Control_CS LocalTank
    {
        // SingleOrDefault gives null once the local tank is destroyed and before its replacement
        // exists, but throws if two living local tanks exist.
        get { return Engine.SceneComponents<UNET_ID_Control_CS>().SingleOrDefault(t => t.isLocalPlayer && t.tag != "Finish"); }
    }

    static UNET_Spawner_CS Spawner(string name)
    {
        return Find<UNET_Spawner_CS>(name);
    }

    static UNET_ID_Control_CS TankOf(string spawner)
    {
        // A spawner only counts a living tank: the Finish tag excludes one that was destroyed but
        // not yet removed.
        return Engine.SceneComponents<UNET_ID_Control_CS>().Single(t => t.spawnerScript == Spawner(spawner) && t.tag != "Finish");
    }

    static UNET_Wheel_Control_CS Wheels(UNET_ID_Control_CS tank)
    {
        return tank.GetComponentInChildren<UNET_Wheel_Control_CS>();
    }

    [Fact]
    public void ThePlayerTakesTheFirstFreeSpawnerAndTheTanksRegisterFireAndAreCounted()
    {
        UNET_ID_Control_CS tank = LocalTank;
        Assert.Same(Spawner("Player_Spawner_1"), tank.spawnerScript);
        // Only the first spawner has a player; the second stays free.
        Assert.NotNull(Spawner("Player_Spawner_1").playerIdentity);
        Assert.Null(Spawner("Player_Spawner_2").playerIdentity);
        Assert.Empty(Engine.SceneComponents<UNET_Player_CS>());
        Assert.Equal(2, Controller.friendList.Count);
        Assert.Contains(tank.storedTankProp, Controller.friendList);
        // A marker follows every tank but the player's own.
        Run("frames 1");
        var markers = Engine.SceneComponents<UNET_PosMarker_Control_CS>().ToList();
        // Four markers exist, three are shown (all but the player's own) and two of those have a
        // full red channel, matching the two enemies.
        Assert.Equal(4, markers.Count);
        Assert.Equal(3, markers.Count(m => m.GetComponent<UnityEngine.UI.Image>().enabled));
        Assert.Equal(2, markers.Select(m => m.GetComponent<UnityEngine.UI.Image>()).Count(i => i.enabled && i.color.r == 1f));

        // The shot is the server's: the shell gets the tank's attack and spawner, then its speed.
        Run("key Mouse0", "frames 1");
        UNET_Bullet_Nav_CS shell = Engine.SceneComponents<UNET_Bullet_Nav_CS>().Single();
        // The shell takes the tank's attack force of 100 and the firing tank's spawner, and
        // travels at 240 to 260 along z.
        Assert.Equal(100f, shell.attackForce);
        Assert.Same(tank.spawnerScript, shell.spawnerScript);
        Assert.InRange(shell.GetComponent<Rigidbody>().velocity.z, 240f, 260f);

        UNET_ID_Control_CS enemy = TankOf("AI_Spawner_Enemy_1");
        UNET_PosMarker_Control_CS enemyMarker = markers.Single(m => m.idScript == enemy);
        // Get_Damage returns true when 300 damage destroys the tank; the effects show one frame
        // later.
        Assert.True(enemy.GetComponent<UNET_Damage_Control_CS>().Get_Damage(300f));
        Run("frames 1");
        Assert.Equal("Finish", enemy.tag);
        Assert.DoesNotContain(enemy.storedTankProp, Controller.enemyList);
        Assert.Equal(1, Spawner("AI_Spawner_Enemy_1").scoreKilled);
        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
        // detect, so the marker check uses it.
        Assert.True(enemyMarker == null);
        Assert.Contains("Destroyed 1 / 3", Run("show"));
    }

    [Fact]
    public void TheLocalTankDrivesWithTheKeysAndItsTurretLocksOnWithTheGunSight()
    {
        UNET_ID_Control_CS tank = LocalTank;
        Rigidbody body = tank.storedTankProp.bodyRigidbody;
        Run("key W");
        // W gives the two wheel rates opposite signs, (-1, 1), as full forward throttle.
        Assert.Equal((-1f, 1f), (tank.wheelLeftRate, tank.wheelRightRate));
        Run("key X", "wait 1");
        Assert.Equal((0f, 0f), (tank.wheelLeftRate, tank.wheelRightRate));
        // X stops the wheels; after a second the body has position x/z and y rotation frozen.
        Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY, body.constraints);

        // E locks the nearest enemy to the right of the view: the turret turns to it at 15 degrees a second.
        Run("key E");
        UNET_Turret_Control_CS turret = tank.GetComponentInChildren<UNET_Turret_Control_CS>();
        Assert.True(turret.isTracking);
        float previous = tank.turretAng;
        for (int i = 0; i < 20; i++)
        {
            Run("frames 1");
            // Each frame the turret may turn at most 15° × fixedDeltaTime, plus a small tolerance;
            // with a 0.02 s step, that is 0.3°.
            Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(previous, tank.turretAng)), 0f, 15f * Time.fixedDeltaTime + 0.001f);
            previous = tank.turretAng;
        }
        Assert.True(MatchTests.RunUntil(() => turret.aiFireFlag, 3f));
        Vector3 toEnemy = TankOf("AI_Spawner_Enemy_2").storedTankProp.bodyTransform.position - turret.transform.position;
        // Only the horizontal direction is compared; the turret must face within 2° of the second
        // enemy.
        Assert.InRange(Vector3.Angle(new Vector3(toEnemy.x, 0f, toEnemy.z), turret.transform.forward), 0f, 2f);

        Camera gunCamera = tank.GetComponentInChildren<UNET_GunCamera_Control_CS>().GetComponent<Camera>();
        Run("key Space");
        Assert.True(gunCamera.enabled);
        Run("frames 1");
        // Space turns the gun camera on, and on the next frame it must be off again.
        Assert.False(gunCamera.enabled);

        // The wheels' torque rolls them on the ground, and their joints carry the hull along.
        Transform hull = body.transform;
        Vector3 start = hull.position;
        Run("key W", "wait 1");
        // One second of driving must move the hull 1.5 to 7 units along z, with almost no change
        // in x or height.
        Assert.InRange(hull.position.z - start.z, 1.5f, 7f);
        Assert.InRange(hull.position.x - start.x, -0.05f, 0.05f);
        Assert.InRange(hull.position.y - start.y, -0.05f, 0.05f);
        Run("hold D 25");
        Assert.InRange(Mathf.DeltaAngle(0f, hull.eulerAngles.y), 3f, 30f);
        Run("key X", "wait 2");
        // After stopping again, the body is held by constraints once more.
        Assert.NotEqual(RigidbodyConstraints.None, body.constraints);
    }

    [Fact]
    public void TheMouseTurnsTheLocalCameraAndTheFreeAimingTurretFollowsIt()
    {
        UNET_ID_Control_CS tank = LocalTank;
        Transform view = Camera.main.transform;
        Run("key R", "frames 5", "mouse 10 0", "frames 1");
        // The mouse turns the view to yaw 30°; the turret follows within 3 seconds to within 2°. A
        // later vertical move tilts the view to pitch -30°.
        Assert.InRange(Mathf.DeltaAngle(30f, view.eulerAngles.y), -0.5f, 0.5f);
        Run("wait 3");
        Assert.InRange(Mathf.DeltaAngle(30f, tank.turretAng), -2f, 2f);
        Run("mouse 0 20", "frames 1");
        Assert.InRange(Mathf.DeltaAngle(-30f, view.eulerAngles.x), -0.5f, 0.5f);
    }

    [Fact]
    public void ThrottleStepsSteeringIsCappedAndMirroredInReverseAndTheBrakeLetsGo()
    {
        UNET_ID_Control_CS tank = LocalTank;
        Rigidbody body = tank.storedTankProp.bodyRigidbody;
        Run("wait 1");
        Assert.NotEqual(RigidbodyConstraints.None, body.constraints);
        // Two steps up stay at full throttle; turning at speed is capped by brakeTurnClamp.
        Run("key W", "key W", "hold D 2");
        // At speed, steering with D drops the right wheel to 0 while the left keeps -1.2.
        Assert.Equal((-1.2f, 0f), (tank.wheelLeftRate, tank.wheelRightRate));
        Assert.Equal(RigidbodyConstraints.None, body.constraints);
        // Stopped, the tank pivots at pivotTurnClamp.
        Run("key S", "hold D 2");
        // One S from full throttle stops the tank, and then D pivots it with both wheels at -0.8.
        Assert.Equal((-0.8f, -0.8f), (tank.wheelLeftRate, tank.wheelRightRate));
        // Reversing, the same key still turns the tank to the right.
        Run("key S", "hold D 2");
        // A second S reverses, and the rates become the forward ones with their signs flipped,
        // (1.2, 0), so the tank still turns right.
        Assert.Equal((1.2f, 0f), (tank.wheelLeftRate, tank.wheelRightRate));
        Run("key X", "frames 1");
        body.angularVelocity = new Vector3(0f, 2f, 0f);
        Run("frames 1");
        // After X, a spin set on the body by hand must be almost gone after one frame.
        Assert.InRange(body.angularVelocity.y, -0.01f, 0.01f);
    }

    [Fact]
    public void AStoppedAiTankPivotsAsFastEitherWayAsThePlayers()
    {
        UNET_ID_Control_CS enemy = TankOf("AI_Spawner_Enemy_1");
        UNET_AI_Control_CS ai = enemy.storedTankProp.aiScript;
        // With the AI script disabled, the set orders stay as they are and feed the wheels
        // directly.
        ai.enabled = false;
        ai.speedOrder = 0f;
        ai.turnOrder = 1f;
        Run("frames 1");
        // A stopped AI tank pivots at ±0.8 on both wheels, the same rate as the player's pivot.
        Assert.Equal((-0.8f, -0.8f), (Wheels(enemy).wheelLeftRate, Wheels(enemy).wheelRightRate));
        ai.turnOrder = -1f;
        Run("frames 1");
        Assert.Equal((0.8f, 0.8f), (Wheels(enemy).wheelLeftRate, Wheels(enemy).wheelRightRate));
    }

    [Fact]
    public void AiTanksDriveToTheirWaypointsThenAimAndFireAtTheirEnemy()
    {
        UNET_ID_Control_CS enemy = TankOf("AI_Spawner_Enemy_1");
        UNET_AI_Control_CS ai = enemy.storedTankProp.aiScript;
        Vector3 start = enemy.storedTankProp.bodyTransform.position;
        Run("frames 10");
        // Action type 0 is waypoint driving; the wheels must already be turning after 10 frames.
        Assert.Equal(0, ai.actionType);
        Assert.NotEqual((0f, 0f), (Wheels(enemy).wheelLeftRate, Wheels(enemy).wheelRightRate));
        Run("wait 2");
        Assert.InRange(Vector3.Distance(start, enemy.storedTankProp.bodyTransform.position), 1f, 20f);

        UNET_Turret_Control_CS turret = enemy.GetComponentInChildren<UNET_Turret_Control_CS>();
        Assert.True(MatchTests.RunUntil(() => ai.detectFlag && turret.aiFireFlag, 10f));
        // After spotting the enemy, both the AI and the tank report action type 1.
        Assert.Equal(1, ai.actionType);
        Assert.Equal(1, enemy.aiActionType);
        // hp adds up the durability of the local tank and of every other tank with relationship 0,
        // before the enemy fires.
        float hp = LocalTank.GetComponent<UNET_Damage_Control_CS>().durability + Engine.SceneComponents<UNET_ID_Control_CS>()
            .Where(t => t.relationship == 0 && t != LocalTank).Sum(t => t.GetComponent<UNET_Damage_Control_CS>().durability);
        // A shell from a relationship 1 spawner must appear, and the total durability of
        // relationship 0 tanks must then fall below hp.
        Assert.True(MatchTests.RunUntil(() => Engine.SceneComponents<UNET_Bullet_Nav_CS>().Any(b => b.spawnerScript.relationship == 1), 5f));
        Assert.True(MatchTests.RunUntil(() => Engine.SceneComponents<UNET_Damage_Control_CS>().Where(d => d.GetComponent<UNET_ID_Control_CS>().relationship == 0).Sum(d => d.durability) < hp, 3f));
    }

    [Fact]
    public void ADestroyedTankIsReplacedOnceAndThreeEnemyLossesEndTheGame()
    {
        // A 1-second respawn interval lets replacements arrive within the 2-second waits.
        foreach (UNET_Spawner_CS spawner in Engine.SceneComponents<UNET_Spawner_CS>()) spawner.respawnInterval = 1f;
        UNET_ID_Control_CS player = LocalTank;
        player.GetComponent<UNET_Damage_Control_CS>().Get_Damage(1000f);
        // The destroyed tank no longer counts as the local tank straight away.
        Assert.Null(LocalTank);
        Assert.True(MatchTests.RunUntil(() => LocalTank != null && LocalTank.storedTankProp != null, 2f));
        // Unity's == shows the old tank object was destroyed, and its replacement uses the same
        // first spawner.
        Assert.True(player == null);
        Assert.Same(Spawner("Player_Spawner_1"), LocalTank.spawnerScript);

        foreach (string spawner in new[] { "AI_Spawner_Enemy_1", "AI_Spawner_Enemy_2" })
        {
            TankOf(spawner).GetComponent<UNET_Damage_Control_CS>().Get_Damage(1000f);
        }
        // Both enemies are replaced, so the enemy list is back to 2 and two enemy losses do not
        // end the game.
        Assert.True(MatchTests.RunUntil(() => Controller.enemyList.Count == 2, 2f));
        // This third enemy loss clears the mission. Every spawner is disabled and every AI is set
        // to noAttack.
        TankOf("AI_Spawner_Enemy_1").GetComponent<UNET_Damage_Control_CS>().Get_Damage(1000f);
        Run("frames 1");
        Assert.Contains("Mission Clear", Run("show"));
        Assert.All(Engine.SceneComponents<UNET_Spawner_CS>(), s => Assert.False(s.enabled));
        Assert.All(Engine.SceneComponents<UNET_AI_Control_CS>(), a => Assert.True(a.noAttack));
        Run("wait 2");
        // After two seconds no replacement has come, so one enemy remains.
        Assert.Single(Controller.enemyList);
    }
}
