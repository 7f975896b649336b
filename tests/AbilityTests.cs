/*
 * Drives special abilities through Riverside battles. Each test builds soldiers from a team's
 * prefabs at chosen spots and sets each one up either as the keyboard-driven player or as a bot
 * pushed to use its ability at once. The engine is then stepped until the ability's effect appears
 * and acts: an aircraft, shells, a supply pickup or sandbags. Soldier and ReadyBot are the shared
 * setup, and ReadyBot needs both soldiers to exist already because it wires one in as the other's
 * target. Results are read from scene objects counted by clone name, and from the victim's health
 * and damageSource, which the tests expect to name the soldier who called the ability.
 */
using System.Linq;
using Invector.CharacterController;
using UnityEngine;
using Xunit;

public class AbilityTests : Game
{
    /// <summary>
    /// Single throws unless the loaded scene holds exactly one match controller, so every helper
    /// here needs a battle loaded first.
    /// </summary>
    static BotContainerController Match
    {
        get { return Engine.SceneComponents<BotContainerController>().Single(); }
    }

    /// <summary>A soldier of that class of the team at that index, its bot brain off unless asked for.</summary>
    static vThirdPersonController Soldier(int team, string className, Vector3 position, Vector3 facing, bool brain = false)
    {
        // The team is picked by index into the match's prefab wrappers and the class by exact
        // prefab name; First throws if that team has no prefab of that name.
        BasicTeamPrefab prefabs = Match.allTeamWrappers.allTeamPrefabs[team];
        // The rotation comes from LookRotation of the facing, so an enemy given Vector3.back turns
        // toward soldiers placed before it at lower z.
        GameObject soldier = Object.Instantiate(prefabs.teamPrefabs.First(p => p.name == className), position, Quaternion.LookRotation(facing));
        // With brain false the bot controller is disabled, so the soldier acts only when a test
        // makes it act.
        soldier.GetComponent<BasicBotController>().enabled = brain;
        // Counted by the match when it dies, as the match's own soldiers are.
        soldier.GetComponent<BasicBotStats>().gameMode = Match.gameMode;
        return soldier.GetComponent<vThirdPersonController>();
    }

    /// <summary>A bot that sees the enemy and uses its ability at its next thought.</summary>
    static void ReadyBot(vThirdPersonController bot, vThirdPersonController enemy)
    {
        // Meant for a soldier made with brain true: the bot is handed the match as its container
        // and the enemy as an added target.
        BasicBotController brain = bot.GetComponent<BasicBotController>();
        brain.container = Match;
        brain.targets.Add(enemy.gameObject);
        brain.specialAbilityRandomChance = 0;
        // Out of ammo, so that only the ability can hurt the enemy.
        bot.basicShoot.currentAmmo = bot.basicShoot.ammoReserve = 0;
        Engine.Step();
        // The timer is zeroed only after one frame has run, so the value the bot holds at its next
        // thought is this zero, whatever its first frame set.
        bot.timeToNextSpecialAbility = 0f;
    }

    static int Count(string name)
    {
        // Instantiate gives each copy a (Clone) suffix, so this counts spawned copies of a prefab
        // and never an object placed in the scene under the bare name.
        return Engine.SceneObjects().Count(go => go.name == name + "(Clone)");
    }

