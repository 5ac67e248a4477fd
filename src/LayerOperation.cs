/// <summary>The layer operation factory that the terrain module sets up at start.</summary>
internal static class LayerOperation
{
    public static readonly ReadContext Factory = new ReadContext();
}
