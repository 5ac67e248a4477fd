internal sealed partial class TerrainLayer2
{
    /// <summary>The type descriptor that the resource package sets up at start.</summary>
    public static readonly ReadContext TypeInfo = new ReadContext();
}
