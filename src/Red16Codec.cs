/// <summary>
/// Each texel is one unsigned 16-bit red value, kept linear (data such as elevation); green and
/// blue read back as zero.
/// </summary>
internal sealed class Red16Codec : Packed16Level
{
    protected override void WriteTexels(ColorBuffer buffer, int left, int top)
    {
        long[] samples = buffer.Samples;
        for (int i = 0; i < Height2; i++)
        {
            int offset = buffer.Offset(left, top + i);
            for (int j = 0; j < Width2; j++)
                samples[offset++] = PackedColor.FromChannels(Data.ReadInt16() & 0xFFFF, 0, 0);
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
                Data.PutShort((short)PackedColor.GetRed16(samples[offset++]));
        }
        Data.Rewind();
    }

    internal Red16Codec(int width, int height, [Borrowed] SampleLevel parent)
        : base(width, height, PixelFormat.R16, parent, 8, 8, 0, 0)
    {
    }
}
