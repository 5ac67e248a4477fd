/// <summary>The tree builder descriptor that the terrain module sets up at start.</summary>
internal static class TreeBuilder
{
    public static readonly ReadContext Descriptor = new ReadContext();
}
