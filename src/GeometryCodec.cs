/// <summary>The two geometry schemas that the resource package sets up at start.</summary>
internal static class GeometryCodec
{
    public static readonly ReadContext Schema1 = new ReadContext();

    public static readonly ReadContext Schema2 = new ReadContext();
}
