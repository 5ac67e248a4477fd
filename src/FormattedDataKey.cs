/// <summary>
/// Cache key for an image held as raw data and decoded through an ImageDefaults format registry.
/// Compute first asks the registry for an already decoded image and falls back to the base
/// computation. CreateResource builds the node through the registry. Two keys are equal only when
/// they share the same registry instance and equal base data.
/// </summary>
internal sealed class FormattedDataKey : DataKey
{
	private readonly ImageDefaults formats;

	public override SampleLevel Compute(Orientation orientation = Orientation.Default, PixelFormat format = null, int levels = 0, bool strict = true)
	{
		SampleLevel level;
		if ((level = formats.FindImage(Data, orientation)) != null)
		{
			return level;
		}
		return base.Compute(orientation, format, levels, strict);
	}

	protected override bool EqualsCore(ResourceKey other)
	{
		if (!(other is FormattedDataKey key))
		{
			return false;
		}
		// Registries are compared by reference, so two separate registry objects never give equal
		// keys.
		return (object)formats == (object)key.formats && base.EqualsCore(other);
	}

	protected override IMutableMeasurement CreateResource(Axes axes)
	{
		return formats.CreateImage(Data, axes);
	}

	protected override ConfigValue ToConfig()
	{
		string name = ((formats == null) ? null : formats.Name);
		return ImageOperations.Factory.Get().FileOp.Describe().NewInstance().SetConfigured("data", (IFactory)Data).SetString("format", name);
	}

	internal FormattedDataKey(IFlagged data, ImageDefaults formats = null)
		: base(data)
	{
		// A null registry is replaced with ImageDefaults.Default.
		this.formats = formats ?? ImageDefaults.Default;
	}
}
