using System;

/// <summary>Texel buffers whose texels are split into bit planes, each stored separately.</summary>
internal abstract class TexelBufferLimitedAlpha : SampleLevel
{
	protected readonly int planeCount;  // number of bit planes in each texel
	protected long[] PlaneMasks;        // mask clearing each plane's bits
	protected int[] PlaneShifts;        // bit offset of each plane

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
	protected TexelBufferLimitedAlpha(int width, int height, PixelFormat format, [Borrowed] SampleLevel mipmap, int colorbits,
	                                  int alpha_bits_0 = 0, int alpha_bits_1 = 0, int alpha_bits_2 = 0, int alpha_bits_3 = 0,
	                                  int alpha_bits_4 = 0, int alpha_bits_5 = 0, int alpha_bits_6 = 0) :
		base(width, height, format, mipmap)
	{
		// Starts at 1 for the color plane; each further plane counts only when its bit count is
		// positive.
		int count = 1;
		if (alpha_bits_0 > 0)
			++count;
		if (alpha_bits_1 > 0)
			++count;
		if (alpha_bits_2 > 0)
			++count;
		if (alpha_bits_3 > 0)
			++count;
		if (alpha_bits_4 > 0)
			++count;
		if (alpha_bits_5 > 0)
			++count;
		if (alpha_bits_6 > 0)
			++count;
		planeCount = count;
		PlaneShifts = new int[count];
		PlaneMasks = new long[count];

		// Each mask has zeros only on its plane's bits, so "pix & mask" clears that plane before
		// new bits go in. The first plane sits at bit 0.
		PlaneMasks[0] = ~((1L << colorbits) - 1L);
		// plane is the plane index and bitOffset the running bit offset. Example: 5,5,5,1 gives shifts
		// 0,5,10,15.
		int plane = 0, bitOffset = colorbits;
		if (alpha_bits_0 > 0)
		{
			// A plane of n bits at offset bitOffset: ((1 << n) - 1) << bitOffset, then inverted.
			PlaneMasks[++plane] = ~((1L << alpha_bits_0) - 1L << bitOffset);
			PlaneShifts[plane] = bitOffset;
			bitOffset += alpha_bits_0;
		}
		if (alpha_bits_1 > 0)
		{
			PlaneMasks[++plane] = ~((1L << alpha_bits_1) - 1L << bitOffset);
			PlaneShifts[plane] = bitOffset;
			bitOffset += alpha_bits_1;
		}
		if (alpha_bits_2 > 0)
		{
			PlaneMasks[++plane] = ~((1L << alpha_bits_2) - 1L << bitOffset);
			PlaneShifts[plane] = bitOffset;
			bitOffset += alpha_bits_2;
		}
		if (alpha_bits_3 > 0)
		{
			PlaneMasks[++plane] = ~((1L << alpha_bits_3) - 1L << bitOffset);
			PlaneShifts[plane] = bitOffset;
			bitOffset += alpha_bits_3;
		}
		if (alpha_bits_4 > 0)
		{
			PlaneMasks[++plane] = ~((1L << alpha_bits_4) - 1L << bitOffset);
			PlaneShifts[plane] = bitOffset;
			bitOffset += alpha_bits_4;
		}
		if (alpha_bits_5 > 0)
		{
			PlaneMasks[++plane] = ~((1L << alpha_bits_5) - 1L << bitOffset);
			PlaneShifts[plane] = bitOffset;
			bitOffset += alpha_bits_5;
		}
		if (alpha_bits_6 > 0)
		{
			PlaneMasks[++plane] = ~((1L << alpha_bits_6) - 1L << bitOffset);
			PlaneShifts[plane] = bitOffset;
		}
	}

	protected override void ReleaseResources()
	{
		PlaneShifts = null;
		PlaneMasks = null;
		base.ReleaseResources();
	}
}
