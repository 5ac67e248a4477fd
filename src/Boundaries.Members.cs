internal partial struct Boundaries<T0>
{
    /// <summary>The node index.</summary>
    public int Node => Position;

    public int Context => Width;

    /// <summary>True for the default value, which belongs to no tree.</summary>
    public bool IsEmpty => Owner == null;
}
