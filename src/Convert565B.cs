/// <summary>64 bits per texel, converted to linear color on decode.</summary>
internal sealed class Convert565B : TexelBufferUnifierQABGR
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
				// Each 64-bit value from Data passes through ToLinear before it is stored, and
				// flag is handed along.
				samples[offset] = PackedColor.ToLinear(Data.ReadInt64(), flag);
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
			// Stores each sample as one 64-bit value after SwapRedBlue, advancing one sample per
			// texel within the row.
			for (int x = 0; x < Width2; x++)
				Data.PutLong(PackedColor.SwapRedBlue(samples[offset++], flag));
		}
		Data.Rewind();
	}
	#endregion

	#region Ctor
	/// <summary>
	/// Eight 8-bit planes at shifts 0, 8, 16 up to 56 cover the whole 64-bit texel, so each plane
	/// value fills exactly one scratch byte.
	/// </summary>
	internal Convert565B(int width, int height, [Borrowed] SampleLevel mipmap) :
		base(width, height, PixelFormat.Rgba64Linear, mipmap, 8, 8, 8, 8, 8, 8, 8, 8)
	{
	}
	#endregion
}
