/// <summary>The color space descriptor and registry that the terrain module sets up at start.</summary>
internal static class ColorSpace
{
    public static readonly ReadContext Descriptor = new ReadContext();

    public static readonly ReadContext Registry = new ReadContext();
}
