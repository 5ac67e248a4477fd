/// <summary>16 bits per texel, 5-5-5-1 layout.</summary>
internal sealed class Convert565D : TexelBufferMixedAlpha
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
				// FromRgb565 decodes each 16-bit value, with flag passed along.
				samples[offset] = PackedColor.FromRgb565(Data.ReadInt16(), flag);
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
			// The cast to short keeps the low 16 bits of the ToAbgr1555 result.
			for (int x = 0; x < Width2; x++)
				Data.PutShort((short)PackedColor.ToAbgr1555(samples[offset++], flag));
		}
		Data.Rewind();
	}
	#endregion

	#region Ctor
	/// <summary>
	/// Planes of 5, 5, 5 and 1 bits sit at shifts 0, 5, 10 and 15; the last plane's stored mask is
	/// ~(1 &lt;&lt; 15), which clears only the top bit.
	/// </summary>
	internal Convert565D(int width, int height, [Borrowed] SampleLevel mipmap) :
		base(width, height, PixelFormat.Abgr1555, mipmap, 5, 5, 5, 1)
	{
	}
	#endregion
}
