/// <summary>
/// Converts planar elevation or displacement bytes, one to three bytes per sample, to and from a
/// region's integer grid. The elevation flag picks TintGrid or SlopeGrid and makes Kind report
/// Elevation or Displacement. bpp sets both the channel count and the full-scale value: 255, 65535
/// or 16777215. Render and RenderReversed both map samples linearly onto the span between the
/// indices of range.Min and range.Max, rounding to nearest, and leave the stream position after all
/// bpp planes. Decode and Encode store bpp minus one and the flag.
/// </summary>
internal sealed class ElevationFormat : HeightmapFormat
{
    private int bpp;
    private bool elevation;

    public override int ChannelCount => bpp;

    public override BufferOptions Kind => elevation ? BufferOptions.Elevation : BufferOptions.Displacement;

    public override int ChildCount => 3;

    public override void Render(ByteBuffer input, HeightmapRegion region, VerticalRange range)
    {
        var buffer = elevation ? region.TintGrid : region.SlopeGrid;

        var sourceElevationOffset = range.ValueToIndex(range.Min);
        var dest = range.ValueToIndex(range.Max) - sourceElevationOffset;
        // This is half the span, rounded up, and it is added before dividing so that
        // RenderReversed rounds to nearest instead of truncating.
        var destDelta = (dest + 1L) / 2L;

        if (bpp == 3)
        {
            sourceElevationOffset -= sourceElevationOffset + ((-sourceElevationOffset * 16777215L + destDelta) / dest * dest + 8388607L) / 16777215L;
        }
        else if (bpp == 2)
        {
            sourceElevationOffset -= sourceElevationOffset + ((-sourceElevationOffset * 65535L + destDelta) / dest * dest + 32767L) / 65535L;
        }
        else
        {
            sourceElevationOffset -= sourceElevationOffset + ((-sourceElevationOffset * 255L + destDelta) / dest * dest + 127L) / 255L;
        }

        // Input bytes are planar: the most significant byte of every pixel sits in one plane of
        // width times height bytes, and the next byte sits one plane later. So offset moves one
        // byte per pixel, and the other bytes are read at plus one plane and plus two planes, with
        // no row padding in the input.
        var offset = input.Position;
        var width = region.Width;
        var height = region.Height;

        var src = buffer.Samples;
        var plane = width * height;
        for (var y = 0; y < height; y++)
        {
            var destOffset = buffer.Offset(y);
            if (bpp == 3)
            {
                for (var x = 0; x < width; x++)
                {
                    int sample = (input.GetByteAt(offset) << 16) & 0xFF0000;
                    sample = sample | (input.GetByteAt(offset + plane) << 8) & 0xFF00;
                    sample = sample | input.GetByteAt(offset + plane * 2) & 0xFF;
                    offset++;

                    src[destOffset++] = (int)(sourceElevationOffset + (sample * dest + 8388607L) / 16777215L);
                }
            }
            else if (bpp == 2)
            {
                for (var x = 0; x < width; x++)
                {
                    int sample = (input.GetByteAt(offset) << 8) & 0xFF00;
                    sample = sample | input.GetByteAt(offset + plane) & 0xFF;
                    offset++;

                    // Adding half the full scale before dividing rounds to nearest. For example,
                    // with a span of 1000, a sample of 32768 gives (32768*1000+32767)/65535 = 500
                    // above the offset.
                    src[destOffset++] = (int)(sourceElevationOffset + (sample * dest + 32767L) / 65535L);
                }
            }
            else
            {
                for (var x = 0; x < width; x++)
                {
                    int sample = input.GetByteAt(offset) & 0xFF;
                    offset++;

                    src[destOffset++] = (int)(sourceElevationOffset + (sample * dest + 127L) / 255L);
                }
            }
        }

        // By now offset has moved one plane past its start, so skipping the remaining bpp minus
        // one planes leaves the stream after the whole sample. For bpp 2 and a 4 by 3 region, the
        // position ends 24 bytes after the start.
        input.Position = offset + plane * (bpp - 1);
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        // Version 1 streams carry no fields and mean 16-bit elevation. Version 2 stores only the
        // byte count minus one, and later versions also store the elevation flag.
        if (version == 1)
        {
            bpp = 2;
            elevation = true;
        }
        else if (version == 2)
        {
            bpp = stream.ReadSByte() + 1;
            elevation = true;
        }
        else
        {
            bpp = stream.ReadSByte() + 1;
            elevation = stream.ReadBoolean();
        }

        return this;
    }

