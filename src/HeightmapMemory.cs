/// <summary>
/// Keeps a whole heightmap in memory as the concrete block store behind the partition logic. Blocks
/// and their signed byte counts live in two hash maps keyed by block key. BeginAccess and EndAccess
/// pass through a thread lock, so every partition path is serialized. Coverage is always among the
/// layer flags.
/// </summary>
internal sealed class HeightmapMemory : HeightmapLodPartition
{
	private IDictionaryBase<long, HeightmapRegion> blocks;

	private IDictionaryBase<long, sbyte> blockCounts;

	private Raster spatialRef;

	private readonly BufferOptions flags;

	/// <summary>
	/// Disposed and cleared in ReleaseResources.
	/// </summary>
	[Borrowed]
	private ThreadLock accessLock;

	private readonly bool fullCoverage;

	private VerticalRange range;

	public override ConfigValue ToConfig()
	{
		ConfigValue config;
		// A cube map records only its size, while a flat map records width, height and the
		// coverage mode.
		if (Topology == SwitchState.Cube)
		{
			config = HeightmapFactory.Serializer.Get().MemoryOp.GetDescriptor().NewInstance().SetLong("size", Size);
		}
		else
		{
			config = HeightmapFactory.Serializer.Get().MemoryOp.GetDescriptor().NewInstance().SetLong("width", Width).SetLong("height", Height).SetChild("coverage", ErrorFactory.Configurator.ToValue(fullCoverage ? Visibility.Area : Visibility.Clipped));
		}
		config.SetChild("layers", LayerSet.Configurator.ToValue(flags)).SetConfigured("georef", ZoomLevelExtensions.GetFullResolutionView(this));
		// The range is written only when elevation or displacement layers exist.
		if ((Flags & (BufferOptions.Elevation | BufferOptions.Displacement)) != 0)
		{
			config.SetChild("range", VerticalRange.Descriptor.ToValue(Range));
		}
		return config.Resolve(this);
	}

	public override bool IsOpen => true;

	public override Raster Georeference => spatialRef;

	public override BufferOptions Flags => flags;

	public override RasterGridPosition Layer
	{
		get
		{
			if (fullCoverage)
			{
				return RasterGridPosition.CreateRegion(Width, Height, Visibility.Area);
			}
			// Without full coverage the layer is shaped and one smaller in each dimension.
			return RasterGridPosition.CreateShaped(Topology, Width - 1, Height - 1, Visibility.Clipped);
		}
	}

	public override VerticalRange Range => range;

	public override void BeginAccess()
	{
		accessLock.BeginAccess();
	}

	public override void EndAccess()
	{
		accessLock.EndAccess();
	}

	public override void Attach(Raster value)
	{
		spatialRef = Raster.TransformFor(value, Layer);
	}

	public override void SetLayer(VerticalRange value)
	{
		range = value;
	}

	protected internal override int BlockCount(long lodBlockKey)
	{
		// -1 means the key has no count.
		return blockCounts.GetValueOrDefault(lodBlockKey, -1);
	}

	protected override int BlockCount(long lodBlockKey, int deltaCount)
	{
		// An absent count starts at 0. The result is the new count when one existed, and -1 -
		// count when it was just created. A count of 0 removes both the block and the count.
		// Example: absent plus 8 stores 8 and returns -9.
		int count = blockCounts.GetValueOrDefault(lodBlockKey, -1);
		bool created;
		if (count == -1)
		{
			count = 0;
			created = true;
		}
		else
		{
			created = false;
		}
		count += deltaCount;
		if (count == 0)
		{
			blocks.Remove(lodBlockKey, null);
			blockCounts.Remove(lodBlockKey, 0);
		}
		else
		{
			blockCounts.SetValue(lodBlockKey, (sbyte)count);
		}
		if (!created)
		{
			return count;
		}
		return -1 - count;
	}

	protected override HeightmapRegion GetBlock(long lodBlockKey)
	{
		return blocks.GetValueOrDefault(lodBlockKey, null);
	}

	protected override void SetBlock(long lodBlockKey, HeightmapRegion value)
	{
		// Removing a block leaves its count in place, while storing one adds a count of 0 if none
		// exists, so BlockCount then reads 0 instead of -1.
		if (value == null)
		{
			blocks.Remove(lodBlockKey, null);
			return;
		}
		blocks.SetValue(lodBlockKey, value);
		if (!blockCounts.ContainsKey(lodBlockKey))
		{
			blockCounts.SetValue(lodBlockKey, 0);
		}
	}

	protected override void ReleaseResources()
	{
		if (accessLock != null)
		{
			accessLock.Dispose();
			accessLock = null;
		}
		blocks = null;
		blockCounts = null;
		spatialRef = null;
		base.ReleaseResources();
	}

	internal HeightmapMemory(int sizeOrWidth, int height, SwitchState mapType, BufferOptions options, Raster spatialRef, VerticalRange range, bool fullCoverage)
		: base(false)
	{
		// Coverage is always added to the requested layers.
		flags = options | BufferOptions.Coverage;
		this.spatialRef = spatialRef;
		this.range = range;
		this.fullCoverage = fullCoverage;
		switch (mapType)
		{
		case SwitchState.Flat:
			Initialize(SwitchState.Flat, 0, sizeOrWidth, height);
			break;
		case SwitchState.Cube:
			Initialize(SwitchState.Cube, sizeOrWidth, 0, 0);
			break;
		default:
			// An unknown map type is reported and Initialize is skipped.
			TinmanException.ReportUnknownItem("Heightmap_Memory.Heightmap_Memory", "MapType", (int)mapType);
			break;
		}
		blocks = new ConfigHashMap<long, HeightmapRegion>(ArrayUtil.LongHasher, ArrayUtil.LongEquality, 12);
		blockCounts = new ConfigHashMap<long, sbyte>(ArrayUtil.LongHasher, ArrayUtil.LongEquality, 12);
		accessLock = new ThreadLock();
	}
}
