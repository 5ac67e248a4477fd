/// <summary>
/// Memory use tracking, reset at shutdown. Leak tracking is done by
/// <see cref="DisposableBase"/>.LeakTrackingEnabled; no counters are kept here, so
/// <see cref="Reset"/> has nothing to clear.
/// </summary>
internal static class MemoryTracker
{
    public static void Reset()
    {
    }
}
