/// <summary>
/// Stateless sizing helpers for textures and draws: byte totals over a mip chain, level counts,
/// primitive counts per topology, power-of-two size clamping, and hand-over of bind counts between
/// two resources.
/// </summary>
internal static class RenderingUtil
{
	[HotPath]
	public static int ComputeBlockCount(int width, int height, int bitsPerPixel, int minimumSize = 1, int levels = 0, int count = 1)
	{
		if (levels == 0)
		{
			levels = ComputeLevelCount(width, height);
		}

		long bits = 0L;
		for (int level = 0; level < levels; level++)
		{
			// Example: a 4x4 image at 32 bits with levels 0 gets 3 levels, so 512 + 128 + 32 = 672
			// bits, or 84 bytes; minimumSize sets a floor for each halved side.
			bits += (long)bitsPerPixel * (long)width * height;
			width = MathUtil.Max(minimumSize, width >> 1);
			height = MathUtil.Max(minimumSize, height >> 1);
		}
		bits >>= 3;
		bits *= count;
		return (int)bits;
	}

	[HotPath]
	public static double ComputeLodCount(double angle, int size)
	{
		if (angle <= 0d)
		{
			return 0d;
		}

		// Equals size * angle / 90, so size 256 with angle 45 gives 128.
		double ratio = size / (90d / angle);
		if (ratio <= 0d)
		{
			return 0d;
		}

		ratio = MathUtil.Log(ratio) / 0.6931471805599453;
		// The result is clamped to the last level index that the size allows.
		return MathUtil.Clamp(ratio, 0d, (double)(ComputeMaxLevels(size, 1) - 1));
	}

	public static int ComputeMipCount(int width, int height, int levels)
	{
		int maximum = ComputeLevelCount(width, height);
		if (levels == 0)
		{
			levels = maximum;
		}
		else
		{
			levels = MathUtil.Min(levels, maximum);
		}
		return levels;
	}

	public static int ComputeLevelCount(int width, int height)
	{
		return 1 + MathUtil.Log2((long)MathUtil.Max(width, height));
	}

	public static int ComputeMaxLevels(int size, int minimum = 1)
	{
		return 1 + MathUtil.Log2((long)size) - MathUtil.Log2((long)MathUtil.Min(minimum, size));
	}

	[HotPath]
	public static int ComputePrimitiveCount(LayoutMode mode, int count)
	{
		switch (mode)
		{
			case LayoutMode.Points:
				return count;
			case LayoutMode.LineStrip:
				return MathUtil.Max(0, count - 1);
			case LayoutMode.LineList:
				return count >> 1;
			case LayoutMode.TriangleStrip:
				return MathUtil.Max(0, count - 2);
			case LayoutMode.TriangleList:
				return count / 3;
			default:
				TinmanException.ReportUnknownItem("RenderingUtil.PrimitiveCount", "Primitive", (int)mode);
				return 0;
		}
	}

	public static void SwapReferences(IGridCell previous, IGridCell next)
	{
		// Incrementing next before decrementing previous means a cell passed as both never drops
		// to zero bindings in between, so its bound state never flips.
		if (next != null)
		{
			next.ValidateAt(1);
		}
		if (previous != null)
		{
			previous.ValidateAt(-1);
		}
	}

	public static Size2 ClampTextureSize(int width, int height, int maximum, bool square, bool powerOfTwo)
	{
		width = MathUtil.Clamp(width, 1, maximum);
		height = MathUtil.Clamp(height, 1, maximum);

		if (powerOfTwo)
		{
			width = (int)MathUtil.NextPowerOfTwo(width);
			height = (int)MathUtil.NextPowerOfTwo(height);
			// Rounding up can exceed maximum, and one halving brings it back: 300 with maximum 300
			// becomes 512, then 256.
			if (width > maximum && width > 1)
			{
				width /= 2;
			}
			if (height > maximum && height > 1)
			{
				height /= 2;
			}
		}

		if (square)
		{
			width = height = MathUtil.Max(width, height);
		}
		return new Size2(width, height);
	}
}
