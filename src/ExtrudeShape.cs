/// <summary>The log and descriptor of the extrude shape that the terrain module sets up at start.</summary>
internal static class ExtrudeShape
{
    public static readonly LogChannel Log = LogFactory.GetLog("Tinman.Terrain.Shapes.Extrude");

    public static readonly ReadContext Descriptor = new ReadContext();
}
