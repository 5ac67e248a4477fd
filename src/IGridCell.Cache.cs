/// <summary>What a resource cache asks of a loaded entry.</summary>
internal partial interface IGridCell
{
    /// <summary>True while nothing binds the loaded resource, so the cache may evict it.</summary>
    bool CanEvict => !Validate();
}
