/// <summary>
/// Wraps another heightmap canvas and passes every sampled value through Force_Info_Flags, which
/// selects the complement of the options given at construction. Row, column, block and single-cell
/// reads therefore all come back filtered the same way, while tile drawing and node preparation go
/// to the source unfiltered. Repeat and WithOptions acquire the source, dispose this wrapper and
/// return a canvas built from the source, with the stored options applied again or narrowed.
/// </summary>
internal sealed class MaskedHeightmap : HeightmapBase
{
	private readonly BufferOptions Layers_Base_Base;

	public override ConfigValue ToConfig()
	{
		return HeightmapFactory.Serializer.Get().SplitOp.Describe().NewInstance().SetConfigured("heightmap", Source).SetChild("layers", LayerSet.Configurator.ToValue(Layers_Base_Base)).Resolve(this);
	}

	public override BufferOptions Flags
	{
		get
		{
			return Layers_Base_Base;
		}
	}

	public override void SampleRow(int x, int y, Orientation level_of_detail, out Sample first, out Sample second, out Sample third, out Sample fourth)
	{
		Source.SampleRow(x, y, level_of_detail, out first, out second, out third, out fourth);

		first = Force_Info_Flags(first);

		second = Force_Info_Flags(second);

		third = Force_Info_Flags(third);

		fourth = Force_Info_Flags(fourth);
	}

	public override void SampleColumn(int x, int y, Orientation level_of_detail, out Sample first, out Sample second, out Sample third, out Sample fourth)
	{
		Source.SampleColumn(x, y, level_of_detail, out first, out second, out third, out fourth);

		first = Force_Info_Flags(first);

		second = Force_Info_Flags(second);

		third = Force_Info_Flags(third);

		fourth = Force_Info_Flags(fourth);
	}

	public override void SampleBlock(int x, int y, Orientation level_of_detail, out Sample sample0, out Sample sample1, out Sample sample2, out Sample sample3, out Sample sample4, out Sample sample5, out Sample sample6, out Sample sample7, out Sample sample8, out Sample sample9, out Sample sample10, out Sample sample11, out Sample sample12, out Sample sample13, out Sample sample14, out Sample sample15)
	{
		Source.SampleBlock(x, y, level_of_detail, out sample0, out sample1, out sample2, out sample3, out sample4, out sample5, out sample6, out sample7, out sample8, out sample9, out sample10, out sample11, out sample12, out sample13, out sample14, out sample15);

		sample0 = Force_Info_Flags(sample0);

		sample1 = Force_Info_Flags(sample1);

		sample2 = Force_Info_Flags(sample2);

		sample3 = Force_Info_Flags(sample3);

		sample4 = Force_Info_Flags(sample4);

		sample5 = Force_Info_Flags(sample5);

		sample6 = Force_Info_Flags(sample6);

		sample7 = Force_Info_Flags(sample7);

		sample8 = Force_Info_Flags(sample8);

		sample9 = Force_Info_Flags(sample9);

		sample10 = Force_Info_Flags(sample10);

		sample11 = Force_Info_Flags(sample11);

		sample12 = Force_Info_Flags(sample12);

		sample13 = Force_Info_Flags(sample13);

		sample14 = Force_Info_Flags(sample14);

		sample15 = Force_Info_Flags(sample15);
	}

	public override ILayerCanvas Repeat(int a)
	{
		// Sizes below 257 are raised to 257. A request of 100 becomes 257, while 300 stays 300 and
		// returns this wrapper when Size is already 300.
		a = MathUtil.Max(257, a);

		if (a == Size)
		{
			return this;
		}

		// Acquire runs before Dispose, so the source is taken while this wrapper still holds the
		// link made in the constructor. The repeated canvas then gets the same options through
		// WithOptions.
		ILayerCanvas canvas = Source.Acquire();

		Dispose();

		return canvas.Repeat(a).WithOptions(Layers_Base_Base);
	}

	protected override void DrawTileInto(CubemapRect bounds, int level_of_detail, HeightmapRegion arr, int x, int y, int child_x, int child_y, BufferOptions layers, bool prefetch)
	{
		Source.Clone(bounds, layers, level_of_detail, arr, x, y, prefetch);
	}

	protected override Sample SampleCell(int tile_x, int tile_y, int tile_z)
	{
		return Force_Info_Flags(Source.GetAt(tile_x, tile_y, tile_z));
	}

	protected override void PrepareNodes(Edge[] points, int count, ChannelIndex channels, BufferOptions layers)
	{
		Source.SetFromArray(points, count, channels, layers);
	}

	protected override ILayerCanvas WithOptions(BufferOptions options)
	{
		// Options are intersected, not replaced: stored Elevation|Color with a request for
		// Color|Texture leaves only Color.
		ILayerCanvas canvas = Source.Acquire().WithOptions(Layers_Base_Base & options);

		Dispose();

		return canvas;
	}

	internal MaskedHeightmap([Borrowed] ILayerCanvas source, BufferOptions options)
		: base(source)
	{
		Layers_Base_Base = options;

		Link(source);
	}

	private Sample Force_Info_Flags(Sample sample)
	{
		// Every sampling method uses this one mask, so changing Layers_Base_Base changes what all
		// of them report.
		return sample.Select(~Layers_Base_Base);
	}
}
