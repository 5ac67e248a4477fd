internal sealed class MaterialKeySerializer : DescriptorBase<MaterialKey>
{
	private readonly ClassType		schema;

	public override ConfigType			Schema			=> schema;

	[Constructor]
	public						MaterialKeySerializer()
	{
		schema = ClassType.NewBuilder("Tinman.Material.Key", TerrainCacheConfig.Instance)
					.Field("material",	ConfigType.CountType,	"# >= 0 && # <= 255")
					.Field("color",		PackedColor.BaseColors)
					.Field("distance",	ConfigType.CountType,		ConfigValue.OneValue)
					.Field("weight",		ConfigType.CountType,		ConfigValue.OneValue)
					.Field("clamp",		ConfigType.CountType,		ConfigValue.OneValue)
					.BuildClass();
	}
	
	public override ConfigValue			Serialize(MaterialKey a)
	{
		return schema.NewValue().NewInstance().SetLong("material", (long)a.Material).SetChild("color", PackedColor.BaseColors.ToValue(a.Color))
					.SetNumber("distance", a.Distance).SetNumber("weight", a.Weight).SetNumber("clamp", a.Clamp);
	}
	
	protected override MaterialKey		Deserialize(ConfigValue a)
	{
		if (a.ValueType == schema)
		{
			var b	= a.GetInt("material");
			var c	= PackedColor.BaseColors.GetValue(a, "color");
			var x	= a.GetNumber("distance");
			var y	= a.GetNumber("weight");
			var z	= a.GetNumber("clamp");
			// Rebuilt through the constructor, so non-positive values read from config disable the
			// key.
			return new MaterialKey(b, c, x, y, z);
		}
		return base.Deserialize(a);
	}
	
	internal	static readonly		SingletonBase<MaterialKeySerializer>	Instance		= new DefaultSingleton<MaterialKeySerializer>();
}
