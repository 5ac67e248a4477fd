/// <summary>
/// Each texel is one byte: a gray level, or a red level when the buffer is red-only. Encoded as
/// a single plane, filtered and range-coded like the planes of the packed buffers.
/// </summary>
internal sealed class Gray8Codec : SampleLevel
{
    private readonly bool redOnly;

    protected override void WriteLevel(ByteBuffer src, int xOff, int yOff, int srcW, int srcH, ByteBuffer tmp)
    {
        RangeCoder.Decompress(src, tmp.Rewind());
        PredictiveFilter.FilterForward(tmp.Flip(), 0, srcW, srcH);
        for (int i = 0; i < srcH; i++)
        {
            Data.Position = (yOff + i) * rowBytes + xOff;
            for (int x = 0; x < srcW; x++)
                Data.PutByte(tmp.ReadByte());
        }
        Data.Rewind();
    }

    protected override int EncodeLevel(ByteBuffer buf, int xOff, int yOff, int srcW, int srcH, ByteBuffer tmp)
    {
        tmp.Rewind();
        for (int i = 0; i < srcH; i++)
        {
            Data.Position = (yOff + i) * rowBytes + xOff;
            for (int x = 0; x < srcW; x++)
                tmp.PutByte(Data.ReadByte());
        }
        PredictiveFilter.FilterInverse(tmp, 0, srcW, srcH);
        int dataSize = RangeCoder.CompressWithOffset(tmp.Flip(), buf, 0);
        Data.Rewind();
        return dataSize;
    }

    protected override void WriteTexels(ColorBuffer buffer, int left, int top)
    {
        long[] samples = buffer.Samples;
        for (int i = 0; i < Height2; i++)
        {
            int offset = buffer.Offset(left, top + i);
            for (int j = 0; j < Width2; j++)
            {
                int level = Data.ReadByte() & 0xFF;
                samples[offset++] = PackedColor.FromRgb24(redOnly ? level << 16 : level * 0x10101, flag);
            }
        }
        Data.Rewind();
    }

    protected override void ReadTexels(ColorBuffer buffer, int left, int top)
    {
        long[] samples = buffer.Samples;
        for (int i = 0; i < Height2; i++)
        {
            int offset = buffer.Offset(left, top + i);
            for (int j = 0; j < Width2; j++)
            {
                long color = samples[offset++];
                int level = redOnly ? PackedColor.GetRed16(color) : PackedColor.ToLuma(color);
                Data.PutByte((sbyte)(((flag ? Color.LinearToGamma(level) : level) + 128) / 257));
            }
        }
        Data.Rewind();
    }

    protected override ByteBuffer CreateScratch() { return ByteBuffer.Allocate(Width2 * Height2); }

    internal Gray8Codec(int width, int height, [Borrowed] SampleLevel parent, bool redOnly)
        : base(width, height, redOnly ? PixelFormat.R8 : PixelFormat.Luminance8, parent)
    {
        this.redOnly = redOnly;
    }
}
