/*
 * Exercises the tank kit scenes and the Riverside vehicles: driving, aiming and firing, wheel
 * growth, the kill mission, mounting and dismounting, respawn and repair, bot crews and targeting,
 * rockets, explosions and the simple orbit camera. Helpers find tanks by player flag, relationship
 * and tag, halt an enemy in front of the player, and deploy the player on an empty Riverside. They
 * also spawn team 1 soldiers under the match, the way the match makes its bots. Tests then press
 * or hold keys for frames, wait seconds, and read durability, drivers and positions back.
 */
using System;
using System.Linq;
using Invector.CharacterController;
using RenveVex.KTP;
using UnityEngine;
using Xunit;

public class VehicleTests : Game
{
    /// <summary>
    /// Returns the first tank with the given player flag and relationship. Tanks tagged Finish,
    /// which a destroyed tank gets, are skipped so a wreck is never picked.
    /// </summary>
    static ID_Control_CS Tank(bool player, int relationship)
    {
        return Engine.SceneComponents<ID_Control_CS>().First(t => t.isPlayer == player && t.relationship == relationship && t.tag != "Finish");
    }

    /// <summary>An AI tank of the kit's battle, halted and put facing the player's tank from there.</summary>
    static ID_Control_CS HaltedEnemy(Vector3 position)
    {
        // Pausing the AI and zeroing its speed and turn orders keeps it from driving off. Facing
        // -z turns it toward a player at lower z. The body is reset to 1 m above the root with no
        // local rotation.
        ID_Control_CS enemy = Tank(false, 1);
        enemy.storedTankProp.aiScript.Pause(true);
        enemy.storedTankProp.aiScript.speedOrder = enemy.storedTankProp.aiScript.turnOrder = 0f;
        enemy.transform.SetPositionAndRotation(position, Quaternion.LookRotation(Vector3.back));
        enemy.storedTankProp.bodyTransform.localPosition = new Vector3(0f, 1f, 0f);
        enemy.storedTankProp.bodyTransform.localRotation = Quaternion.identity;
        return enemy;
    }

    static bool RunUntil(Func<bool> done, float seconds)
    {
        // The deadline is in unscaled time, and done() is checked again after the loop, so false
        // means a timeout.
        float end = Time.unscaledTime + seconds;
        while (!done() && Time.unscaledTime < end) Engine.Step();
        return done();
    }

    [Fact]
    public void ThePlayersTankDrivesAimsAndFiresAShellThatTheFrontArmourHalves()
    {
        Engine.LoadScene(TankBattleScene.Name);
        Run("wait 1");
        ID_Control_CS player = Tank(true, 0);
        Simple_Control_CS drive = player.GetComponent<Simple_Control_CS>();
        Transform body = player.storedTankProp.bodyTransform;
        float start = body.position.z;
        // Each W press raises the speed rate by 0.5 and each S press lowers it by the same step.
        // Two W presses reach full speed, and two S presses bring it back to 0.
        Run("key W", "wait 1");
        Assert.Equal(0.5f, drive.currentSpeedRate, 3);
        Run("key W", "wait 2");
        Assert.Equal(1f, drive.currentSpeedRate, 3);
        // The distance covered must lie between 14 m (7 × 2.5 × 0.8) and 17.5 m (7 × 2.5).
        Assert.InRange(body.position.z - start, 7f * 2.5f * 0.8f, 7f * 2.5f);
        Run("key S", "key S", "wait 3");
        Assert.Equal(0f, drive.currentSpeedRate);

        // The enemy is placed on the ground 40 m straight ahead of the player's hull.
        ID_Control_CS enemy = HaltedEnemy(new Vector3(body.position.x, 0f, body.position.z + 40f));
        Damage_Control_CS hitPoints = enemy.GetComponent<Damage_Control_CS>();
        // The camera turns down onto the enemy's front; turret and barrel follow it.
        Run("mouse 0 -1.8", "wait 3", "key Mouse0", "wait 1");
        // A 100-damage shell halved by the front armour leaves 300 − 50 = 250.
        Assert.Equal(300f - 100f * 0.5f, hitPoints.durability);
        // The gun reloads for 4 s before it fires again.
        Run("key Mouse0", "wait 1");
        Assert.Equal(250f, hitPoints.durability);
    }

