/*
 * Checks the scene utilities of a Riverside battle: terrain detail settings, the villager and
 * escort characters, the title card and dummy camera, map icons, supply drop smoke, the cart wheel
 * and FindDeepChild. Most tests load the map with one bot a side and one ticket, step the engine
 * by frames or seconds, and read objects back by name.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using static MatchTests;

/// <summary>The scene utilities and ambient characters that the maps hold by their east edge.</summary>
public class UtilityTests : Game
{
    [Fact]
    public void TheTerrainTakesItsDetailSettingsFromThePrefsAndAgainOnReload()
    {
        // The terrain takes the prefs written before the battle when it loads. The show line
        // prints density to two decimals, so 0.8 appears as 0.80.
        PlayerPrefs.SetFloat("detailDistance", 200f);
        PlayerPrefs.SetFloat("detailDensity", 0.8f);
        Battle(MatchScene.Riverside, 1, 1);
        Assert.Contains("terrain: detail distance 200, density 0.80", Run("show"));

        PlayerPrefs.SetFloat("detailDistance", 300f);
        // LoadAllSettings reads the prefs again, so changing only detailDistance to 300 moves the
        // terrain to 300 without reloading the map.
        Run("call DetailDistanceIncrease.LoadAllSettings");
        Assert.Equal(300f, Find<Terrain>("Terrain").detailObjectDistance);
    }

    [Fact]
    public void ATankRunsOverTheVillagerAndDrivesOnThroughTheBody()
    {
        Battle(MatchScene.Riverside, 1, 1);
        NavMeshAgent villager = Find<NavMeshAgent>("Villager");
        Transform tank = GameObject.Find("MarkV_Tank").transform;
        // Console output goes to a buffer during the run so the tank's collision lines can be
        // counted. The finally restores the console even when the wait fails.
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            // The run is done once the tank is 5 m past the villager along z, with 10 s allowed.
            Assert.True(RunUntil(() => tank.position.z > villager.transform.position.z + 5f, 10f));
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.False(villager.enabled);
        Assert.Contains("Villager: down", Run("show"));
        // Exactly one collision line: the tank hits the villager once and drives on through the
        // body without logging further hits.
        Assert.Single(log.ToString().Split('\n'), line => line.Trim() == "MarkV_Tank collided with Hitbox");
    }

    [Fact]
    public void TheEscortChasesItsTargetAndStopsWithinItsStoppingDistance()
    {
        Battle(MatchScene.Riverside, 1, 1);
        Run("frames 1");
        BasicFollowAI escort = Find<BasicFollowAI>("Escort");
        Rigidbody tank = Find<Rigidbody>("MarkV_Tank");
        NavMeshAgent agent = escort.GetComponent<NavMeshAgent>();
        Animator animator = escort.GetComponent<Animator>();
        // At start the escort runs at full forward input, and its agent's destination matches the
        // tank along z.
        Assert.Equal(1f, animator.GetFloat("InputVertical"));
        Assert.Equal(tank.transform.position.z, agent.destination.z, 1);

        // Stopping the tank lets the escort catch up. Its input falls to 0 once it is within
        // stopping distance.
        tank.velocity = Vector3.zero;
        Assert.True(RunUntil(() => animator.GetFloat("InputVertical") == 0f, 10f));
        Vector3 stop = escort.transform.position;
        // After another second it must still be in reach and must not have moved at all.
        Run("wait 1");
        Assert.True(Vector3.Distance(stop, tank.transform.position) <= escort.stoppingDistance);
        Assert.Equal(stop, escort.transform.position);
    }

    [Fact]
    public void TheTitleCardHidesAfterItsDelayAndTheDummyCameraComesAfterTen()
    {
        Battle(MatchScene.Riverside, 1, 1);
        GameObject title = GameObject.Find("MapTitle");
        Transform vegetation = GameObject.Find("Vegetation").transform;
        // At 4.9 s the title and icons still show. By 5.1 s the title is hidden and gone from the
        // show output.
        Run("wait 4.9");
        Assert.True(title.activeSelf && GameObject.Find("MapIcons").activeSelf);
        Assert.DoesNotContain("MapTitle: Riverside", Run("wait 0.2", "show"));
        Assert.False(title.activeSelf);

        GameObject canvas = GameObject.Find("MapTitleCanvas");
        // Turning the canvas off and on brings the title back.
        canvas.SetActive(false);
        canvas.SetActive(true);
        Assert.True(title.activeSelf);

        Assert.Null(vegetation.Find("DummyCameraForMeshes"));
        // Five more seconds put the run past ten (5.1 + 5 = 10.1 s). By then the dummy camera
        // child exists, disabled, 10 m back along local z.
        Run("wait 5");
        Transform dummy = vegetation.Find("DummyCameraForMeshes");
        Assert.False(dummy.GetComponent<Camera>().enabled);
        Assert.Equal(new Vector3(0f, 0f, -10f), dummy.localPosition);
    }

    [Fact]
    public void TheMapBuildsItsIconsAndHidesOnlyTheListedMarkersAtStart()
    {
        Battle(MatchScene.Riverside, 1, 1);
        Transform icons = GameObject.Find("MapIcons").transform;
        // Icons are built as children in order, each named by its index and carrying the sprite of
        // its kind.
        Assert.Equal(new[] { "icon0:InfantryIcon", "icon1:TankIcon", "icon2:ObjectiveIcon" },
            Enumerable.Range(0, icons.childCount).Select(i => icons.GetChild(i).name + ":" + icons.GetChild(i).GetComponent<Image>().sprite.name));
        // Road marker renderers are all hidden, while vegetation renderers stay on.
        Assert.All(GameObject.Find("RoadMarkers").GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));
        Assert.All(GameObject.Find("Vegetation").GetComponentsInChildren<MeshRenderer>(), r => Assert.True(r.enabled));
    }

    [Fact]
    public void TheSupplyDropSmokesWhileAboveItsHeightAndStopsOnLanding()
    {
        Battle(MatchScene.Riverside, 1, 1);
        Run("frames 1");
        ParticleSystem smoke = Find<ParticleSystem>("Smoke");
        Assert.True(smoke.isPlaying);
        // The drop gets up to 20 s to fall. The smoke must stop, and the drop must end below 1 m.
        Assert.True(RunUntil(() => !smoke.isPlaying, 20f));
        Assert.True(smoke.transform.position.y < 1f);
    }

    [Fact]
    public void TheArrowKeysSpinTheWheelForwardsAndBack()
    {
        Battle(MatchScene.Riverside, 1, 1);
        Rigidbody wheel = Find<Rigidbody>("CartWheel");
        Run("hold UpArrow 50");
        Assert.True(wheel.angularVelocity.x < -9f);
        // The down hold is twice as long as the up hold because it first has to undo the forward
        // spin before passing 9 the other way.
        Run("hold DownArrow 100");
        Assert.True(wheel.angularVelocity.x > 9f);
    }

    [Fact]
    public void TheWheelSpinsUpAsFastWhetherFramesComeFasterOrSlowerThanPhysicsSteps()
    {
        Battle(MatchScene.Riverside, 1, 1);
        Rigidbody wheel = Find<Rigidbody>("CartWheel");
        // Resets the spin, holds UpArrow for about half a second at the given frame time and
        // returns the forward spin. Math.Round rounds halves to even: 0.02 gives 25 frames, 0.01
        // gives 50, and 0.04 gives 12.5, rounded to 12, so that case holds for 0.48 s. The finally
        // puts the frame time back to 0.02 even when a run fails.
        float SpinAfterHalfASecond(float frameTime)
        {
            wheel.angularVelocity = Vector3.zero;
            Engine.frameTime = frameTime;
            try { Run("hold UpArrow " + (int)Math.Round(0.5f / frameTime), "wait 0.04"); }
            finally { Engine.frameTime = 0.02f; }
            return -wheel.angularVelocity.x;
        }
        float spin = SpinAfterHalfASecond(0.02f);
        Assert.InRange(SpinAfterHalfASecond(0.01f), spin * 0.95f, spin * 1.05f);
        Assert.InRange(SpinAfterHalfASecond(0.04f), spin * 0.95f, spin * 1.05f);
    }

    [Fact]
    public void FindDeepChildSearchesBelowTheDirectChildren()
    {
        Battle(MatchScene.Riverside, 1, 1);
        Transform objectives = GameObject.Find("Objectives").transform;
        // IconAnchor sits under the first child, so it is found one level down. Bridge is a direct
        // child. Firespot is nowhere below Objectives, so the result is null.
        Assert.Same(objectives.GetChild(0).Find("IconAnchor"), objectives.FindDeepChild("IconAnchor"));
        Assert.Same(objectives.GetChild(1), objectives.FindDeepChild("Bridge"));
        Assert.Null(objectives.FindDeepChild("Firespot"));
    }
}
