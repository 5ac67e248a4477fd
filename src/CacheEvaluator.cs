using System;

/// <summary>Fills tiles from a PyramidCache, asking the source only on a miss.</summary>
internal static class CacheEvaluator<TBuffer> where TBuffer : class
{
    /// <summary>
    /// A cached tile is read from the cache. Otherwise the source fills the buffer, and a tile the
    /// source delivered completely is stored in the cache for the next request.
    /// </summary>
    public static Result Evaluate(PyramidCache cache, IRenderSurface<TBuffer> source, int id, Orientation face, int level, int x, int y, TBuffer buffer, int offsetX, int offsetY)
    {
        PyramidSourceData store = cache.GetStore(id, source);
        ColorBuffer pixels = buffer as ColorBuffer;
        if (pixels != null && store.Contains(face, level, x, y))
        {
            return store.RenderAt(face, level, x, y, pixels, offsetX, offsetY);
        }
        Result result = source.RenderAt(face, level, x, y, buffer, offsetX, offsetY);
        if (pixels != null && (result == Result.Ok || result == Result.Success || result == Result.Complete))
        {
            store.Draw(face, level, x, y, pixels, offsetX, offsetY);
        }
        return result;
    }
}