    [Fact]
    public void OnADesktopTheMobileHelpersStandAsideAndTheRoadWheelsGrowIn()
    {
        Engine.LoadScene(TankBattleScene.Name);
        Run("frames 1");
        // On a desktop the difficulty manager is gone, every spawner keeps durability 300, and the
        // first child of the touch controls is hidden.
        Assert.Empty(Engine.SceneComponents<Mobile_Difficulty_Manager_CS>());
        Assert.All(Engine.SceneComponents<Spawner_CS>(), s => Assert.Equal(300f, s.durability));
        Assert.False(GameObject.Find("Touch_Controls").transform.GetChild(0).gameObject.activeSelf);
        Transform wheel = Tank(true, 0).transform.Find("MainBody/RoadWheel_L");
        // Road wheels start at half scale and reach full scale within 11 frames, after which no
        // resize component is left in the scene.
        Assert.Equal(0.5f, wheel.localScale.x, 3);
        Run("frames 11");
        Assert.Equal(1f, wheel.localScale.x, 4);
        Assert.Empty(Engine.SceneComponents<RenveVex.PTS.PTS_Wheel_Resize_CS>());
    }

    [Fact]
    public void ARoadWheelGrowingPastFullSizeEndsAtFullSize()
    {
        Engine.LoadScene(TankBattleScene.TrackDemo);
        Transform wheel = GameObject.Find("RoadWheel_L").transform;
        // From half size, steps of 0.3 reach 0.8 and then 1.1.
        wheel.GetComponent<RenveVex.PTS.PTS_Wheel_Resize_CS>().Return_Speed = 0.3f;
        // Over three frames the scale goes 0.5, then 0.8, then 1.1, which must end at exactly one.
        Run("frames 3");
        Assert.Equal(Vector3.one, wheel.localScale);
    }

    [Fact]
    public void DestroyingThreeEnemyTanksClearsTheMissionAndStopsTheBattle()
    {
        Engine.LoadScene(TankBattleScene.Name);
        Run("wait 3");
        // After 3 s no enemy is down yet.
        Assert.Contains("Canvas_Texts/Kill_Counter: Destroyed 0 / 3", Run("show"));
        // Each tank has its marker on the marker canvas; the player's own is hidden.
        PosMarker_Control_CS[] markers = Engine.SceneComponents<PosMarker_Control_CS>().ToArray();
        Assert.Equal(4, markers.Length);
        // There are four markers, one per tank, and exactly one is the player's hidden marker.
        Assert.Equal(1, markers.Count(m => !m.GetComponent<UnityEngine.UI.Image>().enabled && m.idScript.isPlayer));
        for (int kill = 1; kill <= 3; kill++)
        {
            // The third kill waits 11 s so both earlier enemies have respawned.
            if (kill == 3) Run("wait 11");
            ID_Control_CS enemy = Tank(false, 1);
            Damage_Control_CS hitPoints = enemy.GetComponent<Damage_Control_CS>();
            // The enemy starts at 300 durability. 299 damage leaves it alive (false), one more
            // destroys it (true) and tags it Finish, and a further 100 on the wreck returns false,
            // so Get_Damage reports the destroying hit only once.
            Assert.False(hitPoints.Get_Damage(299f, null));
            Assert.True(hitPoints.Get_Damage(1f, null));
            Assert.False(hitPoints.Get_Damage(100f, null));
            Assert.Equal("Finish", enemy.tag);
            string shown = Run("frames 1", "show");
            // The wreck's marker goes; both enemy tanks have come back before the third kill.
            Assert.Equal(kill == 3 ? 3 : 4 - kill, Engine.SceneComponents<PosMarker_Control_CS>().Count());
            Assert.Contains("Destroyed " + kill + " / 3", shown);
            // Each early kill shows a one-point notice, and the third shows Mission Clear instead.
            if (kill < 3) Assert.Contains("Large_Text: Got 1 pt", shown);
        }
        string result = Run("show");
        Assert.Contains("Large_Text: Mission Clear", result);
        // The tank list comes up with the kills of each spawner.
        Assert.Contains("Enemy_Spawner_1_Row/Killed: ", result);
        // Clearing the mission disables every spawner and stops every AI from attacking. A second
        // later the victory clip plays, and the spawners' kill scores add up to three.
        Assert.All(Engine.SceneComponents<Spawner_CS>(), s => Assert.False(s.enabled));
        Assert.All(Engine.SceneComponents<AI_Control_CS>(), ai => Assert.True(ai.noAttack));
        Run("wait 1");
        Assert.Equal("Victory", Engine.SceneComponents<Audio_Manager_CS>().Single().GetComponent<AudioSource>().clip.name);
        Assert.Equal(3, Engine.SceneComponents<Spawner_CS>().Sum(s => s.scoreKilled));
    }

