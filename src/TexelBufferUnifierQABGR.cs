using System;

/// <summary>Bit-plane texel buffers with 64 bits per texel.</summary>
internal abstract class TexelBufferUnifierQABGR : TexelBufferLimitedAlpha
{
	/// <summary>
	/// Protected constructor for sub-classes. Builds the plane masks.
	/// </summary>
	/// <param name="width">Raw texture width.</param>
	/// <param name="height">Raw texture height.</param>
	/// <param name="format">Buffer format spec.</param>
	/// <param name="mipmap">Link to next mipmap level's buffer or null if none.</param>
	/// <param name="colorbits">Bits of the first plane.</param>
	/// <param name="alpha_bits_0">Optional bits of the further planes.</param>
	/// <param name="alpha_bits_1"></param>
	/// <param name="alpha_bits_2"></param>
	/// <param name="alpha_bits_3"></param>
	/// <param name="alpha_bits_4"></param>
	/// <param name="alpha_bits_5"></param>
	/// <param name="alpha_bits_6"></param>
	protected TexelBufferUnifierQABGR(int width, int height, PixelFormat format, [Borrowed] SampleLevel mipmap, int colorbits,
	                                  int alpha_bits_0 = 0, int alpha_bits_1 = 0, int alpha_bits_2 = 0, int alpha_bits_3 = 0,
	                                  int alpha_bits_4 = 0, int alpha_bits_5 = 0, int alpha_bits_6 = 0)
		: base(width, height, format, mipmap, colorbits, alpha_bits_0, alpha_bits_1, alpha_bits_2, alpha_bits_3,
			alpha_bits_4, alpha_bits_5, alpha_bits_6)
	{
	}

	/// <summary>
	/// Same plane-by-plane decoding, on 8-byte texels with the mask applied in long.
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
				// 8 bytes per texel, so the column offset is xOff << 3.
				int offset = (yOff + i) * rowBytes + (xOff << 3);
				for (int x = 0; x < srcW; x++)
				{
					long pix = Data.GetInt64At(offset);
					// 255L keeps the shift in 64 bits, so planes at offset 32 or above keep their
					// bits.
					Data.SetInt64At(offset, pix & mask | (tmp.ReadByte() & 255L) << shift);
					offset += 8;
				}
			}
		}
	}

	/// <summary>
	/// Splits each 64-bit texel into byte planes, from the low bits upward.
	/// </summary>
	protected sealed override int EncodeLevel(ByteBuffer buf, int xOff, int yOff, int srcW, int srcH, ByteBuffer tmp)
	{
		int dataSize = 0;
		for (int j = 0; j < planeCount; j++)
		{
			int shift = PlaneShifts[j];
			long mask = ~PlaneMasks[j];
			tmp.Rewind();
			for (int i = 0; i < srcH; i++)
			{
				Data.Position = (yOff + i) * rowBytes + (xOff << 3);
				for (int x = 0; x < srcW; x++)
				{
					long pix = Data.ReadInt64();
					// Planes wider than 8 bits would be truncated by this sbyte cast.
					tmp.PutByte((sbyte)((pix & mask) >> shift));
				}
			}
			PredictiveFilter.FilterInverse(tmp, 0, srcW, srcH);
			// Each plane's compressed stream follows the previous one in buf.
			dataSize = RangeCoder.CompressWithOffset(tmp.Flip(), buf, dataSize);
		}
		Data.Rewind();
		return dataSize;
	}

	/// <summary>
	/// One byte per texel; every plane of this format is at most one byte wide.
	/// </summary>
	protected override ByteBuffer CreateScratch() { return ByteBuffer.Allocate(Width2 * Height2); }
}