    public override bool Equals(ISurface other)
    {
        if (object.ReferenceEquals(other, this))
            return true;

        if (!(other is ElevationFormat elevationFormat))
            return false;

        // Two formats are equal when their byte count and layer choice match, even if they are
        // separate instances.
        return bpp == elevationFormat.bpp && elevation == elevationFormat.elevation;
    }

    public override void RenderReversed(HeightmapRegion region, ByteBuffer output, VerticalRange range)
    {
        var buffer = elevation ? region.TintGrid : region.SlopeGrid;

        var sourceElevationOffset = range.ValueToIndex(range.Min);
        var dest = range.ValueToIndex(range.Max) - sourceElevationOffset;
        var destDelta = (dest + 1L) / 2L;

        var offset = output.Position;
        var width = region.Width;
        var height = region.Height;

        var src = buffer.Samples;
        var plane = width * height;
        for (var y = 0; y < height; y++)
        {
            var srcOffset = buffer.Offset(y);
            if (bpp == 3)
            {
                for (var x = 0; x < width; x++)
                {
                    // This is the inverse of Render. The sample's distance above the range start
                    // is scaled to full scale, rounded with destDelta and clamped, so heights
                    // outside the range saturate at 0 or 16777215.
                    int sample = (int)MathUtil.Clamp(((src[srcOffset++] - sourceElevationOffset) * 16777215L + destDelta) / dest, 0L, 16777215L);

                    output.SetByteAt(offset, (sbyte)(sample >> 16));
                    output.SetByteAt(offset + plane, (sbyte)(sample >> 8));
                    output.SetByteAt(offset + plane * 2, (sbyte)sample);
                    offset++;
                }
            }
            else if (bpp == 2)
            {
                for (var x = 0; x < width; x++)
                {
                    int sample = (int)MathUtil.Clamp(((src[srcOffset++] - sourceElevationOffset) * 65535L + destDelta) / dest, 0L, 65535L);

                    output.SetByteAt(offset, (sbyte)(sample >> 8));
                    output.SetByteAt(offset + plane, (sbyte)sample);
                    offset++;
                }
            }
            else
            {
                for (var x = 0; x < width; x++)
                {
                    // With a span of 1000 and a sample 500 above the start, (500*255+500)/1000
                    // gives 128.
                    int sample = (int)MathUtil.Clamp(((src[srcOffset++] - sourceElevationOffset) * 255L + destDelta) / dest, 0L, 255L);

                    output.SetByteAt(offset, (sbyte)sample);
                    offset++;
                }
            }
        }

        // Leaves the output position after all bpp planes, as Render does for its input.
        output.Position = offset + plane * (bpp - 1);
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        // Always written in the layout Decode expects for versions above 2: the byte count minus
        // one, then the flag.
        stream.WriteSByte((sbyte)(bpp - 1));
        stream.WriteBoolean(elevation);
    }

    [Constructor]
    public ElevationFormat()
        : base(ElevationDescriptor)
    {
    }

    /// <summary>
    /// The factory and the registry use this to build a format directly; the parameterless
    /// constructor leaves the fields for Decode to fill.
    /// </summary>
    internal ElevationFormat(int bpp, bool elevation)
        : base(ElevationDescriptor)
    {
        this.bpp = bpp;
        this.elevation = elevation;
    }

    public static readonly ReadContext ElevationDescriptor = new ComponentFormatOf<ElevationFormat>("HeightmapFormat_Elevation", 59);
}
