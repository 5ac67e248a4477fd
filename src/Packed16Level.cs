/// <summary>Texel buffers of one 16-bit word a texel, split into up to four bit planes.</summary>
internal abstract class Packed16Level : TexelBufferMixedAlpha
{
    protected Packed16Level(int width, int height, PixelFormat format, [Borrowed] SampleLevel mipmap, int colorbits,
                            int alpha_bits_0 = 0, int alpha_bits_1 = 0, int alpha_bits_2 = 0)
        : base(width, height, format, mipmap, colorbits, alpha_bits_0, alpha_bits_1, alpha_bits_2)
    {
    }
}
