/// <summary>The image settings descriptor that the terrain module sets up at start.</summary>
internal static class ImageSettings
{
    public static readonly ReadContext Descriptor = new ReadContext();
}
