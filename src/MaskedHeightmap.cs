/// <summary>
/// Wrapper over a source layer that removes the channels in its mask from every sample it returns.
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

	public override void SampleRow(int x, int y, Orientation level_of_detail, out Sample n1, out Sample n2, out Sample n3, out Sample n4)
	{
		Source.SampleRow(x, y, level_of_detail, out n1, out n2, out n3, out n4);

		n1 = Force_Info_Flags(n1);

		n2 = Force_Info_Flags(n2);

		n3 = Force_Info_Flags(n3);

		n4 = Force_Info_Flags(n4);
	}

	public override void SampleColumn(int x, int y, Orientation level_of_detail, out Sample n1, out Sample n2, out Sample n3, out Sample n4)
	{
		Source.SampleColumn(x, y, level_of_detail, out n1, out n2, out n3, out n4);

		n1 = Force_Info_Flags(n1);

		n2 = Force_Info_Flags(n2);

		n3 = Force_Info_Flags(n3);

		n4 = Force_Info_Flags(n4);
	}

	public override void SampleBlock(int x, int y, Orientation level_of_detail, out Sample n1, out Sample n2, out Sample n3, out Sample n4, out Sample n5, out Sample n6, out Sample n7, out Sample n8, out Sample n9, out Sample n10, out Sample n11, out Sample n12, out Sample n13, out Sample n14, out Sample n15, out Sample n16)
	{
		Source.SampleBlock(x, y, level_of_detail, out n1, out n2, out n3, out n4, out n5, out n6, out n7, out n8, out n9, out n10, out n11, out n12, out n13, out n14, out n15, out n16);

		n1 = Force_Info_Flags(n1);

		n2 = Force_Info_Flags(n2);

		n3 = Force_Info_Flags(n3);

		n4 = Force_Info_Flags(n4);

		n5 = Force_Info_Flags(n5);

		n6 = Force_Info_Flags(n6);

		n7 = Force_Info_Flags(n7);

		n8 = Force_Info_Flags(n8);

		n9 = Force_Info_Flags(n9);

		n10 = Force_Info_Flags(n10);

		n11 = Force_Info_Flags(n11);

		n12 = Force_Info_Flags(n12);

		n13 = Force_Info_Flags(n13);

		n14 = Force_Info_Flags(n14);

		n15 = Force_Info_Flags(n15);

		n16 = Force_Info_Flags(n16);
	}

	/// <summary>
	/// Sizes below 257 are raised to 257. A different size rebuilds the wrapper on a resized source
	/// and disposes this one.
	/// </summary>
	public override ILayerCanvas Repeat(int a)
	{
		a = MathUtil.Max(257, a);

		if (a == Size)
		{
			return this;
		}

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

	/// <summary>
	/// Batched writes go straight to the source without the channel mask.
	/// </summary>
	protected override void PrepareNodes(Edge[] points, int count, ChannelIndex channels, BufferOptions layers)
	{
		Source.SetFromArray(points, count, channels, layers);
	}

	protected override ILayerCanvas WithOptions(BufferOptions a)
	{
		// The masks are combined with a bitwise AND, so a channel stays unmasked only when neither
		// mask names it.
		ILayerCanvas canvas = Source.Acquire().WithOptions(Layers_Base_Base & a);

		Dispose();

		return canvas;
	}

	internal MaskedHeightmap([Borrowed] ILayerCanvas a, BufferOptions c)
		: base(a)
	{
		Layers_Base_Base = c;

		Link(a);
	}

	/// <summary>
	/// Select with the complement of the mask keeps only the channels that are not masked.
	/// </summary>
	private Sample Force_Info_Flags(Sample a)
	{
		return a.Select(~Layers_Base_Base);
	}
}
