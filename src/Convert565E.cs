/// <summary>16 bits per texel, 5-5-5-1 layout.</summary>
internal sealed class Convert565E : TexelBufferMixedAlpha
{
    #region Implementation
    protected override void WriteTexels(ColorBuffer dst, int xOff, int yOff)
    {
        long[] samples = dst.Samples;
        for (int y = 0; y < Height2; y++)
        {
            int offset = dst.Offset(xOff, yOff + y);
            for (int x = 0; x < Width2; x++)
            {
                // FromBgr565 decodes each 16-bit value read in row order.
                samples[offset] = PackedColor.FromBgr565(Data.ReadInt16(), flag);
                ++offset;
            }
        }
        // Resets Data to position 0 so later sequential reads or writes start at the first texel.
        Data.Rewind();
    }

    protected override void ReadTexels(ColorBuffer src, int xOff, int yOff)
    {
        long[] samples = src.Samples;
        for (int y = 0; y < Height2; y++)
        {
            int offset = src.Offset(xOff, yOff + y);
            // The cast to short keeps the low 16 bits of the ToArgb1555 result.
            for (int x = 0; x < Width2; x++)
                Data.PutShort((short)PackedColor.ToArgb1555(samples[offset++], flag));
        }
        Data.Rewind();
    }
    #endregion

    #region Ctor
    /// <summary>
    /// With planes of 5, 5, 5 and 1 bits, a texel of 0x8001 splits into plane values 1, 0, 0 and 1.
    /// </summary>
    internal Convert565E(int width, int height, [Borrowed] SampleLevel mipmap) :
      base(width, height, PixelFormat.Argb1555, mipmap, 5, 5, 5, 1)
    {
    }
    #endregion
}
