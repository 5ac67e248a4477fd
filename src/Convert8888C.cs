/// <summary>16 bits per texel, 4-4-4-4 layout.</summary>
internal sealed class Convert8888C : TexelBufferMixedAlpha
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
				// FromArgb4444 decodes each 16-bit value, with flag passed along.
				samples[offset] = PackedColor.FromArgb4444(Data.ReadInt16(), flag);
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
			// The cast to short keeps the low 16 bits of the ToAbgr4444 result.
			for (int x = 0; x < Width2; x++)
				Data.PutShort((short)PackedColor.ToAbgr4444(samples[offset++], flag));
		}
		Data.Rewind();
	}
	#endregion

	#region Ctor
	/// <summary>
	/// Four 4-bit planes at shifts 0, 4, 8 and 12; a texel of 0xA5C3 splits into plane values 3,
	/// 0xC, 5 and 0xA.
	/// </summary>
	internal Convert8888C(int width, int height, [Borrowed] SampleLevel mipmap) :
		base(width, height, PixelFormat.Abgr4444, mipmap, 4, 4, 4, 4)
	{
	}
	#endregion
}
