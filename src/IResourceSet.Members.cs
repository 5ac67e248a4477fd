internal partial interface IResourceSet
{
    /// <summary>The megabytes in use (TotalMegabytes).</summary>
    int Used => TotalMegabytes;

    /// <summary>The megabytes available, the budget (UsedMegabytes).</summary>
    int Capacity => UsedMegabytes;

    /// <summary>The resource of the key (or of fallback when the key's fails) as a T, created when missing.</summary>
    T Acquire<T>(IComparableKey key, IComparableKey fallback) where T : class => (T)GetOrCreate(key, fallback);
}