    [Fact]
    public void ThePlayerCallsTheClassAbilityWithItsKeyAndIsRefusedUntilItsDelayRunsOut()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        // Clicking the Officer class shows its ability in the loadout text before the player
        // deploys.
        Assert.Contains("Loadout/SpecialAbility: Special Ability: Bombing Run", Run("wait 1.2", "click Officer", "show"));
        Run("click West Village", "click DeployButton", "wait 2");
        // The deployed player is the one soldier whose vThirdPersonInput is enabled; Single fails
        // if there is none or more than one.
        vThirdPersonController player = Engine.SceneComponents<vThirdPersonInput>().Single(i => i.enabled).GetComponent<vThirdPersonController>();
        // The enemy is placed 10 units straight ahead of the player and turned to face him, so an
        // indicator aimed along the view lands near it.
        vThirdPersonController enemy = Soldier(1, "Rifleman", player.transform.position + player.transform.forward * 10f, Vector3.back);
        // Q calls the ability, and one frame lets the indicator and the bomber be created.
        Run("key Q", "frames 1");
        GameObject indicator = GameObject.Find("AbilityIndicator(Clone)");
        AirplaneBombingRun bomber = Engine.SceneComponents<AirplaneBombingRun>().Single();
        // Aimed where the camera looks, on the ground ahead; the plane comes in level from far off.
        Assert.Equal(indicator.transform.position, bomber.target);
        Assert.True(Vector3.Distance(indicator.transform.position, enemy.transform.position) < 2f);
        // The plane starts more than 900 units from its target and exactly 40 above it, to three
        // decimal places.
        Assert.True(Vector3.Distance(bomber.transform.position, bomber.target) > 900f);
        Assert.Equal(40f, bomber.transform.position.y - bomber.target.y, 3);

