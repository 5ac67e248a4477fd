internal abstract partial class BlockProcessorBase : IByteStream
{
    protected BlockProcessorBase()
    {
    }

    public abstract int Length { get; }

    public abstract IByteStream Copy();

    public abstract sbyte[] ToByteArray(sbyte[] output = null, int offset = 0);

    public abstract ByteBuffer ProcessBlock(ByteBuffer buffer = null);

    public abstract IByteStream UpdateWith(ByteBuffer buffer);

    public abstract IByteStream UpdateBytes(sbyte[] data, int offset = 0, int length = -1);

    /// <summary>
    /// Create always hands back a new Md5Digest, so callers that ask this base type for a stream
    /// get that concrete processor behind IByteStream.
    /// </summary>
    [Factory]
    public static IByteStream Create()
    {
        return new Md5Digest();
    }
}
