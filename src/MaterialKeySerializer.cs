/// <summary>
/// Maps MaterialKey to and from a config class with material, color, distance, weight and clamp
/// fields; the numbers default to one, and material carries the rule "# &gt;= 0 &amp;&amp; # &lt;=
/// 255". Deserialize rebuilds keys through the MaterialKey constructor, so its reset of bad values
/// applies, and leaves other value types to the base class.
/// </summary>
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
	
	public override ConfigValue			Serialize(MaterialKey value)
	{
		return schema.NewValue().NewInstance().SetLong("material", (long)value.Material).SetChild("color", PackedColor.BaseColors.ToValue(value.Color))
					.SetNumber("distance", value.Distance).SetNumber("weight", value.Weight).SetNumber("clamp", value.Clamp);
	}
	
	protected override MaterialKey		Deserialize(ConfigValue value)
	{
		if (value.ValueType == schema)
		{
			var material	= value.GetInt("material");
			var color	= PackedColor.BaseColors.GetValue(value, "color");
			var x	= value.GetNumber("distance");
			var y	= value.GetNumber("weight");
			var z	= value.GetNumber("clamp");
			return new MaterialKey(material, color, x, y, z);
		}
		return base.Deserialize(value);
	}
	
	/// <summary>
	/// Shared instance behind MaterialKey.Descriptor.
	/// </summary>
	internal	static readonly		SingletonBase<MaterialKeySerializer>	Instance		= new DefaultSingleton<MaterialKeySerializer>();
}
