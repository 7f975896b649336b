/*
 * Plays Riverside and Airfield matches through the engine's frame loop and checks the match rules.
 * These cover setup from Instant Action, capture and tickets, bot targeting and sniper spots,
 * damage, deaths, respawns, effects and victory. Battle writes the settings to PlayerPrefs and
 * loads a map, and RunUntil steps frames until a condition holds or time runs out. Soldier places
 * a soldier whose brain is off, for tests that need exact positions. Match and Objective search
 * the scene again on every call, so they only work once a scene is loaded. Several tests read
 * private fields by reflection, so renaming those fields breaks them.
 */
using System;
using System.IO;
using System.Linq;
using Invector.CharacterController;
using TMPro;
using UnityEngine;
using Xunit;

public class MatchTests : Game
{
    internal static BotContainerController Match
    {
        // Single throws unless the loaded scene holds exactly one container, so this fails loudly
        // before any map is loaded.
        get { return Engine.SceneComponents<BotContainerController>().Single(); }
    }

    static BasicObjective Objective(string name)
    {
        // Single also throws when two objectives share a name, not only when none matches.
        return Engine.SceneComponents<BasicObjective>().Single(o => o.objectiveName == name);
    }

    /// <summary>The map loads with the battle settings that Instant Action saves.</summary>
    internal static void Battle(string map, int team0Bots, int team1Bots, int team0Tickets = 10, int team1Tickets = 10, int corpses = 0)
    {
        // These keys are written before LoadScene so the scene reads them as it starts; later
        // tests overwrite them, since every PlayerPrefs key carries over between tests.
        PlayerPrefs.SetInt("Team0BotCount", team0Bots);
        PlayerPrefs.SetInt("Team1BotCount", team1Bots);
        PlayerPrefs.SetInt("Team0TicketCount", team0Tickets);
        PlayerPrefs.SetInt("Team1TicketCount", team1Tickets);
        // Both maximums are fixed at 250 for every test; TicketsGainedOnCaptureStopAtTheMaximum
        // relies on this cap.
        PlayerPrefs.SetInt("Team0MaxTicketCount", 250);
        PlayerPrefs.SetInt("Team1MaxTicketCount", 250);
        // corpses is passed straight through; the corpse test uses 1 and then expects a ragdoll at
        // the spot where the bot died.
        PlayerPrefs.SetInt("corpseMultiplier", corpses);
        Engine.LoadScene(map);
        Engine.Step();
    }

    /// <summary>Runs frames until the condition holds or that many seconds of frames have run.</summary>
    internal static bool RunUntil(Func<bool> done, float seconds)
    {
        // Unscaled time ignores Time.timeScale, so the deadline holds even if the game pauses or
        // slows time.
        float end = Time.unscaledTime + seconds;
        while (!done() && Time.unscaledTime < end) Engine.Step();
        // The condition is checked once more after the loop, so a result reached on the last frame
        // before the deadline still counts as true.
        return done();
    }

    /// <summary>A bot's aim jitter as its class prefab sets it.</summary>
    static float PrefabAim(BasicTeamPrefab team, vThirdPersonController bot)
    {
        // Instantiated objects carry a suffix after the prefab's name, so StartsWith matches a bot
        // to its class prefab; First throws if no prefab name is a prefix.
        return team.teamPrefabs.First(p => bot.name.StartsWith(p.name)).GetComponent<BasicBotController>().aimAccuracy;
    }

    /// <summary>A soldier of a team's first class, standing still: its bot brain is switched off before it starts.</summary>
    internal static vThirdPersonController Soldier(int team, Vector3 position, Vector3 facing)
    {
        BasicTeamPrefab prefabs = team == 0 ? Match.team0Prefabs : Match.team1Prefabs;
        GameObject soldier = UnityEngine.Object.Instantiate(prefabs.teamPrefabs[0], position, Quaternion.LookRotation(facing));
        // The component is disabled in the same frame as Instantiate, before Unity calls Start, so
        // the bot logic never runs and the soldier keeps its position and facing.
        soldier.GetComponent<BasicBotController>().enabled = false;
        return soldier.GetComponent<vThirdPersonController>();
    }

