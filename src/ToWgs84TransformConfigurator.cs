/// <summary>
/// Reads datum operations from configuration: a registered id wins, otherwise the operation is
/// built from its fields.
/// </summary>
internal sealed class ToWgs84TransformConfigurator : GeoObjectConfigurator<ToWgs84Transform>
{
    internal static readonly SingletonBase<ToWgs84TransformConfigurator> Factory = new DefaultSingleton<ToWgs84TransformConfigurator>();

    protected override ToWgs84Transform Deserialize(ConfigValue value)
    {
        if (value.ValueType == geoSchema)
        {
            ToWgs84Transform operation;
            if ((operation = ReadObject(value)) != null)
            {
                return operation;
            }
            return new ToWgs84Transform(CoordinateSystem.Factory.ReadChild(value, "source"), CoordinateSystem.Factory.ReadChild(value, "target"),
                ProjectionFactory.Registry.ReadChild(value, "transform"), value.GetNumber("accuracy"),
                new Point2(value.GetNumber("east"), value.GetNumber("north")), new Point2(value.GetNumber("west"), value.GetNumber("south")),
                value.GetString("name", false));
        }
        return base.Deserialize(value);
    }

    [Constructor]
    public ToWgs84TransformConfigurator()
    {
        geoSchema = BuildSchema("Tinman.Georef.DatumOperation").AddField("source", CoordinateSystem.Factory, null, "# != null")
            .AddField("target", CoordinateSystem.Factory, null, "# != null").AddField("transform", ProjectionFactory.Registry, null, "# != null")
            .AddField("accuracy", ConfigType.Number, ConfigValue.ZeroValue)
            .AddField("east", ConfigType.Number, ConfigValue.NewNumber(180d)).AddField("north", ConfigType.Number, ConfigValue.NewNumber(90d))
            .AddField("west", ConfigType.Number, ConfigValue.NewNumber(-180d)).AddField("south", ConfigType.Number, ConfigValue.NewNumber(-90d)).Build();
    }
}
