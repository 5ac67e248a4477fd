/// <summary>16 bits per texel, 4-4-4-4 layout.</summary>
internal sealed class Convert2222B : TexelBufferMixedAlpha
{
	#region Implementation
	/// <summary>
	/// Walks Width2 by Height2 texels, reading consecutive 16-bit values from Data and storing each
	/// decoded color at buffer row yOff + y, column xOff + x.
	/// </summary>
	protected override void WriteTexels(ColorBuffer dst, int xOff, int yOff)
	{
		long[] samples = dst.Samples;
		for (int y = 0; y < Height2; y++)
		{
			int offset = dst.Offset(xOff, yOff + y);
			for (int x = 0; x < Width2; x++)
			{
				samples[offset] = PackedColor.FromAbgr4444(Data.ReadInt16(), flag);
				++offset;
			}
		}
		Data.Rewind();
	}

	/// <summary>
	/// Packs the samples back in the same row order, one 16-bit value per texel.
	/// </summary>
	protected override void ReadTexels(ColorBuffer src, int xOff, int yOff)
	{
		long[] samples = src.Samples;
		for (int y = 0; y < Height2; y++)
		{
			int offset = src.Offset(xOff, yOff + y);
			for (int x = 0; x < Width2; x++)
				Data.PutShort((short)PackedColor.ToArgb4444(samples[offset++], flag));
		}
		Data.Rewind();
	}
	#endregion

	#region Ctor
	/// <summary>
	/// Four 4-bit planes, placed at bit shifts 0, 4, 8 and 12.
	/// </summary>
	internal Convert2222B(int width, int height, [Borrowed] SampleLevel mipmap) :
		base(width, height, PixelFormat.Argb4444, mipmap, 4, 4, 4, 4)
	{
	}
	#endregion
}
