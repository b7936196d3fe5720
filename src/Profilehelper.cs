using System.Collections.Generic;
using System.Diagnostics;

public enum ProfileTypes { Entire, Update, Draw, DrawPartial, DrawPartial2 }

/// <summary>
/// Times the parts of a frame while Enabled, and logs each timing.
/// </summary>
public static class Profilehelper
{
    public static bool Enabled;
    static Dictionary<ProfileTypes, Stopwatch> sm_timers;

    public static void Init()
    {
        sm_timers = new Dictionary<ProfileTypes, Stopwatch>();
    }

    public static void StartTimer(ProfileTypes type)
    {
        // Starting again replaces the stopwatch, so that type's timing restarts from zero.
        if (Enabled)
            sm_timers[type] = Stopwatch.StartNew();
    }

    public static void EndTimer(ProfileTypes type)
    {
        // Nothing stops the stopwatch, so ending twice logs a longer time. A type never started
        // logs nothing.
        if (Enabled && sm_timers.TryGetValue(type, out Stopwatch timer))
            Logger.Log(type + " " + timer.Elapsed.TotalMilliseconds + " ms");
    }
}
