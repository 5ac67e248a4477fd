/// <summary>Looking a resource up in a render context's resources under the name the GUI calls.</summary>
internal static class ResourceSetLookup
{
    /// <summary>The resource of the key, made on first use, or of the fallback key when it cannot be made.</summary>
    public static IGridCell Lookup(this IResourceSet resources, IComparableKey key, IComparableKey fallback)
    {
        return resources.GetOrCreate(key, fallback);
    }
}
