/// <summary>What a resource cache asks of a loaded entry.</summary>
internal partial interface IGridCell
{
    /// <summary>True while the loaded resource is still valid, so the cache keeps it.</summary>
    bool ajec => Validate();
}