    static void Fire(vThirdPersonController shooter, Vector3 at)
    {
        // Pointing the fire spot aims the shot exactly at the target, without going through the
        // soldier's own aiming.
        shooter.basicShoot.firespot.transform.LookAt(at);
        shooter.Shoot();
        // The ten engine frames give the shot time to land before the caller asserts on its
        // result.
        Engine.Run(10);
    }

    [Fact]
    public void DeployingFromInstantActionStartsTheMatchWithItsSettings()
    {
        Engine.LoadScene(MainMenuScene.Name);
        // Each string is a UI script step; the final one-second-plus wait lets the deploy finish
        // and bots spawn before the checks.
        Run("frames 1", "click InstantActionButton", "click Riverside", "set Team0BotCountInput 3", "set Team1BotCountInput 2",
            "set Team0TicketCountInput 50", "set Team0MaxTicketCountInput 100", "set Team1Dropdown Italians",
            "set Team0AccuracySlider 2", "set ReverseTeamsToggle on", "click DeployButton", "wait 1.2");

        BotContainerController match = Match;
        Assert.IsType<ConquestGameMode>(match.gameMode);
        // Team 1 was set to Italians in the menu, and the assertion fixes team 0 as Americans.
        Assert.Equal(new[] { "Americans", "Italians" }, new[] { match.team0Prefabs.teamName, match.team1Prefabs.teamName });
        Assert.Equal(new[] { 3, 2, 50, 100 }, new[] { match.team0Bots.Count, match.team1Bots.Count, match.team0TicketCount, match.team0MaxTicketCount });
        Assert.True(match.gameStarted && match.reverseTeams);
        // With ReverseTeams on, the test expects the team 0 base West Village to be owned by AXIS.
        Assert.Equal(OwnerEnum.Owner.AXIS, Objective("West Village").owner);
        Assert.All(match.team0Bots, bot => Assert.True(bot.gameObject.activeSelf && !bot.isDead));
        Assert.Equal(0, match.deadTeam0);
        // The accuracy slider value 2 gives prefab aim × 10 / 2; a prefab aim of 0.4, for example,
        // becomes 2.0. The last argument compares to 4 decimal places.
        Assert.Equal(PrefabAim(match.team0Prefabs, match.team0Bots[0]) * 10f / 2f, match.team0Bots[0].GetComponent<BasicBotController>().aimAccuracy, 4);
        Assert.True(match.respawnUI.gameObject.activeSelf);
        // The show output lists UI text as path: value, so this pins the ticket counter to
        // current|max.
        Assert.Contains("RespawnScreen/Team0Tickets: 50|100", Run("show"));
    }

