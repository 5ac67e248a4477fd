/// <summary>The tree node descriptor that the terrain module sets up at start.</summary>
internal static class TreeNode
{
    public static readonly ReadContext Descriptor = new ReadContext();
}
