internal partial interface ISliceSource
{
    /// <summary>Moves whenever the slice may have changed, so owners can detect it with one comparison.</summary>
    int Version { get; }
}
