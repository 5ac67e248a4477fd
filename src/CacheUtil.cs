using System;

/// <summary>Queries on the tiles a PyramidCache keeps for a source.</summary>
internal static class CacheUtil
{
    public static readonly LogChannel LogSource = LogFactory.GetChannel("Tinman.Terrain.Pyramids.Cache");

    /// <summary>True when the tile is cached for the id or the source has it.</summary>
    public static bool Contains(PyramidCache cache, IRenderTarget source, int id, Orientation face, int level, int x, int y)
    {
        PyramidSourceData store = cache.FindStore(id);
        if (store != null && store.Contains(face, level, x, y))
        {
            return true;
        }
        return source.Contains(face, level, x, y);
    }
}
