/// <summary>32 bits per texel, 8-8-8-8 layout.</summary>
internal sealed class Convert8888D : TexelBufferUnifierAlpha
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
                // Each 32-bit value read in row order is decoded by FromAbgr8888 into one sample.
                samples[offset] = PackedColor.FromAbgr8888(Data.ReadInt32(), flag);
                ++offset;
            }
        }
        // Resets Data to position 0 so the next sequential pass starts at the first texel.
        Data.Rewind();
    }

    protected override void ReadTexels(ColorBuffer src, int xOff, int yOff)
    {
        long[] samples = src.Samples;
        for (int y = 0; y < Height2; y++)
        {
            int offset = src.Offset(xOff, yOff + y);
            // Each sample is packed by ToAbgr8888 into one 32-bit value.
            for (int x = 0; x < Width2; x++)
                Data.PutInt32(PackedColor.ToAbgr8888(samples[offset++], flag));
        }
        Data.Rewind();
    }
    #endregion

    #region Ctor

    /// <summary>
    /// The four zero widths add no plane, so there are four 8-bit planes at shifts 0, 8, 16 and 24;
    /// a texel of 0x11223344 yields plane bytes 0x44, 0x33, 0x22 and 0x11.
    /// </summary>
    internal Convert8888D(int width, int height, [Borrowed] SampleLevel mipmap) :
      base(width, height, PixelFormat.Abgr8888, mipmap, 8, 8, 8, 8, 0, 0, 0, 0)
    {
    }
    #endregion
}
