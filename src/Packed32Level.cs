/// <summary>Texel buffers of one 32-bit word a texel, split into up to eight bit planes.</summary>
internal abstract class Packed32Level : TexelBufferUnifierAlpha
{
    protected Packed32Level(int width, int height, PixelFormat format, [Borrowed] SampleLevel mipmap, int colorbits,
                            int alpha_bits_0 = 0, int alpha_bits_1 = 0, int alpha_bits_2 = 0, int alpha_bits_3 = 0,
                            int alpha_bits_4 = 0, int alpha_bits_5 = 0, int alpha_bits_6 = 0)
        : base(width, height, format, mipmap, colorbits, alpha_bits_0, alpha_bits_1, alpha_bits_2, alpha_bits_3,
            alpha_bits_4, alpha_bits_5, alpha_bits_6)
    {
    }
}
