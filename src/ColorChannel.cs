/// <summary>The color channel descriptor that the terrain module sets up at start.</summary>
internal static class ColorChannel
{
    public static readonly ReadContext Descriptor = new ReadContext();
}
