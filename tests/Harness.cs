using System;
using System.IO;
using System.Linq;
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

    /// <summary>
    /// Frames at the pace of the clock, as on a device, until the condition holds: the game spaces its
    /// requests and polls in real seconds, so frames run ahead of the clock would starve them. Past the
    /// given seconds it answers false, or, given a failure, fails the job naming it, the views shown and
    /// the errors caught.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds = 30f, string failure = null)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        float start = Time.time;
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
            {
                if (failure != null)
                    Xunit.Assert.Fail(failure + "; shown: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<BaseView>().Where(v => v.IsVisible).Select(v => v.Name))
                        + "; " + string.Join("; ", EngineLoop.Exceptions));
                return false;
            }
            EngineLoop.Step();
            double ahead = Time.time - start - clock.Elapsed.TotalSeconds;
            if (ahead > 0) System.Threading.Thread.Sleep((int)(ahead * 1000));
        }
        return true;
    }
}