    [Fact]
    public void ATeamThatHoldsNoPointAtTheStartKeepsItsBotsWaitingForOne()
    {
        // Riverside as a map whose team 0 base starts unowned.
        var builders = (System.Collections.Generic.Dictionary<string, Action>)typeof(Engine).GetField("sceneBuilders", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Action riverside = builders[MatchScene.Riverside];
        // The new scene builds Riverside and then clears the owner of West Village, so team 0
        // starts holding no point.
        Engine.RegisterScene("NoAlliedBase", () => { riverside(); GameObject.Find("West Village").GetComponent<BasicObjective>().owner = OwnerEnum.Owner.NONE; });
        // The error count is taken before loading, so any error logged while the match starts
        // makes the next assertion fail.
        int errors = Engine.ErrorCount;
        Battle("NoAlliedBase", 2, 2);
        Assert.Equal(errors, Engine.ErrorCount);
        Assert.True(Match.gameStarted);
        // Both team 0 bots stay queued to spawn because their team owns no point, while team 1
        // spawns as usual.
        Assert.Equal(2, Match.team0BotsWaitingToSpawn.Count);
        Assert.All(Match.team1Bots, bot => Assert.True(bot.gameObject.activeSelf && !bot.isDead));
    }

    [Fact]
    public void MoreBotsThanSpawnPointsLeaveTheObjectivesOnTheGround()
    {
        Battle(MatchScene.Riverside, 30, 30);
        // Thirty bots a side exceed the spawn points; every objective is still expected at height
        // 0.
        Assert.All(Engine.SceneComponents<BasicObjective>(), objective => Assert.Equal(0f, objective.transform.position.y));
    }

    [Fact]
    public void CapturePointsGoNeutralThenToTheTeamThatHoldsThemAndGiveItTickets()
    {
        Battle(MatchScene.Riverside, 2, 0);
        BotContainerController match = Match;
        BasicObjective bridge = Objective("Bridge"), east = Objective("East Village");
        Assert.True(RunUntil(() => bridge.owner == OwnerEnum.Owner.ALLIED, 120f));
        // Starting tickets 10 plus 15 for the capture gives 25.
        Assert.Equal(10 + 15, match.team0TicketCount);
        // The wait stops at the first change away from AXIS, which the next lines require to be
        // NONE, the neutral step before capture.
        Assert.True(RunUntil(() => east.owner != OwnerEnum.Owner.AXIS, 120f));
        Assert.Equal(OwnerEnum.Owner.NONE, east.owner);
        Assert.Contains(match.neutralObjectives, o => o == east);
        // Team 1 has no bots, so team 0 ends the game by taking every point; East Village must
        // then be ALLIED.
        Assert.True(RunUntil(() => match.gameOver, 120f));
        Assert.Equal(OwnerEnum.Owner.ALLIED, east.owner);
        Assert.Equal(VictoryType.FLAGSCAPTURED, match.victoryType);
    }

    [Fact]
    public void ABattleBetweenBotsRunsToAVictoryThatTheEndScreenShows()
    {
        Battle(MatchScene.Riverside, 4, 4);
        BotContainerController match = Match;
        bool killFeed = false;
        // The |= latches killFeed, so a kill message seen on any earlier frame still counts after
        // it leaves the ticker; the wait then only needs gameOver as well.
        Assert.True(RunUntil(() => (killFeed |= Ticker.Ticker.LiveItems.Any(i => i.Contains(" KILLED "))) && match.gameOver, 600f));
        string shown = Run("show");
        Assert.Contains("Victorious!", shown);
        Assert.Contains("EndScreen/VictoryType: ", shown);
        int deaths = Engine.SceneComponents<BasicBotStats>().Sum(s => s.deaths);
        // Eight bots take part, so more than 8 deaths in total means at least one bot died, came
        // back and died again.
        Assert.True(deaths > 8, "bots were revived at owned points and fought again");
    }

    [Fact]
    public void BotsGetNamesFromTheNamesFileAndTheirTeamsDifficulty()
    {
        // These multipliers are set before Battle so the match reads them as it starts. Team 0's
        // aggressiveness is 2 and team 1's accuracy is 0.5.
        PlayerPrefs.SetFloat("team1AccuracyMultiplier", 0.5f);
        PlayerPrefs.SetFloat("team0AggressivenessMultiplier", 2f);
        Battle(MatchScene.Airfield, 8, 8);
        BotContainerController match = Match;
        string[] names = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Text", "Names.txt"));
        string[] given = match.team0Bots.Concat(match.team1Bots).Select(b => b.displayName).ToArray();
        Assert.All(given, name => Assert.Contains(name, names));
        // Distinct against the full count shows that no two bots got the same name.
        Assert.Equal(given.Length, given.Distinct().Count());

        BasicBotController team0Bot = match.team0Bots[0].GetComponent<BasicBotController>();
        BasicBotController team1Bot = match.team1Bots[0].GetComponent<BasicBotController>();
        // Team 1's accuracy 0.5 gives prefab aim × 10 / 0.5, twice the factor that the slider
        // value 2 gives in the Instant Action test.
        Assert.Equal(PrefabAim(match.team1Prefabs, match.team1Bots[0]) * 10f / 0.5f, team1Bot.aimAccuracy, 4);
        // Team 0's aggressiveness of 2 gives an AI update delay of 0.5 seconds, against 1 second
        // for team 1.
        Assert.Equal(0.5f, team0Bot.timeDelayForAIUpdate, 4);
        Assert.Equal(1f, team1Bot.timeDelayForAIUpdate, 4);
        Engine.RunSeconds(3f);
        // With no player on the field every bot is far from it and thinks at the low rate.
        Assert.Equal(AI_TICK_RATE.LOW, typeof(BasicBotController).GetField("aiTickRate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(team0Bot));
    }

    [Fact]
    public void BotsHeadForAnObjectiveSpotAnEnemyAndShootIt()
    {
        Battle(MatchScene.Riverside, 1, 1);
        BasicBotController bot = Match.team0Bots[0].GetComponent<BasicBotController>();
        vThirdPersonController enemy = Match.team1Bots[0];
        Vector3 start = bot.transform.position;
        // Ten seconds is the limit for the bot to choose an objective, and the chosen target must
        // sit under a BasicObjective.
        Assert.True(RunUntil(() => bot.objectiveTarget != null, 10f));
        Assert.NotNull(bot.objectiveTarget.GetComponentInParent<BasicObjective>());
        // The attack target is the enemy's spine transform, not the soldier itself.
        Assert.True(RunUntil(() => bot.attackTarget == enemy.spine, 120f));
        // The bot must have moved more than 10 units from its spawn by the time it has spotted the
        // enemy.
        Assert.True(Vector3.Distance(start, bot.transform.position) > 10f);
        // Either a hit or a death passes, since one burst may already kill.
        Assert.True(RunUntil(() => enemy.currentHealth < enemy.originalHealth || enemy.isDead, 30f));
    }

    [Fact]
    public void ABotDropsAnEnemySoldierThatDiedAsItsTarget()
    {
        Battle(MatchScene.Riverside, 1, 1);
        BasicBotController bot = Match.team0Bots[0].GetComponent<BasicBotController>();
        vThirdPersonController enemy = Match.team1Bots[0];
        Assert.True(RunUntil(() => bot.attackTarget == enemy.spine, 120f));
        // Damage equal to current health kills the enemy outright; the source is null, so no
        // killer is credited.
        enemy.TakeDamage(enemy.currentHealth, null);
        Assert.True(enemy.isDead);
        Assert.True(RunUntil(() => bot.attackTarget == null, 5f));
    }

    [Fact]
    public void SniperBotsTakeAFreeSpotOfTheirTeamAndCrouchThere()
    {
        // Sixteen team 0 bots is enough to include a sniper class, while team 1 is left empty so
        // nothing interrupts the sniper.
        Battle(MatchScene.Riverside, 16, 0);
        SniperBotController sniper = SniperAtTheBase();
        SniperSpot[] spots = Engine.SceneComponents<SniperSpot>().Where(s => s.team == 0).ToArray();
        Assert.True(RunUntil(() => sniper.GetComponent<vThirdPersonController>().isCrouching, 120f));
        // Being crouched within 3 units of one of team 0's spots counts as having taken that spot.
        Assert.Contains(spots, spot => Vector3.Distance(spot.transform.position, sniper.transform.position) < 3f);
    }

    /// <summary>A soldier of team 0's sniper class joins at the team's base.</summary>
    static SniperBotController SniperAtTheBase()
    {
        // Find returns null if team 0 has no prefab with a SniperBotController, and the
        // Instantiate call then fails.
        GameObject prefab = Match.team0Prefabs.teamPrefabs.Find(p => p.GetComponent<SniperBotController>() != null);
        SniperBotController sniper = UnityEngine.Object.Instantiate(prefab, Objective("West Village").transform.position, Quaternion.identity, Match.transform).GetComponent<SniperBotController>();
        // The container is set right after Instantiate, in the same frame, before the sniper's
        // first update.
        sniper.container = Match;
        return sniper;
    }

    [Fact]
    public void ASniperBotHoldsItsSpotOnceForHalfAMinuteToAMinuteBeforeMovingOn()
    {
        // With no other bots in the match, the lone sniper's spot changes are the only thing
        // driving movingToSniperSpot.
        Battle(MatchScene.Riverside, 0, 0);
        SniperBotController sniper = SniperAtTheBase();
        Assert.True(RunUntil(() => sniper.GetComponent<vThirdPersonController>().isCrouching, 120f));
        System.Reflection.FieldInfo moving = typeof(SniperBotController).GetField("movingToSniperSpot", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        // Each time the hold ends, the bot picks a spot again; one hold lasts 30 to 60 seconds.
        int picks = 0;
        bool travelling = true;
        RunUntil(() =>
        {
            // A pick counts on each frame where movingToSniperSpot goes from true to false.
            // travelling starts true, and the sniper is already at its spot, so the first frame
            // counts 1.
            if (travelling && !(bool)moving.GetValue(sniper)) picks++;
            travelling = (bool)moving.GetValue(sniper);
            return false;
        }, 62f);
        // A second arrival inside the 62 seconds would make picks 2, so the hold must not end and
        // finish a new trip that soon.
        Assert.Equal(1, picks);
    }

    [Fact]
    public void ABulletHitsASoldierForTheShootersDamageAndASurfaceForItsEffect()
    {
        Battle(MatchScene.Riverside, 0, 0);
        // The two soldiers stand 10 units apart on z, facing each other, and neither bot brain
        // runs.
        vThirdPersonController shooter = Soldier(0, new Vector3(40f, 0f, 20f), Vector3.forward);
        vThirdPersonController enemy = Soldier(1, new Vector3(40f, 0f, 30f), Vector3.back);
        Engine.Step();
        Fire(shooter, enemy.spine.transform.position);
        // Health must drop by exactly the shooter's weapon damage, to 3 decimal places, and the
        // shooter is recorded as the source.
        Assert.Equal(enemy.originalHealth - shooter.basicShoot.damage, enemy.currentHealth, 3);
        Assert.Equal(shooter, enemy.damageSource);

        GameObject wall = new GameObject("Wall");
        wall.tag = "Metal";
        wall.transform.position = new Vector3(40f, 1f, 25f);
        // The box is 1 deep and centred at z = 25, so its near face is at z = 24.5. A shot from z
        // = 20 aimed at z = 25 strikes that face at about (40, 1.2, 24.5).
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
        Engine.RunSeconds(2f);
        Fire(shooter, new Vector3(40f, 1.2f, 25f));
        // The Metal tag on the wall selects the effect; a METALParticles object must be active
        // within 1 unit of the hit point.
        Assert.Contains(Engine.SceneObjects(), go => go.name.StartsWith("METALParticles") && go.activeInHierarchy
            && Vector3.Distance(go.transform.position, new Vector3(40f, 1.2f, 24.5f)) < 1f);
    }

    [Fact]
    public void APooledEffectTakesTheScaleOfEachRequestOnItsOwnSize()
    {
        Battle(MatchScene.Riverside, 0, 0);
        GameObject pool = new GameObject("Pool");
        ParticleEffectWrapperList list = pool.AddComponent<ParticleEffectWrapperList>();
        foreach (EffectType type in new[] { EffectType.BLOOD, EffectType.METAL })
        {
            // A short burst with a longer glow under it; only the first is pooled with the helper.
            GameObject effect = Engine.Prefab(type + "Burst");
            var burst = effect.AddComponent<ParticleSystem>().main;
            burst.duration = 0.5f;
            GameObject glow = Engine.Prefab("Glow");
            glow.transform.SetParent(effect.transform, false);
            var lasting = glow.AddComponent<ParticleSystem>().main;
            lasting.duration = 2f;
            ParticleEffectWrapper wrapper = new GameObject(type + "Effect").AddComponent<ParticleEffectWrapper>();
            wrapper.effectType = type;
            wrapper.effect = effect;
            wrapper.instanceCount = 1;
            // Only the blood wrapper uses the particle helper, so the two loops cover the pooled
            // effect with and without it.
            wrapper.particleHelper = type == EffectType.BLOOD;
            list.particleEffectWrapperList.Add(wrapper);
        }
        BasicProjectileImpact effects = pool.AddComponent<BasicProjectileImpact>();
        effects.particleEffectWrappers = list;
        Engine.Step();
        foreach (EffectType type in new[] { EffectType.BLOOD, EffectType.METAL })
        {
            // The first request at scale 2 sets a size, so the next request shows whether scales
            // stack. It must read 3, not 6. A request with no scale must then read 1, the effect's
            // own size.
            effects.GetEffect(type, Vector3.zero, Quaternion.identity, 2f);
            Assert.Equal(3f, effects.GetEffect(type, Vector3.zero, Quaternion.identity, 3f).transform.localScale.x, 3);
            Assert.Equal(1f, effects.GetEffect(type, Vector3.zero, Quaternion.identity).transform.localScale.x, 3);
        }
    }

    [Fact]
    public void TheDebrisEffectsSoundKeepsItsPitchNearItsOwnHoweverOftenItPlays()
    {
        Battle(MatchScene.Riverside, 0, 0);
        PlayOneShotOnAwake sound = Engine.SceneComponents<PlayOneShotOnAwake>().First();
        // A hundred plays give any drift in pitch that builds up play after play room to leave the
        // range.
        for (int play = 0; play < 100; play++)
        {
            sound.PlaySource();
            // The pitch must stay within 0.3 of 1 on every play.
            Assert.InRange(sound.source.pitch, 0.7f, 1.3f);
        }
    }

    /// <summary>
    /// Cases: an enemy is hurt; a teammate with friendly fire on is hurt; a teammate with it off is
    /// not; an enemy protected for 5 more seconds is not.
    /// </summary>
    [Theory]
    [InlineData(1, true, 0f, true)]
    [InlineData(0, true, 0f, true)]
    [InlineData(0, false, 0f, false)]
    [InlineData(1, true, 5f, false)]
    public void DamageFollowsTheTeamFriendlyFireAndSpawnProtectionRules(int victimTeam, bool friendlyFire, float protection, bool hurt)
    {
        Battle(MatchScene.Riverside, 0, 0);
        vThirdPersonController shooter = Soldier(0, new Vector3(40f, 0f, 20f), Vector3.forward);
        vThirdPersonController victim = Soldier(victimTeam, new Vector3(45f, 0f, 20f), Vector3.forward);
        victim.friendlyFire = friendlyFire;
        // A protection of 0 sets the hurt time to now, which does not block the hit in the test's
        // cases; 5 seconds places it in the future.
        victim.nextTimeToHurt = Time.time + protection;
        victim.TakeDamage(30f, shooter);
        Assert.Equal(hurt ? victim.originalHealth - 30f : victim.originalHealth, victim.currentHealth);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ABotSeesAnEnemyOnlyWithNothingInBetween(bool wall)
    {
        Battle(MatchScene.Riverside, 0, 0);
        // Both soldiers stand 15 units apart on z. The wall is centred at z = 27, between them,
        // and spans heights 0 to 4 and x 37 to 43, covering the line of sight.
        vThirdPersonController watcher = Soldier(0, new Vector3(40f, 0f, 20f), Vector3.forward);
        vThirdPersonController enemy = Soldier(1, new Vector3(40f, 0f, 35f), Vector3.back);
        if (wall)
        {
            GameObject block = new GameObject("Wall");
            block.transform.position = new Vector3(40f, 2f, 27f);
            block.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 1f);
        }
        BasicBotController brain = watcher.GetComponent<BasicBotController>();
        // The brain is switched on by hand only after the container and the target are set, so its
        // first update already has both.
        brain.container = Match;
        brain.targets.Add(enemy.gameObject);
        brain.enabled = true;
        // The result of RunUntil is not asserted; with the wall the wait runs the full 10 seconds
        // and the target must still be null.
        RunUntil(() => brain.attackTarget != null, 10f);
        Assert.Equal(wall ? null : enemy.spine, brain.attackTarget);
    }

    [Fact]
    public void ASoldierAtZeroHealthDiesLeavesACorpseAndIsCounted()
    {
        Battle(MatchScene.Riverside, 2, 2, corpses: 1);
        // One second passes first so the bots have spawned before one is killed.
        Engine.RunSeconds(1f);
        BotContainerController match = Match;
        vThirdPersonController killer = match.team0Bots[0], victim = match.team1Bots[0];
        Vector3 where = victim.transform.position;
        victim.TakeDamage(victim.originalHealth, killer);
        Engine.Step();
        Assert.True(victim.isDead);
        // The kill takes one of team 1's 10 starting tickets, leaving 9, and the dead count goes
        // to 1.
        Assert.Equal(9, match.team1TicketCount);
        Assert.Equal(1, match.deadTeam1);
        Assert.Equal(new[] { 1, 1 }, new[] { killer.GetComponent<BasicBotStats>().kills, victim.GetComponent<BasicBotStats>().deaths });
        Assert.Contains(killer.displayName + " KILLED " + victim.displayName, Ticker.Ticker.LiveItems);
        // With corpse multiplier 1 a Team 1 Ragdoll must appear within 0.1 units of where the
        // victim died.
        Assert.Contains(Engine.SceneObjects(), go => go.name == "Team 1 Ragdoll" && go.activeSelf && Vector3.Distance(go.transform.position, where) < 0.1f);
        Assert.Contains(victim.displayName, match.gameMode.GetScoreBoardPrimitiveContainer().names);
        // The bot is expected back within 30 seconds on the next respawn wave.
        Assert.True(RunUntil(() => !victim.isDead, 30f), "the next wave revives the bot");
    }

    [Fact]
    public void RespawnWavesLeaveTheSpawnPointsWhereTheMapPutsThem()
    {
        Battle(MatchScene.Riverside, 2, 2);
        // A delegate so that the positions can be read both before and after the respawn.
        Func<Vector3[]> spawns = () => Engine.SceneComponents<BasicObjective>().SelectMany(o => o.spawnPoints).Select(s => s.transform.position).ToArray();
        Vector3[] placed = spawns();
        Match.team0Bots[0].TakeDamage(1000f, null);
        Assert.True(RunUntil(() => !Match.team0Bots[0].isDead, 30f));
        // Assert.Equal on the arrays demands the same spawn positions in the same order after the
        // wave.
        Assert.Equal(placed, spawns());
    }

    [Fact]
    public void TicketsGainedOnCaptureStopAtTheMaximum()
    {
        Battle(MatchScene.Riverside, 0, 0, 245, 245);
        ((ConquestGameMode)Match.gameMode).AdjustTicketCount(15, OwnerEnum.Owner.ALLIED);
        Assert.Equal(new[] { 250, 245 }, new[] { Match.team0TicketCount, Match.team1TicketCount });
    }

    [Fact]
    public void AHeldPointChangesOwnerOnlyAtFullProgressAndTiesHoldIt()
    {
        Battle(MatchScene.Riverside, 0, 0);
        BasicObjective west = Objective("West Village");
        // Setting the counts directly stands in for soldiers in the zone; a 1-to-1 tie must keep
        // ALLIED ownership for 20 seconds.
        west.team0Count = 1;
        west.team1Count = 1;
        Engine.RunSeconds(20f);
        Assert.Equal(OwnerEnum.Owner.ALLIED, west.owner);
        // Team 1 now holds alone. The owner is still ALLIED at 10 s and NONE by 14 s, so
        // neutralizing takes between 10 and 14 seconds.
        west.team0Count = 0;
        Engine.RunSeconds(10f);
        Assert.Equal(OwnerEnum.Owner.ALLIED, west.owner);
        Engine.RunSeconds(4f);
        Assert.Equal(OwnerEnum.Owner.NONE, west.owner);
        Engine.RunSeconds(26f);
        Assert.Equal(OwnerEnum.Owner.NONE, west.owner);
        // From neutral, the point stays NONE at 40 s in total and is AXIS by 52 s, so capturing
        // takes longer than neutralizing.
        Engine.RunSeconds(12f);
        Assert.Equal(OwnerEnum.Owner.AXIS, west.owner);
    }

    [Fact]
    public void APlayerWhoDiesInAPointThatAnotherPlayerLeftIsCountedOut()
    {
        Battle(MatchScene.Riverside, 0, 0);
        // The player picks the Rifleman class, deploys at West Village and waits 4 seconds before
        // the test moves them.
        Run("click Rifleman", "click West Village", "click DeployButton", "wait 4");
        int errors = Engine.ErrorCount;
        BasicObjective bridge = Objective("Bridge");
        vThirdPersonController player = Match.player;
        vThirdPersonController other = Soldier(0, new Vector3(-4f, 0f, -4f), Vector3.forward);
        // Sharing the player's UI makes this soldier count as a player too, so two player entries
        // reach the bridge's zone.
        other.basicPlayerUI = player.basicPlayerUI;
        player.transform.position = new Vector3(4f, 0f, -4f);
        Engine.Run(3);
        Assert.Equal(2, bridge.team0Count);
        // Moving the other soldier far away takes it out of the bridge's zone before the player
        // dies there.
        other.transform.position = new Vector3(-4f, 0f, -40f);
        Engine.Run(3);
        player.TakeDamage(1000f, null);
        Engine.Run(3);
        // After the player dies, the bridge must count no team 0 soldiers, and no errors may have
        // been logged.
        Assert.Equal(0, bridge.team0Count);
        Assert.Equal(errors, Engine.ErrorCount);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ATeamWinsByTakingEveryFlagOrWhenTheEnemyIsOutOfSoldiersAndTickets(bool byFlags)
    {
        // By flags: no team 1 bots and 5 tickets each. By elimination: one team 1 bot with 0
        // tickets.
        Battle(MatchScene.Riverside, 0, byFlags ? 0 : 1, 5, byFlags ? 5 : 0);
        if (byFlags)
        {
            // Placing 3 team 0 soldiers on every objective takes all the flags with no one
            // opposing.
            foreach (BasicObjective objective in Engine.SceneComponents<BasicObjective>()) objective.team0Count = 3;
        }
        else
        {
            Engine.RunSeconds(1f);
            // With 0 tickets but a living soldier, team 1 has not yet lost; the game ends only
            // once that soldier dies.
            Assert.False(Match.gameOver);
            Match.team1Bots[0].TakeDamage(1000f, null);
        }
        Assert.True(RunUntil(() => Match.gameOver, 60f));
        Assert.Equal(byFlags ? VictoryType.FLAGSCAPTURED : VictoryType.ELIMINATION, Match.victoryType);
        Assert.Contains("Allied Forces Victorious!", Run("show"));
    }
}
