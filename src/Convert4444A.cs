/// <summary>32 bits per texel, 10-10-10-2 layout.</summary>
internal sealed class Convert4444A : TexelBufferUnifierAlpha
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
				// Each 32-bit value from Data becomes one sample, with flag passed through to the
				// decoder.
				samples[offset] = PackedColor.FromRgb2101010(Data.ReadInt32(), flag);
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
			for (int x = 0; x < Width2; x++)
				Data.PutInt32(PackedColor.ToArgb2101010(samples[offset++], flag));
		}
		// Leaves Data at position 0 for the next sequential pass.
		Data.Rewind();
	}
	#endregion

	#region Ctor
	/// <summary>
	/// Seven planes, six of 5 bits then one of 2, at shifts 0, 5, 10, 15, 20, 25 and 30, filling 32
	/// bits; the trailing 0 adds no plane.
	/// </summary>
	internal Convert4444A(int width, int height, [Borrowed] SampleLevel mipmap) :
		base(width, height, PixelFormat.Argb2101010, mipmap, 5, 5, 5, 5, 5, 5, 2, 0)
	{
	}
	#endregion
}
