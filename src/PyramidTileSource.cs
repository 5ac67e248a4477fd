/// <summary>The log of the pyramid tile sources.</summary>
internal static class PyramidTileSource
{
    public static readonly LogChannel Log = LogFactory.GetLog("Tinman.Terrain.Pyramid.TileSource");
}
