using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Steps the engine stand-in's frames for the tests; one game process, as on a device.</summary>
public static class Harness
{
    static Harness()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineLoop.Step();
    }

    public static void Seconds(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end) EngineLoop.Step();
    }

    public static bool Until(Func<bool> condition, float seconds = 30f)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            EngineLoop.Step();
            System.Threading.Thread.Sleep(1);
        }
        return true;
    }
}
