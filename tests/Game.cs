using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh engine with its own PlayerPrefs folder, and drives the game with the
/// example's typed commands.
/// </summary>
public abstract class Game : IDisposable
{
    readonly string prefsFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

    protected Game()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", prefsFolder);
        Engine.Reset();
        Engine.SeedRandom(7);
        // A new run of the program has given out no bot names yet.
        ((System.Collections.Generic.List<string>)typeof(ParseBotNames).GetField("returnedNames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        Player.RegisterScenes();
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(prefsFolder)) Directory.Delete(prefsFolder, true);
    }

    /// <summary>Carries out the commands and returns what they showed.</summary>
    protected static string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands) Player.Execute(command, output);
        return output.ToString();
    }

    /// <summary>Quits and starts the program again at the named scene; saved settings stay.</summary>
    protected static void Restart(string scene)
    {
        Engine.Reset();
        Engine.LoadScene(scene);
        Engine.Step();
    }

    protected static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