    /// <summary>Riverside with no bots; the player deploys as a rifleman at the team's base.</summary>
    static vThirdPersonController DeployOnRiverside()
    {
        // Neither team has bots, so only the player and the vehicles act, and 50 tickets a side
        // keep the match running through the test.
        PlayerPrefs.SetInt("Team0BotCount", 0);
        PlayerPrefs.SetInt("Team1BotCount", 0);
        PlayerPrefs.SetInt("Team0TicketCount", 50);
        PlayerPrefs.SetInt("Team1TicketCount", 50);
        Engine.LoadScene(MatchScene.Riverside);
        Run("wait 1", "click Rifleman", "click West Village", "click DeployButton", "wait 1");
        // The player is taken as the first enabled third-person input.
        return Engine.SceneComponents<vThirdPersonInput>().First(i => i.enabled).GetComponent<vThirdPersonController>();
    }

    /// <summary>A soldier of team 1's first class, made at that position under the match as the match's own bots are.</summary>
    static vThirdPersonController EnemySoldier(Vector3 position)
    {
        BotContainerController match = Engine.SceneComponents<BotContainerController>().Single();
        // The soldier is instantiated from team 1's first prefab as a child of the match.
        return UnityEngine.Object.Instantiate(match.team1Prefabs.teamPrefabs[0], position, Quaternion.identity, match.transform).GetComponent<vThirdPersonController>();
    }

    static BasicVehicle Vehicle(int team, string kind)
    {
        // Single fails when more than one vehicle matches, which is why the respawn test queries
        // the replacement tank by its own query.
        return Engine.SceneComponents<BasicVehicle>().Single(v => v.idcs.relationship == team && v.transform.root.name.Contains(kind));
    }

    [Fact]
    public void ThePlayerGetsIntoATankDrivesItGetsOutAndDiesWhenItIsDestroyed()
    {
        vThirdPersonController player = DeployOnRiverside();
        BasicVehicle tank = Vehicle(0, "Tank");
        // E reaches the tank from 4 m to its -x side and 0.8 m lower.
        player.transform.position = tank.transform.position + new Vector3(-4f, -0.8f, 0f);
        Run("frames 2", "key E", "frames 2");
        Assert.Same(player, tank.driver);
        // Mounting hides the player, turns on the tank's camera and marks the tank as
        // player-controlled.
        Assert.True(player.isMounted && !player.gameObject.activeSelf && tank.cam.enabled);
        Assert.True(tank.idcs.isPlayer);
        // The same key gets out, once the second after getting in is over.
        Run("key E", "frames 2");
        Assert.Same(player, tank.driver);
        Vector3 start = tank.transform.position;
        // Holding W for 60 frames must move the tank more than a metre.
        Run("hold W 60");
        Assert.True(Vector3.Distance(start, tank.transform.position) > 1f);
        Run("key E", "frames 2");
        Assert.Null(tank.driver);
        Assert.True(player.gameObject.activeSelf && !player.isMounted && !tank.cam.enabled);

        // The Flak 88 seats its gunner in the open and lets it off again at once.
        BasicVehicle flak = GameObject.Find("Flak88_0").GetComponentInChildren<BasicVehicle>();
        player.transform.position = flak.transform.position + new Vector3(-3f, -0.8f, 0f);
        Run("frames 2", "key E", "frames 2");
        Assert.Same(player, flak.driver);
        // Unlike the tank, the Flak 88 keeps the player visible, with the sitting animator flag
        // set.
        Assert.True(player.gameObject.activeSelf && player.animator.GetBool("IsSitting"));
        Run("key E", "frames 2");
        Assert.Null(flak.driver);
        Assert.False(player.animator.GetBool("IsSitting"));
        player.transform.position = tank.transform.position + new Vector3(-4f, -0.8f, 0f);

        // The 1.5 s wait gets past the second after mounting during which the key does not
        // dismount.
        Run("key E", "wait 1.5");
        Assert.Same(player, tank.driver);
        // Damage equal to the full durability destroys the tank, and the driver is put out and
        // dies with it.
        tank.dcs.Get_Damage(tank.dcs.durability, null);
        Run("frames 2");
        Assert.Equal("Finish", tank.idcs.tag);
        Assert.Null(tank.driver);
        Assert.True(player.isDead);
    }

