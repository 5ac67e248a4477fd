/*
 * Resource key for which Equals(IComparableKey) treats every PlainFillKey as equal, with one fixed
 * hash. Create turns the context's Surface into a data stream.
 */
using System;

internal sealed class PlainFillKey : IComparableKey, IEquatable<IComparableKey>
{
    public IGridCell Create(RenderContext context)
    {
        return context.Surface.ToDataStream();
    }

    public bool Equals(IComparableKey other)
    {
        return other is PlainFillKey;
    }

    public override int GetHashCode()
    {
        return 1490393271;
    }
}
