internal sealed partial class StreamCloser
{
    private BinaryStream stream;

    public StreamCloser(BinaryStream stream)
    {
        this.stream = stream;
    }

    /// <summary>
    /// Flushes the wrapped stream's pending output.
    /// </summary>
    public void Flush()
    {
        stream.FlushOutput();
    }
}
