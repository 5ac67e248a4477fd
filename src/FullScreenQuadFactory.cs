/// <summary>
/// Creates a FullScreenQuad for the context's device. Every instance is equal to every other and
/// returns the same hash, so all of them act as one cache key.
/// </summary>
internal sealed class FullScreenQuadFactory : IComparableKey, System.IEquatable<IComparableKey>
{
    public IGridCell Create(RenderContext context)
    {
        return new FullScreenQuad(context.Device);
    }

    public bool Equals(IComparableKey other)
    {
        return (object)other is FullScreenQuadFactory;
    }

    public override int GetHashCode()
    {
        return 744090144;
    }
}
