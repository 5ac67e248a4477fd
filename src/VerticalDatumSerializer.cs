/// <summary>
/// Builds VerticalDatum objects from configuration values of its own schema. An object returned by
/// ReadObject is reused as is; otherwise a new datum is made from the name alone. Values of any
/// other type go to the base configurator.
/// </summary>
internal sealed class VerticalDatumSerializer : GeoObjectConfigurator<VerticalDatum> {
    protected override VerticalDatum Deserialize(ConfigValue value) {
        if ((object)value.ValueType == (object)geoSchema) {
            VerticalDatum existing;
            // When ReadObject yields an object, that object is returned and no new datum is
            // created.
            if ((existing = GeoObjectConfigurator<VerticalDatum>.ReadObject(value, (ErrorCollector)null)) != null) {
                return existing;
            }
            return new VerticalDatum(value.GetString("name", false));
        }
        return base.Deserialize(value);
    }
    [Constructor]
    public VerticalDatumSerializer() {
        // The schema adds no fields beyond those BuildSchema supplies.
        geoSchema = this.BuildSchema("Tinman.Georef.Vertical").Build();
    }
    internal static readonly SingletonBase<VerticalDatumSerializer> Loader = new DefaultSingleton<VerticalDatumSerializer>();
}
