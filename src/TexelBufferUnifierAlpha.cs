/// <summary>Bit-plane texel buffers with 32 bits per texel.</summary>
internal abstract class TexelBufferUnifierAlpha : TexelBufferLimitedAlpha
{
	/// <summary>
	/// Passes all seven extra plane widths through, so a 32-bit texel can have up to eight planes.
	/// </summary>
	protected TexelBufferUnifierAlpha(int width, int height, PixelFormat format, [Borrowed] SampleLevel mipmap, int colorbits,
	                                  int alpha_bits_0 = 0, int alpha_bits_1 = 0, int alpha_bits_2 = 0, int alpha_bits_3 = 0,
	                                  int alpha_bits_4 = 0, int alpha_bits_5 = 0, int alpha_bits_6 = 0)
		: base(width, height, format, mipmap, colorbits, alpha_bits_0, alpha_bits_1, alpha_bits_2, alpha_bits_3,
			alpha_bits_4, alpha_bits_5, alpha_bits_6)
	{
	}

	/// <summary>
	/// Same plane-by-plane merge as the 16-bit variant, but on 32-bit texels at four bytes each;
	/// the planes must be decoded in the order EncodeLevel wrote them.
	/// </summary>
	protected sealed override void WriteLevel(ByteBuffer src, int xOff, int yOff, int srcW, int srcH, ByteBuffer tmp)
	{
		for (int j = 0; j < planeCount; j++)
		{
			int shift = PlaneShifts[j];
			long mask = PlaneMasks[j];
			RangeCoder.Decompress(src, tmp.Rewind());
			PredictiveFilter.FilterForward(tmp.Flip(), 0, srcW, srcH);
			for (int i = 0; i < srcH; i++)
			{
				// For example, width 10 gives rowBytes 40, so yOff 2, xOff 1 and i 0 give offset
				// 84.
				int offset = (yOff + i) * rowBytes + (xOff << 2);
				for (int x = 0; x < srcW; x++)
				{
					int pix = Data.GetInt32At(offset);
					// pix is widened to long for the mask, and the cast back to int keeps the low
					// 32 bits.
					Data.SetInt32At(offset, (int)(pix & mask | (tmp.ReadByte() & 255) << shift));
					offset += 4;
				}
			}
		}
	}

	/// <summary>
	/// Extracts each plane into tmp, one byte per texel, then filters it with FilterInverse before
	/// compressing; decoding reverses this with FilterForward after decompressing.
	/// </summary>
	protected sealed override int EncodeLevel(ByteBuffer buf, int xOff, int yOff, int srcW, int srcH, ByteBuffer tmp)
	{
		int dataSize = 0;
		for (int j = 0; j < planeCount; j++)
		{
			int shift = PlaneShifts[j];
			// For the 10-10-10-2 plane at shift 30 the mask is 3 << 30, so a texel of -1 yields 3.
			long mask = ~PlaneMasks[j];
			tmp.Rewind();
			for (int i = 0; i < srcH; i++)
			{
				Data.Position = (yOff + i) * rowBytes + (xOff << 2);
				for (int x = 0; x < srcW; x++)
				{
					int pix = Data.ReadInt32();
					tmp.PutByte((sbyte)((pix & mask) >> shift));
				}
			}
			PredictiveFilter.FilterInverse(tmp, 0, srcW, srcH);
			// Passes the running total in as the offset and takes the returned value back, so Scan
			// receives the size of all planes together.
			dataSize = RangeCoder.CompressWithOffset(tmp.Flip(), buf, dataSize);
		}
		Data.Rewind();
		// Position was moved row by row, so it is reset to 0 here.
		return dataSize;
	}

	/// <summary>
	/// Holds one plane of the full unpadded level at a time.
	/// </summary>
	protected override ByteBuffer CreateScratch() { return ByteBuffer.Allocate(Width2 * Height2); }
}
