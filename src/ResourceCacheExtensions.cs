/// <summary>
/// GetOrThrow returns the acquired resource or throws a GraphicsException carrying the cache's
/// recorded error for that key. GetOrFallback returns the acquired font, or acquires
/// FontHandle.Default when the key yields nothing.
/// </summary>
internal static class ResourceCacheExtensions
{
    [Configure]
    public static IGridCell GetOrThrow(this IResourceSet cache, IComparableKey key)
    {
        IGridCell resource;

        if ((resource = cache.Acquire(key)) != null)
            return resource;

        var error = cache.GetError(key);

        throw GraphicsException.Create2("IResourceCacheExtensions.Own", "Failed to create resource object.", error);
    }

    [Configure]
    public static FontHandle GetOrFallback(this IResourceSet cache, IComparableKey key)
    {
        FontHandle font;

        if ((font = (FontHandle)cache.Acquire(key)) != null)
            return font;

        return (FontHandle)cache.Acquire(FontHandle.Default);
    }
}
