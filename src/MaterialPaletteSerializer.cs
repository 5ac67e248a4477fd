internal sealed class MaterialPaletteSerializer : ConfiguratorObject<MaterialPalette>
{
	internal readonly ClassType		schema;

	public override ConfigType			Schema			=> schema;

	[Constructor]
	public						MaterialPaletteSerializer()
	{
		schema = ClassType.NewBuilder("Tinman.Material.Keys", TerrainCacheConfig.Instance)
					.WithConfigurator(this)
					.Field("default", MaterialMath.Materials, MaterialMath.Materials.ToValue(MaterialMath.ReplicateByte(0, 255)))
					.Field("keys", MaterialKey.Descriptor.Name.ToListType(), ConfigValue.NullValue)
					.BuildClass();
	}
	
	protected override MaterialPalette Deserialize(ConfigValue a)
	{
		if (a.ValueType == schema)
		{
			var v	= a.GetChild("keys", false);
			MaterialPalette z;
			ConfigList k;
			// A missing or empty key list yields the default palette, and the stored default
			// colour is ignored.
			if (v.IsNull || (k = v.Elements).Size == 0)
				z	= MaterialPalette.CreateDefault();
			else
			{
				z	= new MaterialPalette(MaterialMath.Materials.GetValue(a, "default"));
				for (var n = 0; n < k.Size; n++)
					z.SetKey(MaterialKey.Descriptor.FromValue(k.GetAt(n)));
			}
			return z;
		}
		return base.Deserialize(a);
	}

	internal	static readonly		SingletonBase<MaterialPaletteSerializer>	Instance	= new DefaultSingleton<MaterialPaletteSerializer>();
}
