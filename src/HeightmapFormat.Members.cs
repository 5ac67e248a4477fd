/// <summary>The surface view of a format: its planes, layers and whether it keeps alpha as read.</summary>
internal abstract partial class HeightmapFormat
{
    /// <summary>The byte planes per sample.</summary>
    public int Size => ChannelCount;

    /// <summary>True when the format's planes hold the samples as stored, so alpha needs no packing after reading.</summary>
    public bool IsLocked => IsPassthrough;

    /// <summary>The layers the format holds.</summary>
    public BufferOptions Options => Kind;
}
