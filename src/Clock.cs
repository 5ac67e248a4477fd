using System;
using System.Diagnostics;

/// <summary>
/// Time sources of the runtime.
/// </summary>
internal static class Clock
{
    /// <summary>
    /// High-resolution monotonic ticks, for measuring durations.
    /// </summary>
    public static long Timestamp
    {
        get { return Stopwatch.GetTimestamp(); }
    }

    /// <summary>
    /// Monotonic milliseconds since the system started.
    /// </summary>
    public static long Milliseconds
    {
        get { return Environment.TickCount64; }
    }

    /// <summary>
    /// Wall-clock time as milliseconds since 1970-01-01 UTC, the unit of file timestamps.
    /// </summary>
    public static long Now
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
    }

    /// <summary>
    /// The current file timestamp (same unit as Now).
    /// </summary>
    public static long CurrentTicks
    {
        get { return Now; }
    }

    /// <summary>
    /// The store that checks the licence keys of the process.
    /// </summary>
    internal static LicenceStore kkq()
    {
        return new LicenceStore();
    }
}
