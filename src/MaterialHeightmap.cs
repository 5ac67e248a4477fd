internal sealed class MaterialHeightmap : HeightmapBase
{
	private MaterialPalette material;

	public override ConfigValue ToConfig()
	{
		return HeightmapFactory.Serializer.Get().MaterialOp.GetDescriptor().NewInstance().SetConfigured("heightmap", Source).SetConfigured("material", material).Resolve(this);
	}

	public override BufferOptions Flags => Source.Options | BufferOptions.Material;

	/// <summary>
	/// Takes the four samples from Source and replaces each texture through the reduced palette.
	/// </summary>
	public override void SampleRow(int x, int y, Orientation lod, out Sample coords0, out Sample coords1, out Sample coords2, out Sample coords3)
	{
		Source.SampleRow(x, y, lod, out coords0, out coords1, out coords2, out coords3);
		coords0 = GetMaterial(coords0);
		coords1 = GetMaterial(coords1);
		coords2 = GetMaterial(coords2);
		coords3 = GetMaterial(coords3);
	}

	public override void SampleColumn(int x, int y, Orientation lod, out Sample coords0, out Sample coords1, out Sample coords2, out Sample coords3)
	{
		Source.SampleColumn(x, y, lod, out coords0, out coords1, out coords2, out coords3);
		coords0 = GetMaterial(coords0);
		coords1 = GetMaterial(coords1);
		coords2 = GetMaterial(coords2);
		coords3 = GetMaterial(coords3);
	}

	public override void SampleBlock(int x, int y, Orientation lod, out Sample coords0, out Sample coords1, out Sample coords2, out Sample coords3, out Sample coords4, out Sample coords5, out Sample coords6, out Sample coords7, out Sample coords8, out Sample coords9, out Sample coords10, out Sample coords11, out Sample coords12, out Sample coords13, out Sample coords14, out Sample coords15)
	{
		Source.SampleBlock(x, y, lod, out coords0, out coords1, out coords2, out coords3, out coords4, out coords5, out coords6, out coords7, out coords8, out coords9, out coords10, out coords11, out coords12, out coords13, out coords14, out coords15);
		coords0 = GetMaterial(coords0);
		coords1 = GetMaterial(coords1);
		coords2 = GetMaterial(coords2);
		coords3 = GetMaterial(coords3);
		coords4 = GetMaterial(coords4);
		coords5 = GetMaterial(coords5);
		coords6 = GetMaterial(coords6);
		coords7 = GetMaterial(coords7);
		coords8 = GetMaterial(coords8);
		coords9 = GetMaterial(coords9);
		coords10 = GetMaterial(coords10);
		coords11 = GetMaterial(coords11);
		coords12 = GetMaterial(coords12);
		coords13 = GetMaterial(coords13);
		coords14 = GetMaterial(coords14);
		coords15 = GetMaterial(coords15);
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

	/// <summary>
	/// The source fills every channel first; materials are rewritten only when the Material option
	/// is requested, from the texture channel.
	/// </summary>
	protected override void PrepareNodes(Edge[] nodes, int nodeCount, ChannelIndex channels, BufferOptions options)
	{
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

	internal MaterialHeightmap([Borrowed] ILayerCanvas hm, MaterialPalette palette)
		: base(hm)
	{
		material = palette;
		Link(hm);
	}

	/// <summary>
	/// Only the texture is replaced; the other fields of the sample are kept as they are.
	/// </summary>
	private Sample GetMaterial(Sample sample)
	{
		return sample.WithTexture(material.ReducePalette(sample.Texture));
	}
}
