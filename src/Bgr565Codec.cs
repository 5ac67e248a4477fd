/// <summary>
/// Each texel is one 16-bit word, 5-6-5 with red in the high bits and blue in the low bits (the
/// DDS R5G6B5 layout); always opaque.
/// </summary>
internal sealed class Bgr565Codec : Packed16Level
{
    protected override void WriteTexels(ColorBuffer buffer, int left, int top)
    {
        long[] samples = buffer.Samples;
        for (int i = 0; i < Height2; i++)
        {
            int offset = buffer.Offset(left, top + i);
            for (int j = 0; j < Width2; j++)
                samples[offset++] = PackedColor.FromRgb565Opaque(Data.ReadInt16(), flag);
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
                Data.PutShort((short)PackedColor.ToRgb565(samples[offset++], flag));
        }
        Data.Rewind();
    }

    internal Bgr565Codec(int width, int height, [Borrowed] SampleLevel parent)
        : base(width, height, PixelFormat.Bgr565, parent, 5, 6, 5, 0)
    {
    }
}