        // Six seconds later a second Q is refused: there is still a single bomber, and the HUD
        // icon shows 10%.
        Run("wait 6", "key Q", "frames 1");
        Assert.Single(Engine.SceneComponents<AirplaneBombingRun>());
        Assert.Contains("PlayerHUD/SpecialAbilityIcon: [BOMBING_RUNIcon 10%]", Run("show"));
        // Within 20 seconds the bombs kill the enemy, and the kill is put down to the player.
        Assert.True(MatchTests.RunUntil(() => enemy.isDead, 20f));
        Assert.Equal(player, enemy.damageSource);
    }

    [Theory]
    [InlineData(1, "V2Rocket")]
    [InlineData(2, "StrafingPlane")]
    [InlineData(3, "SuicidePlane")]
    public void ABotsAirStrikeFliesInOnItsEnemyAndHurtsItForTheBot(int team, string aircraft)
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        // The officer stands 18 units short of its enemy along z, with its brain on, so the strike
        // comes from the bot's own thought.
        vThirdPersonController officer = Soldier(team, "Officer", new Vector3(40f, 0f, 20f), Vector3.forward, true);
        // The enemy is on the other parity: 1 - team % 2 gives 0, 1 and 0 for teams 1, 2 and 3.
        vThirdPersonController enemy = Soldier(1 - team % 2, "Rifleman", new Vector3(40f, 0f, 38f), Vector3.back);
        ReadyBot(officer, enemy);
        // Waits up to 10 seconds for exactly one copy of the aircraft.
        Assert.True(MatchTests.RunUntil(() => Count(aircraft) == 1, 10f));
        GameObject flying = GameObject.Find(aircraft + "(Clone)");
        // It appears more than 300 units from the enemy, so it has to fly in.
        Assert.True(Vector3.Distance(flying.transform.position, enemy.transform.position) > 300f);
        // It flies along its nose all the way, wherever the nose turns (a frame's turn behind it at most).
        bool alongItsNose = true;
        Assert.True(MatchTests.RunUntil(() =>
        {
            // Checked on every frame while the aircraft still exists and has a Rigidbody. The flag
            // stays true only if velocity and nose never part by 2 degrees or more.
            if (flying != null && flying.GetComponent<Rigidbody>() is Rigidbody body) alongItsNose &= Vector3.Angle(body.velocity, flying.transform.forward) < 2f;
            // The wait ends on the first damage, not on a kill.
            return enemy.currentHealth < enemy.originalHealth;
        }, 30f));
        Assert.True(alongItsNose);
        Assert.Equal(officer, enemy.damageSource);
    }

    [Fact]
    public void AMortarStrikeDropsShellsAroundThePointOverTimeForTheBotThatCalledIt()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        vThirdPersonController mortarman = Soldier(0, "Mortarman", new Vector3(40f, 0f, 20f), Vector3.forward, true);
        vThirdPersonController enemy = Soldier(1, "Rifleman", new Vector3(40f, 0f, 38f), Vector3.back);
        ReadyBot(mortarman, enemy);
        // Waits for the strike object, then checks that it sits exactly 100 units above the
        // indicator's point.
        Assert.True(MatchTests.RunUntil(() => Count("MortarStrike") == 1, 10f));
        Vector3 aimed = GameObject.Find("AbilityIndicator(Clone)").transform.position;
        Assert.Equal(aimed + Vector3.up * 100f, GameObject.Find("MortarStrike(Clone)").transform.position);
        // Shells are keyed by ground position with y dropped, so a shell falling straight down is
        // counted once over all the frames it lives, and a time is noted only when a new shell is
        // first seen.
        System.Collections.Generic.HashSet<Vector3> shells = new System.Collections.Generic.HashSet<Vector3>();
        System.Collections.Generic.HashSet<float> times = new System.Collections.Generic.HashSet<float>();
        MatchTests.RunUntil(() =>
        {
            foreach (BasicArtilleryShell shell in Engine.SceneComponents<BasicArtilleryShell>())
            {
                if (shells.Add(new Vector3(shell.transform.position.x, 0f, shell.transform.position.z))) times.Add(Time.time);
            }
            // Stops once nine distinct shells have been seen and none is left; the result of the
            // 20-second wait is not asserted, and the checks below catch a timeout.
            return shells.Count == 9 && !Engine.SceneComponents<BasicArtilleryShell>().Any();
        }, 20f);
        // Nine shells, each within its gun's reach of the point, over several seconds.
        Assert.Equal(9, shells.Count);
        // The first and last new shells are more than 2 seconds apart, so the shells are spread
        // over time rather than dropped together.
        Assert.True(times.Max() - times.Min() > 2f);
        // The bound works out to 10 + 12 = 22 units from the aimed point on the ground plane.
        Assert.All(shells, p => Assert.True(Vector3.Distance(p, new Vector3(aimed.x, 0f, aimed.z)) < 10f + 8f * 1.5f));
        Assert.True(enemy.currentHealth < enemy.originalHealth);
        Assert.Equal(mortarman, enemy.damageSource);
    }

    [Fact]
    public void AnEffectOnlyShellsExplosionIsClearedAwayAfterItsThreeSeconds()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        // The burst prefab is given a ParticleSystem because Artillery's explosion field takes
        // one.
        GameObject burst = Engine.Prefab("ShellBurst");
        burst.AddComponent<ParticleSystem>();
        // A bare shell 5 units up, with a collider and Artillery, so it explodes without any gun
        // having fired it.
        GameObject shell = new GameObject("Shell");
        shell.transform.position = new Vector3(40f, 5f, 20f);
        shell.AddComponent<CapsuleCollider>();
        shell.AddComponent<Artillery>().explosion = burst.GetComponent<ParticleSystem>();
        // At least one burst copy must appear within 3 seconds and none may remain 3.5 seconds
        // later; the extra half second is margin over the burst's three-second life.
        Assert.True(MatchTests.RunUntil(() => Count("ShellBurst") > 0, 3f));
        Run("wait 3.5");
        Assert.Equal(0, Count("ShellBurst"));
    }

    /// <summary>Steps the soldier into the spot and lets the physics see it there.</summary>
    static void StepInto(vThirdPersonController soldier, Vector3 spot)
    {
        // y is forced to 0 so the soldier stands on the ground under a pickup that floats above
        // it, and three frames give the physics time to report the overlap.
        soldier.transform.position = new Vector3(spot.x, 0f, spot.z);
        Engine.Run(3);
    }

    [Fact]
    public void SuppliesGiveHealthAndAmmoOnlyToSoldiersWhoLackThem()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        vThirdPersonController medic = Soldier(0, "Medic", new Vector3(40f, 0f, 20f), Vector3.forward);
        vThirdPersonController support = Soldier(0, "Support", new Vector3(50f, 0f, 20f), Vector3.forward);
        vThirdPersonController rifleman = Soldier(0, "Rifleman", new Vector3(40f, 0f, 30f), Vector3.forward);
        vThirdPersonController hurt = Soldier(0, "Sniper", new Vector3(45f, 0f, 30f), Vector3.forward);
        // One frame runs so the new soldiers are set up before their abilities are reset and used.
        Engine.Step();
        // Only the three callers are reset so that each can use its ability at once; the sniper is
        // there only to be hurt.
        foreach (vThirdPersonController soldier in new[] { medic, support, rifleman }) soldier.ResetSpecialAbility();
        // With 80 damage taken, the 95 asserted below fits a full health of 100: 100 - 80 = 20,
        // plus 75.
        rifleman.TakeDamage(80f, null);
        hurt.TakeDamage(60f, null);
        rifleman.basicShoot.currentAmmo = rifleman.basicShoot.ammoReserve = 0;
        medic.SpecialAbility(medic.gameObject);
        support.SpecialAbility(support.gameObject);
        rifleman.SpecialAbility(rifleman.gameObject);
        // First aid heals three quarters of full health at once, up to full health.
        Assert.Equal(95f, rifleman.currentHealth, 3);
        // 0.7 seconds lets the medkit and the ammo box appear while they are still too new to be
        // picked up.
        Engine.RunSeconds(0.7f);
        GameObject medkit = GameObject.Find("Medkit(Clone)");
        GameObject ammoBox = GameObject.Find("AmmoBox(Clone)");
        // The medkit lies one unit ahead of the medic, along the +z he faces, and 0.9 units up.
        Assert.True(Vector3.Distance(medic.transform.position + Vector3.forward + Vector3.up * 0.9f, medkit.transform.position) < 0.01f);

        // Picked up only after a second, and left in place by a soldier at full health.
        StepInto(hurt, medkit.transform.position);
        // Health is still 30 because less than a second has passed since the kit appeared, so
        // stepping on it does nothing.
        Assert.Equal(30f, hurt.currentHealth, 3);
        // The sniper moves off to the origin, so the next pickup is a fresh entry after the
        // one-second wait.
        StepInto(hurt, Vector3.zero);
        Engine.RunSeconds(1f);
        StepInto(medic, medkit.transform.position);
        // The medic is at full health and leaves the kit lying.
        Assert.True(medkit != null);
        StepInto(hurt, medkit.transform.position);
        // Now the kit is taken: 30 becomes 80, and the destroyed kit compares equal to null.
        Assert.Equal(80f, hurt.currentHealth, 3);
        Assert.True(medkit == null);

        StepInto(rifleman, ammoBox.transform.position);
        // The ammo box refills the empty rifleman to 8 loaded and 64 in reserve, and is used up.
        Assert.Equal(new[] { 8, 64 }, new[] { rifleman.basicShoot.currentAmmo, rifleman.basicShoot.ammoReserve });
        Assert.True(ammoBox == null);
    }

    [Fact]
    public void AnEngineerBotPutsDownSandbagsThatFallAndAreFrozenWhereTheySettle()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        vThirdPersonController engineer = Soldier(0, "Engineer", new Vector3(40f, 0f, 20f), Vector3.forward, true);
        ReadyBot(engineer, Soldier(1, "Rifleman", new Vector3(40f, 0f, 90f), Vector3.back));
        // The enemy is 70 units away, so only the engineer's own placement is tested.
        Assert.True(MatchTests.RunUntil(() => Count("Sandbags") == 1, 10f));
        Rigidbody bags = GameObject.Find("Sandbags(Clone)").GetComponent<Rigidbody>();
        // The bags are not frozen when they appear, so they can still fall; within 5 seconds they
        // freeze, resting between 0.2 and 0.4 above the ground.
        Assert.NotEqual(RigidbodyConstraints.FreezeAll, bags.constraints);
        Assert.True(MatchTests.RunUntil(() => bags.constraints == RigidbodyConstraints.FreezeAll, 5f));
        Assert.InRange(bags.transform.position.y, 0.2f, 0.4f);
    }

    [Fact]
    public void AMedicBotWalksToAHurtAllyAndPutsAMedkitDownByHim()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        // The hurt ally is 20 units ahead; the enemy 100 units off is added only so that ReadyBot
        // has a target to hand the bot.
        vThirdPersonController medic = Soldier(0, "Medic", new Vector3(40f, 0f, 20f), Vector3.forward, true);
        vThirdPersonController hurt = Soldier(0, "Rifleman", new Vector3(40f, 0f, 40f), Vector3.back);
        hurt.TakeDamage(50f, null);
        ReadyBot(medic, Soldier(1, "Rifleman", new Vector3(40f, 0f, 120f), Vector3.back));
        // Up to 130 seconds is allowed for the walk, and the kit must end within 2.5 units of the
        // hurt rifleman.
        Assert.True(MatchTests.RunUntil(() => Count("Medkit") == 1, 130f));
        Assert.True(Vector3.Distance(GameObject.Find("Medkit(Clone)").transform.position, hurt.transform.position) < 2.5f);
    }

    [Fact]
    public void ASupplyCrateHealsAndResuppliesTheSoldiersAroundItEveryTenSeconds()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        // The crate is one already in the Riverside scene; near stands 2 units from it and far
        // stands 8.
        Vector3 crate = GameObject.Find("SupplyCrate").transform.position;
        vThirdPersonController near = Soldier(0, "Rifleman", crate + new Vector3(2f, 0f, 0f), Vector3.forward);
        vThirdPersonController far = Soldier(0, "Rifleman", crate + new Vector3(8f, 0f, 0f), Vector3.forward);
        Engine.Step();
        // Both riflemen drop from 100 to 30, as far's unchanged 30 below shows, and near also
        // loses its loaded ammo.
        near.TakeDamage(70f, null);
        far.TakeDamage(70f, null);
        near.basicShoot.currentAmmo = 0;
        // The first tick comes within 11 seconds: near gains 25 to reach 55 and gets 8 loaded
        // rounds, while far, 8 units off, stays at 30.
        Assert.True(MatchTests.RunUntil(() => near.currentHealth > 30f, 11f));
        Assert.Equal(new[] { 55f, 30f, 8f }, new[] { near.currentHealth, far.currentHealth, near.basicShoot.currentAmmo });
        // After 9.5 more seconds there is still no second tick, and the next one adds another 25
        // within a further second, to 80, so the ticks are about ten seconds apart.
        Engine.RunSeconds(9.5f);
        Assert.Equal(55f, near.currentHealth);
        Assert.True(MatchTests.RunUntil(() => near.currentHealth > 55f, 1f));
        Assert.Equal(80f, near.currentHealth);
    }

    [Fact]
    public void AnAirStrikeKillsEnemiesInTheOpenForItsCallerButSparesCoverAndFriendsWithoutFriendlyFire()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        // The team-3 caller stands far back at z -60 with no brain, so the strike is set off by
        // calling SpecialAbility directly.
        vThirdPersonController caller = Soldier(3, "Officer", new Vector3(0f, 0f, -60f), Vector3.forward);
        // This soldier stands in the open, 2 units from the target point.
        vThirdPersonController open = Soldier(0, "Rifleman", new Vector3(40f, 0f, 42f), Vector3.back);
        // This soldier stands behind the wall: the target is at z 40 and this soldier at z 56.
        vThirdPersonController covered = Soldier(0, "Rifleman", new Vector3(40f, 0f, 56f), Vector3.back);
        // A team-3 friend stands 6 units from the target with friendlyFire off, and must stay
        // unhurt.
        vThirdPersonController friend = Soldier(3, "Rifleman", new Vector3(34f, 0f, 40f), Vector3.back);
        friend.friendlyFire = false;
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(40f, 3f, 52f);
        // A 12 by 6 by 1 box centred at y 3 spans x 34 to 46, y 0 to 6 and z 51.5 to 52.5,
        // standing between the target and the covered soldier.
        wall.AddComponent<BoxCollider>().size = new Vector3(12f, 6f, 1f);
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(40f, 0f, 40f);
        Engine.Step();
        caller.ResetSpecialAbility();
        // The strike is aimed at a bare object placed on the target point.
        caller.SpecialAbility(target);
        Assert.True(MatchTests.RunUntil(() => open.isDead, 30f));
        Assert.Equal(caller, open.damageSource);
        // The kill is credited to the caller's stats as exactly one.
        Assert.Equal(1, caller.GetComponent<BasicBotStats>().kills);
        Assert.Equal(new[] { covered.originalHealth, friend.originalHealth }, new[] { covered.currentHealth, friend.currentHealth });
    }
}
