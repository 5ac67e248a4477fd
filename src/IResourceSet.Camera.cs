internal partial interface IResourceSet
{
    /// <summary>The resource of the key, made on first use, or the fallback's (GetOrCreate).</summary>
    IGridCell Get(IComparableKey key, IComparableKey fallback) => GetOrCreate(key, fallback);
}
