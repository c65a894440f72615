using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's scenes with its commands, with the persistent data folder in a temporary one.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test gets a new temporary folder, so one test's save and settings never reach another.
    /// </summary>
    protected readonly string data = Directory.CreateTempSubdirectory("rendazo").FullName;

    /// <summary>
    /// Set before any Run, so the game reads and writes its data in that folder.
    /// </summary>
    protected GameTest() => Environment.SetEnvironmentVariable("RENDAZO_DATA", data);

    // Starts the program afresh and runs the commands; returns what it printed.
    protected static string Run(string commands) => Capture(() => Program.Run(new StringReader(commands)));

    // Runs more commands in the game that is running.
    protected static string Do(string commands) => Capture(() => { foreach (string line in commands.Split('\n')) Program.Execute(line.Trim()); });

    // Runs more commands, and fails (rather than hangs) when they do not end within the seconds given.
    protected static string DoWithin(int seconds, string commands)
    {
        var run = System.Threading.Tasks.Task.Run(() => Do(commands));
        Assert.True(run.Wait(TimeSpan.FromSeconds(seconds)), "The game hung");
        return run.Result;
    }

    static string Capture(Action action)
    {
        var output = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(output);
        // Console.Out is put back even when the commands throw.
        try { action(); } finally { Console.SetOut(old); }
        // Any "Exception" in the printed output fails the test, even if the commands carried on.
        Assert.DoesNotContain("Exception", output.ToString());
        return output.ToString();
    }

    protected static GameManager Game => GameManager.control;
    protected static GameObject Find(string name) => Scenes.Find(name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static Player2D Player => Get<Player2D>("Player");

    // Puts the player at x on the ground (a new game in LEVEL 1 when none runs yet).
    protected static void StandAt(float x, float y = 0)
    {
        // Only the first call starts a new game; later calls just move the player.
        if (Find("Player") == null) Run("click New\nwait 0.5");
        Find("Player").transform.position = new Vector3(x, y);
        // Lets physics settle at the new spot.
        Do("wait 0.1");
    }

    // The mouse command that points at a world position (the camera follows the player).
    protected static string MouseAt(float x, float y)
    {
        Vector3 cam = Find("Main Camera").transform.position;
        // The screen is 1920 by 1080, and the view reaches 8 units up and 8·16/9 across from its
        // centre. The camera's own point maps to (960, 540), and a point 8 above it maps to y
        // 1080.
        return $"mouse {((x - cam.x) / (8 * 16f / 9) + 1) / 2 * 1920} {((y - cam.y) / 8 + 1) / 2 * 1080}";
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(data, true);
    }
}
