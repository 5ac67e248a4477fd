/// <summary>
/// Handles configuration values that hold only a geo object id string, which is read with
/// GeoObjectRef.Parse. The constructor builds the id schema with this instance as its configurator.
/// Apply validates such values, and Deserialize converts them.
/// </summary>
internal sealed class GeoIdConfigurator : ConfiguratorObject<GeoObjectRef>
{
	internal static readonly SingletonBase<GeoIdConfigurator> Factory = new DefaultSingleton<GeoIdConfigurator>();

	internal readonly ClassType idSchema;

	public override ConfigType Schema => idSchema;

	public override void Apply(ConfigValue value, ErrorCollector errors)
	{
		if (value.ValueType == idSchema)
		{
			string text = value.GetString("id", false);
			// A missing id produces no warning; only an id that is present but rejected by Parse
			// is reported.
			if (text != null && GeoObjectRef.Parse(text) == null)
			{
				errors.Warn(ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("Invalid #: '#'").Append(GeoObjectRef.Repository.Name.DisplayNameFor(null, null), null).njh(text, null), ConfigMessageKind.Error));
			}
		}
	}

	protected override GeoObjectRef Deserialize(ConfigValue value)
	{
		if (value.ValueType == idSchema)
		{
			// A missing or invalid id resolves to whatever Parse returns for that string.
			return GeoObjectRef.Parse(value.GetString("id", false));
		}
		return base.Deserialize(value);
	}

	[Constructor]
	public GeoIdConfigurator()
	{
		idSchema = ClassType.NewBuilder("Tinman.Georef.Id", TerrainCacheConfig.Instance).WithConfigurator(this).AddFieldWithDefault("id", ConfigType.NameType, null)
			.Build();
	}
}
