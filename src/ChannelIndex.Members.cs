internal sealed partial class ChannelIndex
{
    /// <summary>The channels the index holds.</summary>
    public BufferOptions Options => _flags;
}
