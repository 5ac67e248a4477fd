/// <summary>
/// Turns configuration values of the datum schema into Datum objects. Deserialize first tries the
/// id field through the shared registry lookup and returns that object when it finds one. Otherwise
/// it builds a new datum from the ellipsoid, meridian and name fields, using WGS84 and Greenwich
/// for missing components. Values of any other type go to the base configurator.
/// </summary>
internal sealed class DatumConfigurator : GeoObjectConfigurator<Datum>
{
	internal static readonly SingletonBase<DatumConfigurator> Factory = new DefaultSingleton<DatumConfigurator>();

	protected override Datum Deserialize(ConfigValue value)
	{
		if (value.ValueType == geoSchema)
		{
			Datum datum;
			if ((datum = GeoObjectConfigurator<Datum>.ReadObject(value)) != null)
			{
				return datum;
			}
			Ellipsoid ellipsoid = Ellipsoid.Provider.BindMember(value, "ellipsoid");
			Meridian meridian = Meridian.Catalog.BindMember(value, "meridian");
			string name = value.GetString("name", false);
			if (ellipsoid == null)
			{
				ellipsoid = Ellipsoid.WGS84;
			}
			if (meridian == null)
			{
				meridian = Meridian.Greenwich;
			}
			return new Datum(ellipsoid, meridian, name);
		}
		return base.Deserialize(value);
	}

	[Constructor]
	public DatumConfigurator()
	{
		geoSchema = BuildSchema("Tinman.Georef.Datum").AddTypedField("ellipsoid", Ellipsoid.Provider, null, null).AddTypedField("meridian", Meridian.Catalog, null, null)
			.Build();
	}
}
