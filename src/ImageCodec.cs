/// <summary>The image codec descriptor that the terrain module sets up at start.</summary>
internal static class ImageCodec
{
    public static readonly ReadContext Descriptor = new ReadContext();
}
