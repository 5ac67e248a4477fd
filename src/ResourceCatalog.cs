/// <summary>The resource catalog registry that the terrain module sets up at start.</summary>
internal static class ResourceCatalog
{
    public static readonly ReadContext Registry = new ReadContext();
}
