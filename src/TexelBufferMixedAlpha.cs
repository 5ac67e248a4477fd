/// <summary>Bit-plane texel buffers with 16 bits per texel.</summary>
internal abstract class TexelBufferMixedAlpha : TexelBufferLimitedAlpha
{
	/// <summary>
	/// The last four plane widths are fixed at 0, so a 16-bit texel gets at most four planes.
	/// </summary>
	protected TexelBufferMixedAlpha(int width, int height, PixelFormat format, [Borrowed] SampleLevel mipmap, int colorbits,
	                                int alpha_bits_0 = 0, int alpha_bits_1 = 0, int alpha_bits_2 = 0)
		: base(width, height, format, mipmap, colorbits, alpha_bits_0, alpha_bits_1, alpha_bits_2, 0, 0, 0, 0)
	{
	}

	/// <summary>
	/// For each plane in index order, the order EncodeLevel writes them, decompresses one block
	/// into tmp, filters it forward, then merges one byte per texel into the srcW by srcH region;
	/// tmp comes from CreateScratch and must be non-null.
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
				// Row start plus two bytes per texel: for example, rowBytes 20, yOff 1, xOff 3 and
				// i 0 give offset 26.
				int offset = (yOff + i) * rowBytes + (xOff << 1);
				for (int x = 0; x < srcW; x++)
				{
					short pix = Data.GetInt16At(offset);
					// The stored mask clears this plane's bits and keeps the others, then the
					// unsigned byte is shifted into place.
					Data.SetInt16At(offset, (short)(pix & mask | (tmp.ReadByte() & 255) << shift));
					offset += 2;
				}
			}
		}
	}

	protected sealed override int EncodeLevel(ByteBuffer buf, int xOff, int yOff, int srcW, int srcH, ByteBuffer tmp)
	{
		int dataSize = 0;
		for (int j = 0; j < planeCount; j++)
		{
			int shift = PlaneShifts[j];
			// Inverting the stored mask selects only this plane; for 4-4-4-4 at shift 8, texel
			// 0x1234 gives (0x1234 & 0x0F00) >> 8 = 2.
			long mask = ~PlaneMasks[j];
			tmp.Rewind();
			for (int i = 0; i < srcH; i++)
			{
				Data.Position = (yOff + i) * rowBytes + (xOff << 1);
				for (int x = 0; x < srcW; x++)
				{
					int pix = Data.ReadInt16();
					tmp.PutByte((sbyte)((pix & mask) >> shift));
				}
			}
			PredictiveFilter.FilterInverse(tmp, 0, srcW, srcH);
			// The running size goes in as the offset and comes back updated, so the plane blocks
			// follow one another in buf.
			dataSize = RangeCoder.CompressWithOffset(tmp.Flip(), buf, dataSize);
		}
		Data.Rewind();
		return dataSize;
	}

	/// <summary>
	/// One byte per unpadded texel, enough to hold one plane of the full level.
	/// </summary>
	protected override ByteBuffer CreateScratch() { return ByteBuffer.Allocate(Width2 * Height2); }
}
