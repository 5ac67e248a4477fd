/// <summary>
/// Expression that lays its images out in a grid with a set column count and overlap. CreateNode
/// sizes every tile to the largest width and height among the images and passes everything to a
/// TileCacheReader. DescribeCore records the settings plus each image's own description.
/// </summary>
internal sealed class ImageMontage : ImageExpression
{
	private readonly int mColumns;
	private readonly IUnitValue[] mImages;
	private readonly int mOverlap;

	protected override bool EqualsCore(ImageExpression expression)
	{
		ImageMontage other;
		if ((other = expression as ImageMontage) == null)
			return false;

		return mColumns == other.mColumns && EqualityHelper<IUnitValue>.ArraysEqual(mImages, other.mImages) && mOverlap == other.mOverlap;
	}

	protected override IMutableMeasurement CreateNode(Axes axes)
	{
		Size2 size = ComputeTileSize();
		// Overlap is capped at one less than the smaller tile side; for 100 by 80 tiles, an
		// overlap of 200 becomes 79.
		return new TileCacheReader(axes, mColumns, size.Width, size.Height, MathUtil.Min(mOverlap, MathUtil.Min(size.Width, size.Height) - 1), mImages);
	}

	protected override ConfigValue DescribeCore()
	{
		ConfigValue result = ImageOperations.Factory.Get().GridOp.CreateValue().NewInstance().SetLong("columns", mColumns).SetLong("overlap", mOverlap);
		ConfigList images = result.GetChild("images", false).NewInstance().Elements;
		foreach (IUnitValue image in mImages)
			images.AddNew().CopyFrom(image.Describe());
		return result;
	}

	internal ImageMontage(int columns, int overlap, IUnitValue[] images)
	{
		mColumns = columns;
		mOverlap = overlap;
		mImages = images;
	}

	private Size2 ComputeTileSize()
	{
		int width = 0;
		int height = 0;
		// With no columns the tile size is Size2.Empty, and no image is measured.
		if (mColumns <= 0)
			return Size2.Empty;

		foreach (IUnitValue image in mImages)
		{
			IMeasurement measure = image.Measure();
			width = MathUtil.Max(width, measure.Count);
			height = MathUtil.Max(height, measure.Precision);
		}
		return new Size2(width, height);
	}
}
