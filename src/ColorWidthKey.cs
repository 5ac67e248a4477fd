/// <summary>
/// Cache key for a resource made from a source with a color and a width. Equality needs both values
/// and the base key to match. The resource is produced by normalizing the source and calling
/// CreateFromTicks with the color and width, and ToConfig records the source, color and width.
/// </summary>
internal sealed class ColorWidthKey : SourceKey
{
	private readonly long color;

	private readonly int width;

	public override int GetHashCode()
	{
		// Mixes a fixed constant into the base hash only; equal keys still hash alike because
		// equality also requires base equality.
		return HashCodeCombiner.MixInt(base.GetHashCode(), 1685008371);
	}

	protected override bool EqualsCore(ResourceKey other)
	{
		if (!(other is ColorWidthKey key))
		{
			return false;
		}
		return color == key.color && width == key.width && base.EqualsCore(other);
	}

	protected override IMutableMeasurement CreateResource(Axes axes)
	{
		return ((ISelfFactory<IMutableMeasurement>)Source.Normalize(axes)).CreateFromTicks(color, width);
	}

	protected override ConfigValue ToConfig()
	{
		return ImageOperations.Factory.Get().CropOp.Describe().NewInstance().SetConfigured("image", (IFactory)Source).SetChild("color", PackedColor.BaseColors.ToValue(color)).SetLong("width", (long)width);
	}

	internal ColorWidthKey(IUnitValue source, long color, int width)
		: base(source)
	{
		this.color = color;
		this.width = width;
	}
}
