/*
 * Plays whole battles in the Riverside scene and checks what a human player sees and does:
 * deploying from the respawn screen, moving, aiming, shooting, grenades, hazards, the HUD, the
 * scoreboard and sounds. Each test sets saved preferences first, then starts a battle through
 * MatchTests, then drives it with Run scripts of clicks, keys, mouse moves and waits, and finally
 * asserts on the soldiers, the camera or the text that "show" returns. Deployed and EnemyInSight
 * are the shared setup: one puts the player on the field, and the other parks a frozen enemy in
 * the camera's line of sight.
 */
using System.Linq;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class PlayerTests : Game
{
    /// <summary>
    /// Reads the battle that MatchTests started last, so it only has a value after
    /// MatchTests.Battle has run.
    /// </summary>
    static BotContainerController Match
    {
        get { return MatchTests.Match; }
    }

    /// <summary>
    /// Single throws unless the scene holds exactly one third-person camera, so a test fails loudly
    /// if a second camera ever appears.
    /// </summary>
    static vThirdPersonCamera Camera
    {
        get { return Engine.SceneComponents<vThirdPersonCamera>().Single(); }
    }

    /// <summary>
    /// Looks up the first scene object with that name and reports whether it is active in the
    /// hierarchy, which means an inactive parent also counts as hidden; First throws if no object
    /// has the name.
    /// </summary>
    static bool Shown(string name)
    {
        return Engine.SceneObjects().First(o => o.name == name).activeInHierarchy;
    }

    /// <summary>A battle with that many enemy bots and no friendly ones, the player deployed as that class at the team's base.</summary>
    static vThirdPersonController Deployed(string className = "Rifleman", int enemies = 0)
    {
        MatchTests.Battle(MatchScene.Riverside, 0, enemies);
        // The camera glides from the spawn point's view to the player within a second.
        Run("click " + className, "click DeployButton", "wait 1.2");
        // The 1.2 s wait covers the camera glide, so aim-dependent helpers such as EnemyInSight
        // read the camera's settled pose.
        return Match.player;
    }

    /// <summary>The battle's enemy soldier, its bot brain switched off, standing in the camera's aim that far away (the aim meets it below the chest).</summary>
    static vThirdPersonController EnemyInSight(float distance, int index = 0)
    {
        // The camera's forward is flattened to the ground plane, so the enemy stands at the given
        // horizontal distance straight ahead whatever the pitch; with distance 8, it stands 8 m
        // ahead at ground height.
        Transform view = Camera.transform;
        Vector3 ahead = new Vector3(view.forward.x, 0f, view.forward.z).normalized;
        vThirdPersonController enemy = Match.team1Bots[index];
        // With the bot brain and its NavMeshAgent both off, nothing moves the enemy again, and the
        // shots the test fires land where it was placed.
        enemy.GetComponent<BasicBotController>().enabled = false;
        enemy.GetComponent<NavMeshAgent>().enabled = false;
        // LookRotation(-ahead) turns the enemy to face back toward the camera.
        enemy.transform.SetPositionAndRotation(new Vector3(view.position.x, 0f, view.position.z) + ahead * distance, Quaternion.LookRotation(-ahead));
        return enemy;
    }

    [Fact]
    public void TheRespawnScreenDeploysTheChosenClassAsThePlayerThenShowsTheKillCamAfterDeath()
    {
        // The saved display name must be set before the battle so that the deployed player picks
        // it up, as the check on displayName shows.
        PlayerPrefs.SetString("playerDisplayName", "ACE");
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        // A deploy click with no class chosen must not spawn anyone, so Match.player is still null
        // afterwards.
        Run("frames 1", "click DeployButton");
        Assert.Null(Match.player);

        string shown = Run("click Sniper", "show");
        // These stat lines are the Sniper's card on the respawn screen; its 90 health is also the
        // value that the spawn-protection check below relies on.
        foreach (string text in new[] { "Health: 90", "Speed: 3.1", "Primary: Sniper Rifle", "Secondary: Pistol", "Equipment: Hand Grenade", "Special Ability: Personal First Aid Kit" })
        {
            Assert.Contains(text, shown);
        }

        Run("click DeployButton", "frames 1");
        vThirdPersonController player = Match.player;
        Assert.StartsWith("Sniper", player.name);
        Assert.False(player.GetComponent<BasicBotController>().enabled || player.GetComponent<NavMeshAgent>().enabled);
        Assert.True(player.GetComponent<vThirdPersonInput>().enabled && player.GetComponent<vThirdPersonFallDamage>().enabled);
        Assert.Equal("ACE", player.displayName);
        // The player must land within 9 m of (0, 0, -65), which the test treats as team 0's base
        // spawn.
        Assert.InRange(Vector3.Distance(player.transform.position, new Vector3(0f, 0f, -65f)), 0f, 9f);
        Assert.False(Shown("RespawnScreen"));
        Assert.Contains("player: ACE at", Run("show"));

        // Spawn protection, then a death that the kill cam shows.
        vThirdPersonController enemy = MatchTests.Soldier(1, new Vector3(0f, 0f, -40f), Vector3.back);
        // A hit right after deploying is ignored while spawn protection lasts, so the health stays
        // at the Sniper's full 90.
        player.TakeDamage(50f, enemy);
        Assert.Equal(90f, player.currentHealth);
        // After 3 s the protection has ended, and the 500 damage below kills outright.
        Run("wait 3");
        BasicShoot held = player.basicShoot;
        player.TakeDamage(500f, enemy);
        Run("wait 1.5");
        // The held weapon survives at least 1.5 s after death and is destroyed by 2.5 s; comparing
        // with == uses Unity's check for destroyed objects.
        Assert.True(held != null);
        Run("wait 1");
        Assert.True(held == null);
        // With the kill cam on by default, the camera follows the killer, and the respawn screen
        // only returns after the 5 s wait.
        Assert.Equal(enemy.transform, Camera.target);
        Assert.Contains("camera: follows " + enemy.displayName, Run("show"));
        Assert.False(Shown("RespawnScreen"));
        Run("wait 5");
        Assert.True(Shown("RespawnScreen"));
        Assert.NotEqual(enemy.transform, Camera.target);
    }

    [Fact]
    public void DeployIsRefusedWithoutTicketsAndASwitchOfTeamClearsTheChoice()
    {
        // A teammate keeps the battle going while the player is out; without the kill cam the
        // respawn screen comes back at once.
        PlayerPrefs.SetInt("killcam", 0);
        MatchTests.Battle(MatchScene.Riverside, 1, 0);
        Run("click Rifleman", "click DeployButton", "wait 3");
        vThirdPersonController player = Match.player;
        vThirdPersonController enemy = MatchTests.Soldier(1, new Vector3(0f, 0f, -40f), Vector3.back);
        player.TakeDamage(500f, enemy);
        // The tickets are emptied after the death, so the redeploy below is refused and
        // Match.player stays the same dead controller.
        Match.team0TicketCount = 0;
        Run("wait 2.1");
        Assert.True(Shown("RespawnScreen"));
        Assert.NotEqual(enemy.transform, Camera.target);
        Run("click Rifleman", "click DeployButton", "frames 1");
        Assert.Same(player, Match.player);
        Assert.Contains("No More Reinforcements! Cannot Redeploy!", Run("show"));

        string shown = Run("click Team1SelectButton", "show");
        // Appending a newline makes the check also match an empty Primary line at the very end of
        // the text: after the team switch, no class is chosen.
        Assert.Contains("Primary: \n", shown + "\n");
        // After the switch, only team 1's spawn point is listed; the West Village entry
        // disappears.
        Assert.Contains("East Village/Text: East Village", shown);
        Assert.DoesNotContain("West Village/Text", shown);
        // With no class chosen, the deploy click again leaves the player unchanged.
        Run("click DeployButton", "frames 1");
        Assert.Same(player, Match.player);
    }

    [Fact]
    public void TheSavedKeysMoveThePlayerAndTheMouseTurnsTheCameraAsSaved()
    {
        // Forward is rebound to UpArrow, and crouch is set to hold instead of toggle; the
        // sensitivity and effects settings are checked further down.
        PlayerPrefs.SetString("Forward", "UpArrow");
        PlayerPrefs.SetInt("crouchToggle", 0);
        PlayerPrefs.SetInt("invertYAxisToggle", 1);
        PlayerPrefs.SetFloat("MouseXSensitivity", 2f);
        PlayerPrefs.SetInt("motionBlur", 1);
        PlayerPrefs.SetInt("antiAliasing", 0);
        vThirdPersonController player = Deployed();
        UnityEngine.PostProcessing.PostProcessingProfile effects = Camera.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().profile;
        // Motion blur and anti-aliasing follow the saved values, while ambient occlusion on and
        // depth of field off are the profile's own settings.
        Assert.Equal(new[] { true, false, true, false }, new[] { effects.motionBlur.enabled, effects.antialiasing.enabled, effects.ambientOcclusion.enabled, effects.depthOfField.enabled });
        Vector3 start = player.transform.position;

        // W is no longer bound to forward, so holding it must leave the player within 5 cm of
        // where it was.
        Run("hold W 50");
        Assert.InRange(Vector3.Distance(start, player.transform.position), 0f, 0.05f);
        Run("hold UpArrow 50", "frames 20");
        Vector3 walked = player.transform.position - start;
        // The 2.2–3.2 m walked along the facing becomes the baseline for the sprint ratio below.
        Assert.InRange(Vector3.Dot(walked, player.transform.forward), 2.2f, 3.2f);

        // With crouch on hold, pressing C crouches and releasing it stands the player up again.
        Input.Press(KeyCode.C);
        Run("frames 2");
        Assert.True(player.isCrouching);
        Input.Release(KeyCode.C);
        Run("frames 2");
        Assert.False(player.isCrouching);
        Run("key Z");
        Assert.True(player.isProning);
        Assert.Contains(", prone, health", Run("show"));
        // Space while prone must not lift the player: the height stays equal to two decimals.
        Run("key Space", "frames 5");
        Assert.Equal(start.y, player.transform.position.y, 2);
        // The second Z leaves prone; Space then jumps more than 0.5 m, and the player is back on
        // the ground within 1.5 s.
        Run("key Z", "key Space", "frames 10");
        Assert.True(!player.isGrounded && player.transform.position.y > start.y + 0.5f);
        Run("wait 1.5");
        Assert.True(player.isGrounded);
        Vector3 before = player.transform.position;
        Run("hold UpArrow+LeftShift 50", "frames 20");
        // Sprinting with LeftShift over the same 50 held frames plus 20 more must cover 1.35 to
        // 1.6 times the walk; with a 2.7 m walk, that is about 3.6 to 4.3 m.
        Assert.InRange(Vector3.Distance(before, player.transform.position) / Vector3.Dot(walked, player.transform.forward), 1.35f, 1.6f);

        float yaw = Camera.transform.eulerAngles.y;
        float pitch = Camera.transform.eulerAngles.x;
        // With X sensitivity saved as 2, ten units turn the yaw 20°; four vertical units are
        // expected to change the pitch by 12°, which is 3° a unit in the direction the
        // inverted-axis setting gives.
        Run("mouse 10 0", "mouse 0 4", "frames 1");
        Assert.Equal(20f, Mathf.DeltaAngle(yaw, Camera.transform.eulerAngles.y), 1);
        Assert.Equal(12f, Mathf.DeltaAngle(pitch, Camera.transform.eulerAngles.x), 1);

        // T switches to first person; the camera should then sit within 0.3 m of eye height, 1.6 m
        // above the player's feet.
        Run("key T", "frames 20");
        Assert.True(Camera.isFirstPerson);
        Assert.InRange(Vector3.Distance(Camera.transform.position, player.transform.position + Vector3.up * 1.6f), 0f, 0.3f);
    }

    [Fact]
    public void TheRifleFiresOnePressAShotKillsABotReloadsFromTheReserveAndSwitchesWeapons()
    {
        PlayerPrefs.SetString("playerDisplayName", "ACE");
        vThirdPersonController player = Deployed("Rifleman", 2);
        vThirdPersonController enemy = EnemyInSight(8f);
        // Holding the trigger for 30 frames fires only one round: 8 becomes 7, a spent casing is
        // left loose in the scene, and the enemy loses 40.
        Run("hold Mouse0 30");
        Assert.Contains(Engine.SceneComponents<BasicCasing>(), casing => casing.gameObject.activeSelf && casing.transform.parent == null);
        Assert.Equal(7, player.basicShoot.currentAmmo);
        Assert.Equal(enemy.originalHealth - 40f, enemy.currentHealth);
        // Three more clicks make four hits of 40, which kills the bot; the ammo line then reads 4
        // in the magazine and 64 in reserve.
        string shown = Run("wait 0.5", "key Mouse0", "wait 0.5", "key Mouse0", "wait 0.5", "key Mouse0", "frames 10", "show");
        Assert.True(enemy.isDead);
        Assert.Contains("feed: ACE KILLED " + enemy.displayName, shown);
        Assert.Contains("PlayerHUD/Ammo: 4 | 64", shown);

        Run("key R");
        Assert.True(player.basicShoot.isReloading);
        Run("wait 2.3");
        // The reload moves 4 rounds from the reserve, giving 8 | 60, that is 64 − 4.
        Assert.Equal(new[] { 8, 60 }, new[] { player.basicShoot.currentAmmo, player.basicShoot.ammoReserve });
        player.basicShoot.ammoReserve = 0;
        // With an empty reserve and a round just fired, R must not start a reload.
        Run("key Mouse0", "wait 0.6", "key R", "frames 2");
        Assert.False(player.basicShoot.isReloading);

        Run("key B");
        Assert.Equal("Pistol", player.basicShoot.weaponName);
        // The pistol keeps its own ammo count, 8 | 32, separate from the rifle's.
        Assert.Contains("PlayerHUD/Ammo: 8 | 32", Run("show"));
        Run("key B");
        Assert.Equal("Rifle", player.basicShoot.weaponName);
        // A scroll of −1 switches weapons like B does, here from rifle to pistol.
        Input.Scroll(-1f);
        Run("frames 1");
        Assert.Equal("Pistol", player.basicShoot.weaponName);

        // The rifle's bayonet thrust brings its blade into an enemy within reach: it dies at once and bleeds.
        vThirdPersonController second = EnemyInSight(4.5f, 1);
        // B brings the rifle back, since the bayonet belongs to the rifle; F thrusts at the enemy
        // 4.5 m away.
        Run("key B", "key F", "wait 0.3");
        Assert.True(player.basicShoot.bayonet && second.isDead);
        Assert.Same(player, second.damageSource);
        Assert.Contains(Engine.SceneObjects(), o => o.name == "Blood(Clone)");
        // After the thrust, the blade's collider is switched off again, so the bayonet cannot hurt
        // anyone outside a thrust.
        Assert.False(player.basicShoot.GetComponentInChildren<Bayonet>().GetComponent<Collider>().enabled);
    }

    [Fact]
    public void TheHudCountsTheMatchTimeDownAndShowsHealthHitsReloadAndTheScope()
    {
        // With the game feed turned off in the saved settings, the HUD's feed ticker starts
        // inactive.
        PlayerPrefs.SetInt("gameFeed", 0);
        vThirdPersonController player = Deployed("Sniper");
        BasicPlayerUI hud = player.basicPlayerUI;
        Assert.False(hud.gameFeedTicker.activeSelf);
        string shown = Run("show");
        // After the deploy steps the clock reads 9:58, and after 10 s more it reads 9:48; the
        // ticket readout shows 10 remaining out of 250.
        Assert.Contains("PlayerHUD/Timer: 9:58", shown);
        Assert.Contains("PlayerHUD/Team0Tickets: 10|250", shown);
        Run("wait 10");
        Assert.Contains("PlayerHUD/Timer: 9:48", Run("show"));

        // The 2 s wait clears spawn protection, so the 27.5 damage counts: 90 − 27.5 = 62.5, the
        // text shows 62, and the fill is 62.5 / 90 ≈ 0.694.
        Run("wait 2");
        player.TakeDamage(27.5f, null);
        Run("frames 5");
        Assert.Contains("HealthIcon/Health: 62", Run("show"));
        Assert.True(hud.HitImage.color.a > 0f);
        Assert.Equal(62.5f / 90f, hud.HealthIconFill.fillAmount, 3);

        // One shot empties the Sniper's chamber, so R starts a reload; 50 frames in, the reload
        // ring should be a third to nearly half full.
        Run("key Mouse0", "frames 1", "key R", "frames 50");
        Assert.True(hud.reloadTimerImage.enabled);
        Assert.InRange(hud.reloadTimerImage.fillAmount, 0.3f, 0.45f);
        Run("wait 2");
        Assert.False(hud.reloadTimerImage.enabled);

        // Scoping in from third person switches the view to first person with the scope, and
        // scoping out switches it back.
        Run("key Mouse1");
        Assert.True(hud.scope.enabled && Camera.isFirstPerson);
        Run("key Mouse1");
        Assert.False(hud.scope.enabled || Camera.isFirstPerson);
        // The sniper rifle's scope shows in first person, which stays on scoping out.
        Run("key T", "key Mouse1");
        Assert.True(hud.scope.enabled && !hud.crosshair.enabled);
        Assert.Equal("ScopeOverlay", hud.scope.sprite.name);
        Run("key Mouse1");
        Assert.False(hud.scope.enabled || !Camera.isFirstPerson);
    }

    [Fact]
    public void TabShowsEverySoldiersKillsAndDeathsWithThePlayerUnderTheSavedName()
    {
        PlayerPrefs.SetString("playerDisplayName", "ACE");
        MatchTests.Battle(MatchScene.Riverside, 1, 1);
        Run("click Rifleman", "click DeployButton", "wait 3");
        vThirdPersonController friend = Match.team0Bots[0], enemy = Match.team1Bots[0];
        // Kills are set straight on each soldier's stats, so the board order can be checked: 5, 2,
        // 1 sorts the enemy first and the player last.
        friend.GetComponent<BasicBotStats>().kills = 2;
        enemy.GetComponent<BasicBotStats>().kills = 5;
        Match.player.GetComponent<BasicBotStats>().kills = 1;
        BasicScoreboardUI board = Match.player.basicPlayerUI.scoreboardUI;

        Input.Press(KeyCode.Tab);
        Run("frames 1");
        Assert.True(board.scoreboardPanel.activeInHierarchy);
        // The names, kills and deaths are kept as parallel newline-separated columns, each line
        // ending in a newline.
        Assert.Equal(enemy.displayName + "\n" + friend.displayName + "\nACE\n", board.scoreboardNamesText.text);
        Assert.Equal("5\n2\n1\n", board.scoreboardKillsText.text);
        Input.Release(KeyCode.Tab);
        Run("frames 1");
        Assert.False(board.scoreboardPanel.activeInHierarchy);

        // A dead player keeps the row, the death counted.
        Match.player.TakeDamage(500f, enemy);
        Input.Press(KeyCode.Tab);
        Run("frames 1");
        Assert.Equal(enemy.displayName + "\n" + friend.displayName + "\nACE\n", board.scoreboardNamesText.text);
        Assert.Equal("6\n2\n1\n", board.scoreboardKillsText.text);
        Assert.Equal("0\n0\n1\n", board.scoreboardDeathsText.text);
        Input.Release(KeyCode.Tab);
    }

    [Fact]
    public void APlayerWhoKillsItselfLosesAKillOnTheBoard()
    {
        vThirdPersonController player = Deployed();
        Run("wait 2");
        // Killing yourself takes one kill away, so 1 drops to 0, and still counts one death in
        // Match.playerStats.
        player.GetComponent<BasicBotStats>().kills = 1;
        player.TakeDamage(500f, player);
        Assert.Equal(0, Match.playerStats.kills);
        Assert.Equal(1, Match.playerStats.deaths);
    }

    [Fact]
    public void ADeadPlayersBodyTakesNoMoreSteps()
    {
        vThirdPersonController player = Deployed();
        Run("wait 2", "hold W 30");
        player.TakeDamage(500f, null);
        Assert.True(player.isDead);
        // The footstep clips are swapped for a recognisable clip only after death, so any DeadStep
        // that plays must come from the corpse.
        player.GetComponent<vThirdPersonAudioController>().footSteps = new System.Collections.Generic.List<AudioClip> { AudioClip.Create("DeadStep", 4410, 1, 44100, false) };
        Run("wait 2");
        Assert.DoesNotContain(player.GetComponents<AudioSource>(), s => s.lastOneShot != null && s.lastOneShot.name == "DeadStep");
    }

    [Fact]
    public void HazardsHurtEveryColliderInThemAndAFallFromTheLookoutHurtsByItsHeight()
    {
        vThirdPersonController player = Deployed();
        Run("wait 2");
        // The wreck and the gas hurt by their rates per second, once for the soldier.
        player.transform.position = new Vector3(-20f, 0f, -50f);
        Run("wait 1");
        Assert.InRange(player.currentHealth, 68f, 72f);
        player.transform.position = new Vector3(25f, 0f, -50f);
        Run("wait 1");
        Assert.InRange(player.currentHealth, 58f, 62f);
        // A step outside the wreck's edge is safe.
        player.transform.position = new Vector3(-17f, 0f, -50f);
        float left = player.currentHealth;
        Run("wait 1");
        Assert.Equal(left, player.currentHealth);

        // A jump does not hurt; a drop of 11.75 m takes (11.75 - 5) / (40 - 5) of full health.
        player.AddHealth(100f);
        Run("key Space", "wait 1.5");
        Assert.Equal(100f, player.currentHealth);
        player.transform.SetPositionAndRotation(new Vector3(-40f, 11.8f, -39f), Quaternion.identity);
        // The mouse turn brings the camera's yaw to 0 on the assumption of 3° per horizontal unit,
        // so W walks along +z off the lookout's edge.
        Run("mouse " + (-Mathf.DeltaAngle(0f, Camera.transform.eulerAngles.y) / 3f).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0", "hold W 60", "wait 2");
        Assert.True(player.transform.position.z > -37f && player.transform.position.y < 0.1f);
        // A drop of 11.75 m costs (11.75 − 5) / 35 × 100 ≈ 19.3; the range allows 6.5 to 7 m of
        // effective drop, which is health from 80 to 81.4.
        Assert.InRange(player.currentHealth, 100f - 100f * 7f / 35f, 100f - 100f * 6.5f / 35f);
    }

    [Fact]
    public void TheHazardsHurtASoldierOnceForAllHisCollidersAndTheGasForgetsOneThatDiedInIt()
    {
        vThirdPersonController player = Deployed("Rifleman", 1);
        Run("wait 2");
        // A second collider on the soldier: still 10 a second in the gas and 30 in the wreck.
        GameObject pack = new GameObject("Pack");
        pack.transform.SetParent(player.transform, false);
        pack.AddComponent<BoxCollider>();
        player.transform.position = new Vector3(25f, 0f, -50f);
        Run("wait 1");
        Assert.InRange(player.currentHealth, 88f, 92f);
        player.transform.position = new Vector3(-20f, 0f, -50f);
        Run("wait 1");
        Assert.InRange(player.currentHealth, 58f, 62f);

        // An enemy who dies in the gas is not hurt by it once revived at his base.
        vThirdPersonController enemy = Match.team1Bots[0];
        // The enemy stands 4 m inside the gas, and the 0.5 s wait lets the gas register him before
        // he dies there.
        enemy.transform.position = new Vector3(25f, 0f, -46f);
        Run("wait 0.5");
        enemy.TakeDamage(enemy.originalHealth, null);
        // Revival can take up to 35 s; afterwards he must be more than 20 m from the gas and keep
        // his full health for 2 s.
        Assert.True(MatchTests.RunUntil(() => !enemy.isDead, 35f));
        Run("wait 2");
        Assert.True(Vector3.Distance(enemy.transform.position, new Vector3(25f, 0f, -50f)) > 20f);
        Assert.Equal(enemy.originalHealth, enemy.currentHealth);
    }

    [Fact]
    public void AParachuteOpenedAfterTheDeployLandsWithoutFallDamage()
    {
        vThirdPersonController player = Deployed();
        Run("wait 2");
        // From 30 m up, a landing without a parachute would hurt; the full health afterwards shows
        // the parachute cancels fall damage.
        player.transform.position = new Vector3(-30f, 30f, -60f);
        player.DeployParachute();
        Assert.True(MatchTests.RunUntil(() => !player.isParachuting, 30f));
        Run("wait 1");
        Assert.True(player.transform.position.y < 0.1f);
        Assert.Equal(player.originalHealth, player.currentHealth);
    }

    [Fact]
    public void AGrenadeFliesAlongTheAimAndGoesOffOnItsTimerAndALiveOneIsThrownBack()
    {
        vThirdPersonController player = Deployed("Rifleman", 1);
        Vector3 aim = Camera.transform.forward;
        // The 0.55 s wait covers the throw, after which exactly one grenade exists; its horizontal
        // velocity must lie within 3° of the camera's flattened aim.
        Run("key G", "wait 0.55");
        BasicGrenade grenade = Engine.SceneComponents<BasicGrenade>().Single();
        Assert.InRange(Vector3.Angle(new Vector3(aim.x, 0f, aim.z), new Vector3(grenade.rb.velocity.x, 0f, grenade.rb.velocity.z)), 0f, 3f);
        Run("wait 3");
        // Out of a bot's reach to throw it back (3 m).
        vThirdPersonController enemy = EnemyInSight(1f);
        // The enemy is moved 4 m from the grenade at ground height, beyond a bot's 3 m reach, so
        // the fuse runs out instead.
        enemy.transform.position = grenade.transform.position + new Vector3(4f, -grenade.transform.position.y, 0f);
        Assert.True(MatchTests.RunUntil(() => grenade == null, 1f));
        // The expected loss is 120 × (6 − 4) / 6 = 40, falling off linearly to zero at 6 m, and
        // the hit is credited to the player who threw it.
        Assert.Equal(enemy.originalHealth - 120f * (6f - 4f) / 6f, enemy.currentHealth, 0);
        Assert.Same(player, enemy.damageSource);

        // An enemy's grenade lying at the player's feet goes back along the aim, the player now its thrower.
        GameObject live = Object.Instantiate(player.grenadePrefab, player.transform.position + player.transform.forward, Quaternion.identity);
        live.GetComponent<BasicGrenade>().SetDamageSource(enemy);
        Run("frames 5", "key E", "frames 1");
        Vector3 thrown = live.GetComponent<Rigidbody>().velocity;
        Assert.InRange(thrown.magnitude, 14f, 16f);
        Assert.InRange(Vector3.Angle(new Vector3(aim.x, 0f, aim.z), new Vector3(thrown.x, 0f, thrown.z)), 0f, 3f);

        // A bot throws back a grenade that comes to rest within its reach.
        GameObject another = Object.Instantiate(player.grenadePrefab, enemy.transform.position + new Vector3(2f, 0.1f, 0f), Quaternion.identity);
        Run("frames 2");
        Assert.True(another.GetComponent<Rigidbody>().velocity.magnitude > 5f);
    }

    [Fact]
    public void TheMachineGunFiresWhileHeldTheImpactGrenadeGoesOffWhereItLandsAndTntRingsFirst()
    {
        vThirdPersonController player = Deployed("Support");
        Run("hold Mouse0 25");
        // A 25-frame hold on the machine gun uses four or five rounds, leaving 25 or 26.
        Assert.InRange(player.basicShoot.currentAmmo, 25, 26);
        Run("key G", "wait 0.55");
        BasicGrenade grenade = Engine.SceneComponents<BasicGrenade>().Single();
        // The impact grenade goes off on landing, well before any fuse would, so it is gone before
        // 5 s of game time have passed.
        Assert.True(MatchTests.RunUntil(() => grenade == null, 3f));
        Assert.True(Time.time < 5f);

        // The Flamethrower's TNT is swapped in as the grenade, and the throw cooldown is reset so
        // that G works again at once.
        player.grenadePrefab = Match.team0Prefabs.teamPrefabs.Single(p => p.name == "Flamethrower").GetComponent<vThirdPersonController>().grenadePrefab;
        player.nextTimeToGrenade = 0f;
        Run("key G", "wait 0.55");
        BasicGrenade tnt = Engine.SceneComponents<BasicGrenade>().Single();
        AudioSource bell = tnt.GetComponent<AudioSource>();
        // The bell must stay silent for 4.8 s and ring by 5.1 s, and the TNT must go off within
        // 1.1 s after that.
        Run("wait 4.8");
        Assert.Null(bell.lastOneShot);
        Run("wait 0.3");
        Assert.Equal("TntBell", bell.lastOneShot.name);
        Assert.True(MatchTests.RunUntil(() => tnt == null, 1.1f));
    }

    [Fact]
    public void AnImpactGrenadeLeftLyingWhereItWentOffGoesOffOnlyOnce()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        vThirdPersonController near = MatchTests.Soldier(0, new Vector3(44f, 0f, 20f), Vector3.left);
        GameObject prefab = Match.team0Prefabs.teamPrefabs.Single(p => p.name == "Support").GetComponent<vThirdPersonController>().grenadePrefab;
        Run("frames 2");
        BasicGrenade grenade = Object.Instantiate(prefab, new Vector3(40f, 0.3f, 20f), Quaternion.identity).GetComponent<BasicGrenade>();
        // Left lying where it goes off, it rolls along the ground towards the soldier.
        grenade.destroyOnCollision = false;
        grenade.GetComponent<Rigidbody>().velocity = new Vector3(6f, 0f, 0f);
        // Rolling at 6 m/s from x = 40 toward the soldier at x = 44, it hurts him within a second;
        // the health then stays at that value.
        Assert.True(MatchTests.RunUntil(() => near.currentHealth < near.originalHealth, 1f));
        float left = near.currentHealth;
        // It rolls on into the soldier's feet.
        Run("wait 1");
        Assert.Equal(left, near.currentHealth);
    }

    [Fact]
    public void AnExplosionHurtsByDistanceOnlyInSightAndPushesLooseBodies()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        GameObject blast = new GameObject("Blast");
        vThirdPersonController near = MatchTests.Soldier(0, new Vector3(4f, 0f, 0f), Vector3.left);
        vThirdPersonController behindWall = MatchTests.Soldier(0, new Vector3(-4f, 0f, 0f), new Vector3(1f, 0f, 0f));
        GameObject wall = new GameObject("Wall");
        // The wall at x = −2 stands between the blast at the origin and the soldier at x = −4, so
        // he takes no damage at all.
        wall.transform.position = new Vector3(-2f, 1f, 0f);
        wall.AddComponent<BoxCollider>().size = new Vector3(0.5f, 3f, 3f);
        GameObject crate = new GameObject("Crate");
        crate.transform.position = new Vector3(0f, 0.5f, 3f);
        crate.AddComponent<BoxCollider>();
        Rigidbody body = crate.AddComponent<Rigidbody>();
        Run("frames 2");

        // The soldier 4 m away must keep 40 of 100, which fits 100 × (1 − 4 / 10) as a linear
        // falloff over 10 m; the crate 3 m along +z is pushed that way.
        BasicExplosion.Explode(blast, 100f, 0f, 10f, null, Vector3.zero);
        Run("frames 2");
        Assert.Equal(40f, near.currentHealth, 1);
        Assert.Equal(100f, behindWall.currentHealth);
        Assert.True(body.velocity.z > 0.5f);
    }

    [Fact]
    public void AV2HurtsTheSoldiersAroundItWhereItLandsBesideSomethingOnTheirLayer()
    {
        MatchTests.Battle(MatchScene.Riverside, 0, 0);
        vThirdPersonController near = MatchTests.Soldier(0, new Vector3(84f, 0f, -65f), Vector3.left);
        // A post on the soldiers' layer that belongs to no soldier.
        GameObject post = new GameObject("Post");
        // The post is on the Player layer but has no controller; the V2 lands between it and the
        // soldier, and the soldier must still lose health within 0.5 s.
        post.layer = LayerMask.NameToLayer("Player");
        post.transform.position = new Vector3(78f, 1f, -65f);
        post.AddComponent<BoxCollider>().size = new Vector3(0.3f, 2f, 0.3f);
        Run("frames 2");
        GameObject v2 = Match.team1Prefabs.teamPrefabs.Single(p => p.name == "Officer").GetComponent<SpecialAbilityHolder>().specialAbilityPrefab;
        Object.Instantiate(v2, new Vector3(80f, 1f, -65f), Quaternion.identity);
        Assert.True(MatchTests.RunUntil(() => near.currentHealth < near.originalHealth, 0.5f));
    }

    [Fact]
    public void TheFlamethrowersFlamesSetAnEnemyAlight()
    {
        vThirdPersonController player = Deployed("Flamethrower", 1);
        vThirdPersonController enemy = EnemyInSight(5f);
        Run("hold Mouse0 10", "frames 20");
        Assert.True(enemy.currentHealth < enemy.originalHealth);
        // Flames that stick to the enemy end up as children of him, which is how the test tells
        // that he caught fire.
        Assert.Contains(Engine.SceneComponents<BasicFlames>(), flame => flame.GetComponentInParent<vThirdPersonController>() == enemy);
    }

    [Fact]
    public void AFlameThatCatchesOnNothingGoesOutAtTheFlamethrowersRange()
    {
        vThirdPersonController player = Deployed("Flamethrower");
        // Aimed level, over the open ground.
        Run("mouse 0 3");
        Vector3 muzzle = player.basicShoot.firespot.transform.position;
        float farthest = 0f;
        Input.Press(KeyCode.Mouse0);
        for (int frame = 0; frame < 60; frame++)
        {
            Engine.Step();
            foreach (BasicFlames flame in Engine.SceneComponents<BasicFlames>()) farthest = System.Math.Max(farthest, Vector3.Distance(muzzle, flame.transform.position));
        }
        Input.Release(KeyCode.Mouse0);
        // The flamethrower's range is 15 m; a flame flies 0.5 m a frame.
        Assert.InRange(farthest, 14f, 15.5f);
    }

    [Fact]
    public void SoldierSoundsPlayTheClipOfEachEvent()
    {
        vThirdPersonController player = Deployed("Rifleman", 4);
        AudioSource[] sources = player.GetComponents<AudioSource>();
        Run("hold W 30");
        Assert.Contains(sources, s => s.lastOneShot != null && s.lastOneShot.name == "Footstep");
        Run("key Mouse0", "frames 2");
        Assert.Equal("RifleShot", player.basicShoot.GetComponent<AudioSource>().lastOneShot.name);
        Assert.Contains(Engine.SceneComponents<BulletImpactRicochet>(), impact => impact.GetComponent<AudioSource>().isPlaying && impact.GetComponent<AudioSource>().clip.name == "DIRTParticlesSound");

        // An enemy bullet passing 2 m from the middle of the 4 m near-miss sphere snaps at under half
        // volume (the closer, the louder), as it is noted a little past that point.
        vThirdPersonController enemy = EnemyInSight(20f, Match.team1Bots.FindIndex(bot => bot.basicShoot.tracerEffect.GetComponent<BasicTracer>() != null));
        AudioSource snap = player.GetComponentInChildren<BulletSnapSphere>().GetComponent<AudioSource>();
        enemy.basicShoot.standingAccuracy = 0f;
        enemy.basicShoot.firespot.transform.LookAt(player.transform.position + Vector3.up + player.transform.right * 2f);
        enemy.Shoot();
        Run("frames 5");
        Assert.True(snap.isPlaying);
        Assert.Equal("BulletSnap", snap.clip.name);
        Assert.InRange(snap.volume, 0.25f, 0.5f);

        // A grenade that lands within the sphere dings; a shot at the wreck's metal dings; the V2's explosion booms as it appears.
        Object.Instantiate(player.grenadePrefab, player.transform.position + player.transform.right * 3f, Quaternion.identity);
        // A grenade that lands 3 m to the player's right is inside the 4 m sphere and must ding
        // within 0.1 s.
        Assert.True(MatchTests.RunUntil(() => snap.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == "GrenadeDing"), 0.1f));
        AudioSource ding = GameObject.Find("Wreck").GetComponent<AudioSource>();
        Run("wait 0.5");
        player.basicShoot.standingAccuracy = 0f;
        player.basicShoot.firespot.transform.LookAt(ding.transform.position);
        player.Shoot();
        Assert.True(MatchTests.RunUntil(() => ding.isPlaying && ding.clip.name == "BulletDing", 1f));
        GameObject v2 = Match.team1Prefabs.teamPrefabs.Single(p => p.name == "Officer").GetComponent<SpecialAbilityHolder>().specialAbilityPrefab;
        Object.Instantiate(v2, new Vector3(80f, 1f, -65f), Quaternion.identity);
        Assert.True(MatchTests.RunUntil(() => GameObject.Find("Explosion(Clone)") is GameObject boom && boom.GetComponent<AudioSource>().isPlaying && boom.GetComponent<AudioSource>().clip.name == "ExplosionSound", 0.2f));

        // A crate that something runs into breaks with the sound of the debris effect.
        GameObject crate = new GameObject("Crate");
        crate.transform.position = player.transform.position;
        // The crate is a trigger placed on the player, so the player already stands in it; it
        // breaks within two frames and its debris effect plays WoodBreak.
        crate.AddComponent<BoxCollider>().isTrigger = true;
        crate.AddComponent<DestroyOnRunOver>();
        Run("frames 2");
        Assert.False(crate.activeSelf);
        Assert.Equal("WoodBreak", Engine.SceneComponents<PlayOneShotOnAwake>().Single(e => e.gameObject.activeSelf).source.lastOneShot.name);

        // The wait clears spawn protection, so the 500 damage kills the player and the death plays
        // the FinalMoan clip.
        Run("wait 3");
        player.TakeDamage(500f, enemy);
        Assert.Contains(sources, s => s.lastOneShot != null && s.lastOneShot.name == "FinalMoan");
    }
}
