/// <summary>
/// Cache key for the normal-encoding node. Equality compares the normal source with Equals and the
/// optional map with a null-aware helper. CreateResource normalizes both sources and hands them to
/// NormalMapFilter, and ToConfig records both.
/// </summary>
internal sealed class NormalMapKey : ResourceKey
{
	private readonly IUnitValue map;

	private readonly IUnitValue normal;

	protected override bool EqualsCore(ResourceKey other)
	{
		if (!(other is NormalMapKey key))
		{
			return false;
		}
		return normal.Equals(key.normal) && EqualityHelper<IUnitValue>.AreEqual(map, key.map);
	}

	protected override IMutableMeasurement CreateResource(Axes axes)
	{
		// Sources keep only the X bit of the requested axes, while the filter itself receives the
		// full axes.
		Axes sourceAxes = axes & Axes.X;
		IMutableMeasurement normalSource = normal.Normalize(sourceAxes);
		IMutableMeasurement mapSource;
		if (map == null)
		{
			mapSource = null;
		}
		else
		{
			mapSource = map.Normalize(sourceAxes);
		}
		return new NormalMapFilter(axes, normalSource, mapSource);
	}

	protected override ConfigValue ToConfig()
	{
		return ImageOperations.Factory.Get().EncodeNormalsOp.Describe().NewInstance().SetConfigured("normal", (IFactory)normal).SetConfigured("map", (IFactory)map);
	}

	internal NormalMapKey(IUnitValue normal, IUnitValue map)
	{
		this.normal = normal;
		this.map = map;
	}
}
