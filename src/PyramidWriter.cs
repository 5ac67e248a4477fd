/// <summary>The pyramid writer factory that the terrain module sets up at start.</summary>
internal static class PyramidWriter
{
    public static readonly ReadContext Factory = new ReadContext();
}
