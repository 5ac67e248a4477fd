/// <summary>
/// Helpers on a grid factory. ComputeTextureSize arranges count slices as columns by rows within
/// the factory's dimension and capacity. The Allocate overloads build a one-level slice from a
/// level, an image file or a single colour, and dispose their temporary level once the slice
/// exists.
/// </summary>
internal static class BufferFactoryExtensions
{
	[HotPath]
	public static Size2 ComputeTextureSize(this IGridFactory factory, PixelFormat format, int width, int height, int count, int levels, int maxColumns = int.MaxValue, int maxRows = int.MaxValue)
	{
		int rows = MathUtil.Min(count, maxRows, factory.Dimension);

		long capacity;
		if ((capacity = factory.Capacity) > 0L)
		{
			// When a capacity is set, rows are capped at that capacity divided by the bytes one
			// slice needs across all its levels, and never fall below 1.
			rows = (int)MathUtil.Min((long)rows, MathUtil.Max(1L, MathUtil.Divide(capacity, (long)RenderingUtil.ComputeBlockCount(width, height, format.BitsPerPixel, format.BlockSize, levels, 1))));
		}

		// Example: count 10 with rows 4 gives ceil(10/4) = 3 columns covering 12, so count stays
		// 10; the loop then lowers rows to 2, the first value dividing 10, which yields 5 by 2.
		count = MathUtil.Min(count, MathUtil.Min(maxColumns, (count + rows - 1) / rows) * rows);
		while (rows > 1 && count % rows != 0)
		{
			rows--;
		}
		return new Size2(count / rows, rows);
	}

	[Configure]
	public static IGridSlice Allocate(this IGridFactory factory, SampleLevel level, bool flag = true)
	{
		SampleLevel[] levels = new SampleLevel[1];
		levels[0] = level;
		return factory.CreateFrom(levels, flag);
	}

	[Configure]
	public static IGridSlice Allocate(this IGridFactory factory, FilePath path)
	{
		SampleLevel level = ImageLoader.Load(path, (ImageDefaults)null, true).ToLevel(Orientation.Identity, null, 0, true);
		try
		{
			return Allocate(factory, level, true);
		}
		finally
		{
			level.Dispose();
		}
	}

	[Configure]
	public static IGridSlice Allocate(this IGridFactory factory, long color = -1L, bool flag = true)
	{
		ColorBuffer pixels = ColorBuffer.Create(1, 1);
		pixels.FillValue(color, 0, 0, -1, -1, 1);

		SampleLevel level = Allocate(factory, flag).CreateLevel(1, 1, 1);
		try
		{
			level.Flag = flag;
			level.ReadRegion(pixels, 0, 0);
			return Allocate(factory, level, true);
		}
		finally
		{
			level.Dispose();
		}
	}

	public static PixelFormat Allocate(this IGridFactory factory, bool flag = true)
	{
		return factory.Transform(PixelFormat.Default, flag, null);
	}

	[HotPath]
	public static int Allocate(this IGridFactory factory, int size)
	{
		return factory.GetTileSize(size, size).X;
	}
}