    [Fact]
    public void ABomberThatLookedDownAtItsTargetPullsUpOverTheGroundAfterItsDrop()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        BotContainerController match = Engine.SceneComponents<BotContainerController>().Single();
        GameObject prefab = match.team0Prefabs.teamPrefabs.Select(p => p.GetComponent<SpecialAbilityHolder>()).Single(h => h.specialAbilityType == SpecialAbilityEnum.SpecialAbility.BOMBING_RUN).getPrefab();
        // On its way in the plane looks at its target (the origin), nose down.
        AirplaneBombingRun bomber = UnityEngine.Object.Instantiate(prefab, new Vector3(0f, 60f, -400f), Quaternion.identity).GetComponent<AirplaneBombingRun>();
        Assert.InRange(bomber.transform.eulerAngles.x, 5f, 10f);
        Assert.True(RunUntil(() => bomber.transform.position.z > 0f, 6f));
        Run("wait 2");
        // DeltaAngle turns an euler pitch such as 340 into −20, so a result between −30 and −5
        // means nose up.
        Assert.InRange(Mathf.DeltaAngle(0f, bomber.transform.eulerAngles.x), -30f, -5f);
    }

    [Fact]
    public void ADriverGetsOutFacingTheWayItFacedInside()
    {
        vThirdPersonController player = DeployOnRiverside();
        BasicVehicle tank = Vehicle(0, "Tank");
        // The player faces 97° of yaw before mounting and must face within one degree of that
        // after getting out.
        player.transform.SetPositionAndRotation(tank.transform.position + new Vector3(-4f, -0.8f, 0f), Quaternion.Euler(0f, 97f, 0f));
        Run("frames 2", "key E", "wait 1.5", "key E", "frames 2");
        Assert.Null(tank.driver);
        Assert.InRange(player.transform.eulerAngles.y, 96f, 98f);
    }

    [Fact]
    public void ABotLetOutOfATankOrTheFlak88IsNoLongerSeated()
    {
        DeployOnRiverside();
        foreach (BasicVehicle vehicle in new[] { Vehicle(1, "Tank"), GameObject.Find("Flak88_1").GetComponentInChildren<BasicVehicle>() })
        {
            vThirdPersonController bot = EnemySoldier(vehicle.transform.position + new Vector3(4f, -0.8f, 0f));
            Run("frames 1");
            // Bots enter with no camera. For both the tank and the Flak 88, ExitVehicle must clear
            // isMounted and make the rigidbody non-kinematic again.
            Assert.True(vehicle.EnterVehicle(bot, null, KeyCode.E));
            Run("wait 1.5");
            vehicle.ExitVehicle();
            Assert.True(!bot.isMounted && !bot._rigidbody.isKinematic);
        }
    }

    [Fact]
    public void TheKeyOfAPlayerWhoDroveATankDoesNotPutOutTheBotWhoDrivesItNext()
    {
        vThirdPersonController player = DeployOnRiverside();
        BasicVehicle tank = Vehicle(1, "Tank");
        player.transform.position = tank.transform.position + new Vector3(4f, -0.8f, 0f);
        Run("frames 2", "key E", "wait 1.5", "key E", "frames 2");
        Assert.Null(tank.driver);
        // Moving the player 30 m away puts it out of reach, so its E press must not eject the bot
        // that drives next.
        player.transform.position += new Vector3(30f, 0f, 0f);
        vThirdPersonController bot = EnemySoldier(tank.transform.position + new Vector3(4f, -0.8f, 0f));
        Run("frames 1");
        Assert.True(tank.EnterVehicle(bot, null, KeyCode.E));
        Run("wait 1.5", "key E", "frames 2");
        Assert.Same(bot, tank.driver);
    }

    [Fact]
    public void EachTeamWithVehiclesGetsItsTankAndGunBackAfterTheDelayAndTheDepotRepairsOncePerVisit()
    {
        // Team 1 gets no vehicles or artillery, and team 0's vehicles come back 5 s after being
        // lost.
        PlayerPrefs.SetInt("team1HasVehicles", 0);
        PlayerPrefs.SetInt("team1HasArtillery", 0);
        PlayerPrefs.SetInt("team0VehicleRespawnDelay", 5);
        DeployOnRiverside();
        // Team 1's Flak 88 is put away with its vehicles.
        BasicVehicle[] vehicles = Engine.SceneComponents<BasicVehicle>().Where(v => v.gameObject.activeInHierarchy).ToArray();
        Assert.Equal(new[] { "Americans Artillery(Clone)", "Americans Tank(Clone)", "Flak88_0" }, vehicles.Select(v => v.transform.root.name).OrderBy(n => n));
        BasicVehicle tank = Vehicle(0, "Tank");
        // The tank AI's visibility radius must be 51.2, checked to three decimals.
        Assert.Equal(51.2f, tank.aiCore.GetComponent<AI_Control_CS>().visibilityRadius, 3);

        // A damaged tank is repaired by the depot once, until it leaves the bay.
        VehicleDepot depot = Engine.SceneComponents<VehicleDepot>().First(d => d.name == "VehicleDepot0");
        // 750 damage out of 1000 leaves 250 and starts the dying effect. Entering the depot
        // restores 1000, plays the depot sound and clears the effect.
        tank.dcs.Get_Damage(750f, null);
        Run("frames 1");
        Assert.NotNull(tank.dcs.getDyingEffect());
        tank.transform.position = depot.transform.position + Vector3.up;
        Run("frames 3");
        Assert.Equal(1000f, tank.dcs.durability);
        Assert.True(depot.source.isPlaying);
        Assert.True(tank.dcs.getDyingEffect() == null);
        // While the tank is still in the bay, a new 100 damage is not repaired: the depot repairs
        // once per visit.
        tank.dcs.Get_Damage(100f, null);
        Run("frames 3");
        Assert.Equal(900f, tank.dcs.durability);

        // Back at its spawner the wreck is cleared away when its replacement comes, after the team's delay.
        tank.transform.position = GameObject.Find("TankSpawner0").transform.position + Vector3.up;
        // 900 damage destroys the tank, which has 900 left. After 6 s, past the 5 s delay, a
        // full-durability replacement exists and the wreck is destroyed, which Unity's == null
        // reports.
        tank.dcs.Get_Damage(900f, null);
        Run("wait 6");
        BasicVehicle replacement = Engine.SceneComponents<BasicVehicle>().Single(v => v != tank && v.transform.root.name.Contains("Tank"));
        Assert.Equal(1000f, replacement.dcs.durability);
        Assert.True(tank == null);
    }

    [Fact]
    public void ABotDrivenTankTakesTheNearestVisibleEnemySoldierAsItsTargetAndShellsIt()
    {
        vThirdPersonController player = DeployOnRiverside();
        BasicVehicle tank = Vehicle(1, "Tank");
        vThirdPersonController bot = EnemySoldier(tank.transform.position + new Vector3(4f, -0.8f, 0f));
        Run("frames 1");
        Assert.True(tank.EnterVehicle(bot, null, KeyCode.E));
        // The tank already has a driver, so the player cannot enter it.
        Assert.False(tank.EnterVehicle(player, Camera.main.GetComponent<vThirdPersonCamera>(), KeyCode.E));
        AI_Control_CS ai = tank.aiCore.GetComponent<AI_Control_CS>();
        Assert.True(ai.isActiveAndEnabled && !tank.idcs.isPlayer);

        // With the player 30 m behind along −z, the AI must target it within 5 s and kill it
        // within a further 10 s.
        player.transform.position = tank.transform.position + new Vector3(0f, -0.8f, -30f);
        Assert.True(RunUntil(() => ai.targetRoot == player.transform, 5f));
        Assert.True(RunUntil(() => player.isDead, 10f));
    }

    [Fact]
    public void ADrivenTankRunsOverASoldierAndACrateAndItsShellBlowsUpABarrelThroughTheInvisibleWall()
    {
        vThirdPersonController player = DeployOnRiverside();
        BotContainerController match = Engine.SceneComponents<BotContainerController>().Single();
        BasicVehicle tank = Vehicle(0, "Tank");
        // The tank faces +z, 8 m behind the enemy at z −8. With its bot controller off, the
        // soldier stands still. Setting gameMode lets its death be handled as it is in the match.
        tank.transform.SetPositionAndRotation(new Vector3(-20f, 0.8f, -16f), Quaternion.identity);
        player.transform.position = tank.transform.position + new Vector3(-4f, -0.8f, 0f);
        vThirdPersonController enemy = EnemySoldier(new Vector3(-20f, 0f, -8f));
        enemy.GetComponent<BasicBotController>().enabled = false;
        enemy.GetComponent<BasicBotStats>().gameMode = match.gameMode;
        Run("frames 2", "key E", "hold W 200");
        Assert.Same(player, tank.driver);
        Assert.True(enemy.isDead);
        Assert.Null(GameObject.Find("Crate"));

        // A shell flies through the invisible wall and blows the barrel up at once.
        GameObject barrel = GameObject.Find("Barrel");
        // The shell starts 20 m west of the barrel at 250 m/s, so it covers the gap in 0.08 s,
        // inside the 10 frames allowed.
        GameObject shell = UnityEngine.Object.Instantiate(tank.GetComponentInChildren<Fire_Control_CS>().bulletPrefab, barrel.transform.position - new Vector3(20f, 0f, 0f), Quaternion.identity);
        shell.GetComponent<Bullet_Nav_CS>().Set_Bullet(100f, player, tank.dcs, null);
        shell.GetComponent<Rigidbody>().velocity = new Vector3(250f, 0f, 0f);
        Run("frames 10");
        Assert.False(barrel.activeSelf);
    }

    [Fact]
    public void RocketsDamageATankByTheirAngleOnlyFromTheDriversEnemiesAndTheHullGunFiresForTheDriver()
    {
        vThirdPersonController player = DeployOnRiverside();
        BasicVehicle tank = Vehicle(1, "Tank");
        vThirdPersonController bot = EnemySoldier(tank.transform.position + new Vector3(4f, -0.8f, 0f));
        Run("frames 1");
        tank.EnterVehicle(bot, null, KeyCode.E);
        // The tank is made kinematic so the rockets do not push it between hits.
        tank.GetComponent<Rigidbody>().isKinematic = true;
        GameObject rocketPrefab = Vehicles.Rocket();
        float Hit(float angle, vThirdPersonController source)
        {
            // Each hit resets durability to 5000, so each rocket's damage is measured alone. The
            // rocket starts 8 m out at 50 m/s and arrives in 0.16 s, inside the 0.4 s wait.
            float before = tank.dcs.durability = 5000f;
            Vector3 direction = Quaternion.Euler(0f, angle, 0f) * Vector3.forward;
            GameObject rocket = UnityEngine.Object.Instantiate(rocketPrefab, tank.transform.position - direction * 8f, Quaternion.LookRotation(direction));
            rocket.GetComponent<BasicRocket>().SetDamageSource(source);
            rocket.GetComponent<Rigidbody>().velocity = direction * 50f;
            Run("wait 0.4");
            return before - tank.dcs.durability;
        }
        // The tank faces -z: the first rocket strikes its front square on, the second its side at 45 degrees.
        Assert.Equal(800f, Hit(0f, player), 1);
        // At 45° the damage scales by cos 45° = √0.5: 800 × 0.7071 ≈ 565.7.
        Assert.Equal(800f * Mathf.Sqrt(0.5f), Hit(45f, player), 1);
        // The driver's own side hurts it only with friendly fire on.
        bot.friendlyFire = false;
        Assert.Equal(0f, Hit(0f, bot));
        bot.friendlyFire = true;
        Assert.Equal(800f, Hit(0f, bot), 1);

        BasicVehicle ownTank = Vehicle(0, "Tank");
        player.transform.position = ownTank.transform.position + new Vector3(-4f, -0.8f, 0f);
        Run("frames 2", "key E");
        // Held for 60 frames (1.2 s), the hull gun fires 7 rounds a second for the driver.
        var tracers = new System.Collections.Generic.HashSet<BasicTracer>();
        Input.Press(KeyCode.Mouse1);
        for (int frame = 0; frame < 60; frame++)
        {
            Engine.Step();
            // A tracer can exist over several frames, so the set counts each one once. Seven a
            // second over 1.2 s gives 8.4, hence 7 or 8 tracers.
            tracers.UnionWith(Engine.SceneComponents<BasicTracer>().Where(t => t.getDamageSource() == player));
        }
        Input.Release(KeyCode.Mouse1);
        Assert.InRange(tracers.Count, 7, 8);
        Assert.All(tracers, t => Assert.Equal(20f, t.getDamage()));
    }

    [Fact]
    public void ARocketThatStrikesTwoCratesAtOnceExplodesOnce()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        vThirdPersonController near = MatchTests.Soldier(0, new Vector3(43f, 0f, 18f), Vector3.forward);
        for (int side = -1; side <= 1; side += 2)
        {
            GameObject crate = new GameObject("Crate");
            // The two crates stand 1 m apart at x 39.5 and 40.5, so the rocket flying along x = 40
            // meets both at once.
            crate.transform.position = new Vector3(40f + side * 0.5f, 1f, 20.5f);
            crate.AddComponent<BoxCollider>();
        }
        Run("frames 2");
        GameObject rocket = UnityEngine.Object.Instantiate(Vehicles.Rocket(), new Vector3(40f, 1f, 12f), Quaternion.LookRotation(Vector3.forward));
        rocket.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 50f);
        Run("wait 0.4");
        Assert.True(rocket == null);
        // One blast, about 3.7 m from the soldier, takes about three quarters of its 120 damage.
        Assert.InRange(near.currentHealth, near.originalHealth - 120f * (10f - 3.5f) / 10f, near.originalHealth - 120f * (10f - 3.9f) / 10f);
    }

    [Fact]
    public void AnExplosionSparesTheDriversOwnTankWithoutFriendlyFireButStillHurtsTheEnemyTankBesideIt()
    {
        vThirdPersonController player = DeployOnRiverside();
        BasicVehicle ownTank = Vehicle(0, "Tank"), enemyTank = Vehicle(1, "Tank");
        player.transform.position = ownTank.transform.position + new Vector3(-4f, -0.8f, 0f);
        Run("frames 2", "key E");
        Assert.Same(player, ownTank.driver);
        player.friendlyFire = false;
        // The enemy tank stands 6 m from the driven tank, and the blast goes halfway between them,
        // 3 m from each.
        enemyTank.transform.root.position = ownTank.transform.root.position + new Vector3(6f, 0f, 0f);
        GameObject blast = new GameObject("Blast");
        blast.transform.position = ownTank.transform.position + new Vector3(3f, 0f, 0f);
        Run("frames 2");
        // The player is the blast's source, so with friendly fire off its own tank keeps 1000
        // while the enemy tank loses some durability.
        BasicExplosion.Explode(blast, 0f, 400f, 10f, player, Vector3.zero);
        Assert.Equal(1000f, ownTank.dcs.durability);
        Assert.True(enemyTank.dcs.durability < 1000f);
    }

    [Fact]
    public void TankCrewBotsTakeTheFreeVehiclesAtTheirBaseAndDriveOff()
    {
        MatchTests.Battle(MatchScene.Riverside, 9, 0);
        BotContainerController match = Engine.SceneComponents<BotContainerController>().Single();
        // Two of team 0's bots are tank crew. Within 10 s both must be mounted and hidden, and
        // within 3 more seconds the tank must have moved over 10 m.
        Assert.Equal(2, match.team0Bots.Count(b => b.GetComponent<BasicBotController>().tanker));
        BasicVehicle tank = Vehicle(0, "Tank"), artillery = Vehicle(0, "Artillery");
        Vector3 start = tank.transform.position;
        Assert.True(RunUntil(() => tank.driver != null && artillery.driver != null, 10f));
        Assert.All(new[] { tank.driver, artillery.driver }, crew => Assert.True(crew.GetComponent<BasicBotController>().tanker && !crew.gameObject.activeSelf));
        Run("wait 3");
        Assert.True(Vector3.Distance(start, tank.transform.position) > 10f);
    }

    [Fact]
    public void AntiTankSoldiersPlayerAndBotFireRocketsThatDamageAnEnemyTank()
    {
        MatchTests.Battle(MatchScene.Riverside, 9, 0);
        BotContainerController match = Engine.SceneComponents<BotContainerController>().Single();
        // The respawn screen shows the launcher by its rocket's damage to tanks.
        string shown = Run("click Anti-Tank", "show");
        Assert.Contains("Primary: Rocket Launcher", shown);
        Assert.Contains("Damage: 800", shown);
        Run("click West Village", "click DeployButton", "wait 1.2");
        vThirdPersonController player = match.player;
        BasicVehicle tank = Vehicle(1, "Tank");
        Transform view = Camera.main.transform;
        Vector3 ahead = new Vector3(view.forward.x, 0f, view.forward.z).normalized;
        // The tank is set 8 m ahead of the camera on flat ground so the rocket fired straight on
        // hits it. Its durability must end between 200 and 800.
        tank.transform.root.position = new Vector3(view.position.x, 0f, view.position.z) + ahead * 8f;
        Run("frames 1", "key Mouse0", "wait 0.5");
        Assert.Same(player, tank.dcs.damageSource);
        Assert.InRange(tank.dcs.durability, 200f, 800f);

        // With an enemy at the controls, the anti-tank bots around take it on.
        vThirdPersonController driver = EnemySoldier(tank.transform.position);
        driver.GetComponent<BasicBotStats>().gameMode = match.gameMode;
        Run("frames 1");
        Assert.True(tank.EnterVehicle(driver, null, KeyCode.E));
        // Once an enemy drives the tank, a bot rocketeer must become its latest damage source
        // within 5 s.
        Assert.True(RunUntil(() => tank.dcs.damageSource != player, 5f));
        Assert.True(tank.dcs.damageSource.isBot && tank.dcs.damageSource.GetComponent<BasicBotController>().isRocketeer);
    }

    [Fact]
    public void ASimpleCameraStartingTiltedDownKeepsItsTilt()
    {
        Engine.LoadScene(TankBattleScene.TrackDemo);
        Transform pivot = GameObject.Find("Camera_Pivot").transform;
        // A copy of the pivot rolled to −10° must keep that roll after a frame instead of being
        // levelled.
        Transform tilted = UnityEngine.Object.Instantiate(pivot.gameObject, pivot.position, Quaternion.Euler(0f, 0f, -10f)).transform;
        Run("frames 1");
        Assert.Equal(-10f, Mathf.DeltaAngle(0f, tilted.eulerAngles.z), 3);
    }

    [Fact]
    public void TheTrackDemosSimpleCameraOrbitsAndZoomsWithTheMouseWithinItsLimits()
    {
        Engine.LoadScene(TankBattleScene.TrackDemo);
        Transform pivot = GameObject.Find("Camera_Pivot").transform, cam = pivot.GetChild(0);
        Run("mouse 2 0", "scroll 0.1");
        // A mouse x of 2 turns the pivot by 2 × 360 × 0.02 = 14.4° about y.
        Assert.Equal(2f * 360f * 0.02f, pivot.eulerAngles.y, 3);
        Assert.Equal(13f, cam.localPosition.x, 3);
        // The camera tilts up to straight above the hull and zooms out to 50 and in to 5 at most.
        Run("mouse 0 -50", "scroll -10");
        Assert.True(Vector3.Distance(pivot.position + Vector3.up * 50f, cam.position) < 0.01f);
        Run("scroll 10");
        Assert.Equal(5f, cam.localPosition.x);
        // Shift frees the cursor, and the mouse no longer turns the camera.
        Run("key LeftShift", "mouse 2 0");
        Assert.True(Vector3.Distance(pivot.position + Vector3.up * 5f, cam.position) < 0.01f);
    }
}
