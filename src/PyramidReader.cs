/// <summary>The pyramid reader factory and log that the terrain module sets up at start.</summary>
internal static class PyramidReader
{
    public static readonly ReadContext Factory = new ReadContext();

    public static readonly LogChannel Log = LogFactory.GetLog("Tinman.Terrain.Pyramid.Reader");
}
