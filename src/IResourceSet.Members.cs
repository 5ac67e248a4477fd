internal partial interface IResourceSet
{
    /// <summary>The megabytes in use (UsedMegabytes).</summary>
    int Used => UsedMegabytes;

    /// <summary>The megabytes available, the budget (TotalMegabytes).</summary>
    int Capacity => TotalMegabytes;

    /// <summary>The resource of the key (or of fallback when the key's fails) as a T, created when missing.</summary>
    T Acquire<T>(IComparableKey key, IComparableKey fallback) where T : class => (T)GetOrCreate(key, fallback);
}
