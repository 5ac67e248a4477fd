using System.Threading;

/// <summary>
/// A number unique within the process, handed out in increasing order from 1.
/// </summary>
internal readonly struct UniqueId
{
    private static long last;

    public readonly long Value;

    private UniqueId(long value)
    {
        Value = value;
    }

    public static UniqueId Next()
    {
        return new UniqueId(Interlocked.Increment(ref last));
    }
}
