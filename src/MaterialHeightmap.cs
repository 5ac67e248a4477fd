/// <summary>
/// Wraps another heightmap layer and adds a material channel derived from its textures. Each
/// sampling path reads from Source, then replaces every sample's material with the palette's
/// reduced value for its texture. Node preparation does the same over whole channel arrays, but
/// only when materials are requested.
/// </summary>
internal sealed class MaterialHeightmap : HeightmapBase
{
	private MaterialPalette material;

	public override ConfigValue ToConfig()
	{
		// Serializes the wrapped source and the palette.
		return HeightmapFactory.Serializer.Get().MaterialOp.GetDescriptor().NewInstance().SetConfigured("heightmap", Source).SetConfigured("material", material).Resolve(this);
	}

	/// <summary>
	/// Always reports a material layer on top of the source's own layers.
	/// </summary>
	public override BufferOptions Flags => Source.Options | BufferOptions.Material;

	/// <summary>
	/// Takes the four samples from Source and replaces each material with its texture through the reduced palette.
	/// </summary>
	public override void SampleRow(int x, int y, Orientation lod, out Sample first, out Sample second, out Sample third, out Sample fourth)
	{
		Source.SampleRow(x, y, lod, out first, out second, out third, out fourth);
		first = GetMaterial(first);
		second = GetMaterial(second);
		third = GetMaterial(third);
		fourth = GetMaterial(fourth);
	}

	/// <summary>
	/// Applies the same material rewrite as SampleRow to the four vertical samples.
	/// </summary>
	public override void SampleColumn(int x, int y, Orientation lod, out Sample first, out Sample second, out Sample third, out Sample fourth)
	{
		Source.SampleColumn(x, y, lod, out first, out second, out third, out fourth);
		first = GetMaterial(first);
		second = GetMaterial(second);
		third = GetMaterial(third);
		fourth = GetMaterial(fourth);
	}

	public override void SampleBlock(int x, int y, Orientation lod, out Sample sample0, out Sample sample1, out Sample sample2, out Sample sample3, out Sample sample4, out Sample sample5, out Sample sample6, out Sample sample7, out Sample sample8, out Sample sample9, out Sample sample10, out Sample sample11, out Sample sample12, out Sample sample13, out Sample sample14, out Sample sample15)
	{
		// Reads all sixteen samples from the source before rewriting any of them.
		Source.SampleBlock(x, y, lod, out sample0, out sample1, out sample2, out sample3, out sample4, out sample5, out sample6, out sample7, out sample8, out sample9, out sample10, out sample11, out sample12, out sample13, out sample14, out sample15);
		sample0 = GetMaterial(sample0);
		sample1 = GetMaterial(sample1);
		sample2 = GetMaterial(sample2);
		sample3 = GetMaterial(sample3);
		sample4 = GetMaterial(sample4);
		sample5 = GetMaterial(sample5);
		sample6 = GetMaterial(sample6);
		sample7 = GetMaterial(sample7);
		sample8 = GetMaterial(sample8);
		sample9 = GetMaterial(sample9);
		sample10 = GetMaterial(sample10);
		sample11 = GetMaterial(sample11);
		sample12 = GetMaterial(sample12);
		sample13 = GetMaterial(sample13);
		sample14 = GetMaterial(sample14);
		sample15 = GetMaterial(sample15);
	}

	protected override void ReleaseResources()
	{
		material = null;
		base.ReleaseResources();
	}

	protected override Sample SampleCell(int x, int y, int z)
	{
		return GetMaterial(Source.GetAt(x, y, z));
	}

	protected override void PrepareNodes(Edge[] nodes, int nodeCount, ChannelIndex channels, BufferOptions options)
	{
		// The source fills only the requested channels it has; materials are then overwritten from
		// the textures if Material is requested.
		Source.SetFromArray(nodes, nodeCount, channels, InnerFlags & options);
		if ((options & BufferOptions.Material) == 0)
		{
			return;
		}
		for (int i = 0; i < nodeCount; i++)
		{
			channels.Materials[i] = material.ReducePalette(channels.Textures[i]);
		}
	}

	internal MaterialHeightmap([Borrowed] ILayerCanvas source, MaterialPalette palette)
		: base(source)
	{
		// The palette is kept until ReleaseResources clears it.
		material = palette;
		Link(source);
	}

	/// <summary>
	/// Only the material is replaced, from the texture; the other fields of the sample are kept as they are.
	/// </summary>
	private Sample GetMaterial(Sample sample)
	{
		return sample.WithMaterial(material.ReducePalette(sample.Texture));
	}
}
