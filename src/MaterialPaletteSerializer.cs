/// <summary>
/// Config binding for MaterialPalette: a default color field and a list of key entries.
/// </summary>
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
	
	/// <summary>
	/// A missing or empty keys list yields CreateDefault and ignores the default field; otherwise
	/// every entry passes through SetKey on a palette built with that default, so a later entry for
	/// the same material replaces an earlier one.
	/// </summary>
	protected override MaterialPalette Deserialize(ConfigValue value)
	{
		if (value.ValueType == schema)
		{
			var v	= value.GetChild("keys", false);
			MaterialPalette palette;
			ConfigList k;
			if (v.IsNull || (k = v.Elements).Size == 0)
				palette	= MaterialPalette.CreateDefault();
			else
			{
				palette	= new MaterialPalette(MaterialMath.Materials.GetValue(value, "default"));
				for (var n = 0; n < k.Size; n++)
					palette.SetKey(MaterialKey.Descriptor.FromValue(k.GetAt(n)));
			}
			return palette;
		}
		return base.Deserialize(value);
	}

	internal	static readonly		SingletonBase<MaterialPaletteSerializer>	Instance	= new DefaultSingleton<MaterialPaletteSerializer>();
}
