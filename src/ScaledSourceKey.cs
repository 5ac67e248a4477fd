using System;
using System.Runtime.CompilerServices;

[TestHook]
[Flag]
[Inline]
internal struct ScaledSourceKey : IEquatable<ScaledSourceKey>
{
    public readonly float Scale;
    public readonly IVersionStamp Source;
    private readonly int hash;

    public bool Equals(ScaledSourceKey other)
    {
        // Sources are compared by reference; the scale is compared exactly as a float.
        return this.Scale == other.Scale && this.Source == other.Source;
    }

    public override int GetHashCode()
    {
        return hash;
    }
}
