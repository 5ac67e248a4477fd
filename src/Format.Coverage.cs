/// <summary>
/// Converts a one-byte-per-pixel coverage plane to and from a region's Heights buffer. Render
/// scales each byte with ScaleTo85 and allocates the Heights buffer only once a sample below
/// 1073741823 appears, so a region where no sample falls below it keeps no samples. RenderReversed
/// writes bytes with all bits set when no buffer exists, and otherwise clamps each sample and
/// scales it back with ScaleTo5Bit. Decode returns the shared Instance, and Equals accepts any
/// CoverageFormat.
/// </summary>
internal sealed class CoverageFormat : HeightmapFormat
{
    public override ConfigValue ToConfig()
    {
        return ConfigValue.NullValue;
    }

    public override int ChannelCount => 1;

    public override BufferOptions Kind => BufferOptions.Coverage;

    public override void Render(ByteBuffer input, HeightmapRegion region, VerticalRange range)
    {
        var width = region.Width;
        var height = region.Height;
        var full = true;
        // If a buffer is already allocated, the loop starts with it and writes every sample,
        // whether or not it is below the threshold.
        var buffer = region.HeightsIfAllocated == null ? null : region.HeightsIfAllocated.Samples;

        for (var y = 0; y < height; y++)
        {
            var offset = region.Offset(y);
            for (var x = 0; x < width; x++)
            {
                var value = ChannelScale.ScaleTo85(input.ReadByte() & 255);

                // A value below the threshold forces the buffer into existence through
                // region.Heights. A value at or above the threshold is dropped while no buffer
                // exists, but the offset still advances.
                if (value < 1073741823)
                {
                    full = false;
                    if (buffer == null)
                        buffer = region.Heights.Samples;
                }
                else if (buffer == null)
                {
                    offset++;
                    continue;
                }

                buffer[offset++] = value;
            }
        }

        // This is reached only when no sample fell below the threshold, so the Coverage layer is
        // reset to the region's width and height instead of keeping samples.
        if (full)
            region.ResetLayers(false, width, height, BufferOptions.Coverage, 0, 0, 1);
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        return Instance;
    }

    public override bool Equals(ISurface other)
    {
        if (object.ReferenceEquals(other, this))
            return true;

        return other is CoverageFormat;
    }

    public override void RenderReversed(HeightmapRegion region, ByteBuffer output, VerticalRange range)
    {
        var coverage = region.HeightsIfAllocated;
        var encodeWidth = region.Width;
        var encodeHeight = region.Height;

        // No allocated buffer means full coverage, which is written as one byte with all bits set
        // for each pixel, width times height bytes in all.
        if (coverage == null)
        {
            for (var i = encodeHeight * encodeWidth; i > 0; i--)
            {
                output.PutByte((sbyte)(-1));
            }

            return;
        }

        var encodeData = coverage.Samples;

        for (var yStart = 0; yStart < encodeHeight; yStart++)
        {
            var offset = coverage.Offset(yStart);
            for (var x = 0; x < encodeWidth; x++)
            {
                output.PutByte((sbyte)ChannelScale.ScaleTo5Bit(MathUtil.Clamp(encodeData[offset++], 0, 1073741823)));
            }
        }
    }

    [Constructor]
    public CoverageFormat()
        : base(CoverageDescriptor)
    {
    }

    public static readonly ReadContext CoverageDescriptor = new ComponentFormatOf<CoverageFormat>("HeightmapFormat_Coverage", 58);

    [Singleton]
    internal static readonly ISurface Instance = new CoverageFormat();
}
