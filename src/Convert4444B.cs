/// <summary>32 bits per texel, 10-10-10-2 layout.</summary>
internal sealed class Convert4444B : TexelBufferUnifierAlpha
{
	#region Implementation
	protected override void WriteTexels(ColorBuffer dst, int xOff, int yOff)
	{
		long[] samples = dst.Samples;
		for (int y = 0; y < Height2; y++)
		{
			// The row start comes from dst.Offset, so the color buffer's own stride applies, while
			// Data is read with no gap between rows.
			int offset = dst.Offset(xOff, yOff + y);
			for (int x = 0; x < Width2; x++)
			{
				samples[offset] = PackedColor.FromBgr2101010(Data.ReadInt32(), flag);
				++offset;
			}
		}
		Data.Rewind();
	}

	protected override void ReadTexels(ColorBuffer src, int xOff, int yOff)
	{
		long[] samples = src.Samples;
		for (int y = 0; y < Height2; y++)
		{
			int offset = src.Offset(xOff, yOff + y);
			// Writes one 32-bit value per sample, row by row, so Width2 times Height2 texels are
			// put before the rewind.
			for (int x = 0; x < Width2; x++)
				Data.PutInt32(PackedColor.ToRgb2101010(samples[offset++], flag));
		}
		Data.Rewind();
	}
	#endregion

	#region Ctor
	/// <summary>
	/// Uses the same seven-plane split as Convert4444A; the 2-bit plane at shift 30 is extracted
	/// with mask 3 &lt;&lt; 30.
	/// </summary>
	internal Convert4444B(int width, int height, [Borrowed] SampleLevel mipmap) :
		base(width, height, PixelFormat.Rgb2101010, mipmap, 5, 5, 5, 5, 5, 5, 2, 0)
	{
	}
	#endregion
}
