/// <summary>64 bits per texel, converted to gamma color on decode.</summary>
internal sealed class Convert565C : TexelBufferUnifierQABGR
{
	#region Implementation

	protected override void WriteTexels(ColorBuffer dst, int xOff, int yOff)
	{
		long[] samples = dst.Samples;
		for (int y = 0; y < Height2; y++)
		{
			// The row start comes from dst.Offset, while Data is consumed sequentially, one 64-bit
			// value per texel.
			int offset = dst.Offset(xOff, yOff + y);
			for (int x = 0; x < Width2; x++)
			{
				// Decoded through ToGamma, with flag passed along.
				samples[offset] = PackedColor.ToGamma(Data.ReadInt64(), flag);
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
			// Each sample goes through SwapRedBlueConverted and is stored as 64 bits.
			for (int x = 0; x < Width2; x++)
				Data.PutLong(PackedColor.SwapRedBlueConverted(samples[offset++], flag));
		}
		Data.Rewind();
	}
	#endregion

	#region Ctor
	/// <summary>
	/// Eight 8-bit planes; for example, bits 16 to 23 of a texel form plane 2.
	/// </summary>
	internal Convert565C(int width, int height, [Borrowed] SampleLevel mipmap) :
		base(width, height, PixelFormat.Rgba64, mipmap, 8, 8, 8, 8, 8, 8, 8, 8)
	{
	}
	#endregion
}
