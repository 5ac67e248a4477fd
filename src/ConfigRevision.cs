using System.Threading;

/// <summary>
/// Hands out revision numbers for config tables and scopes. Each number is new across the whole
/// process, so a cached value tagged with one can tell when anything it depends on has changed.
/// </summary>
internal static class ConfigRevision
{
    private static int counter;

    public static int Next(object owner)
    {
        return Interlocked.Increment(ref counter);
    }

    public static int NextFor(object owner)
    {
        return Next(owner);
    }

    public static int GetOffset(object owner)
    {
        return Next(owner);
    }
}
