/// <summary>
/// Builds UnitOfMeasure objects from configuration values of its own schema, with fields type and
/// standard. An object returned by ReadObject is reused as is. Otherwise a new unit is created from
/// the name, the standard factor and the type. Values of any other type go to the base
/// configurator.
/// </summary>
internal sealed class UnitOfMeasureSerializer : GeoObjectConfigurator<UnitOfMeasure> {
    protected override UnitOfMeasure Deserialize(ConfigValue value) {
        if ((object)value.ValueType == (object)geoSchema) {
            UnitOfMeasure existing;
            // ReadObject is tried first; when it yields an object, the name, standard and type
            // fields are not read.
            if ((existing = GeoObjectConfigurator<UnitOfMeasure>.ReadObject(value, (ErrorCollector)null)) != null) {
                return existing;
            }
            string name = value.GetString("name", false);
            // The standard field becomes the unit's factor. It is not checked for zero.
            double factor = value.GetNumber("standard");
            AnchorPoint unitType = UnitOfMeasure.UnitTypeDescriptor.ReadChild(value, "type");
            return new UnitOfMeasure(factor, unitType, name);
        }
        return base.Deserialize(value);
    }
    [Constructor]
    public UnitOfMeasureSerializer() {
        // The type field defaults to Scale, and the standard field defaults to
        // ConfigValue.OneValue.
        geoSchema = this.BuildSchema("Tinman.Georef.Unit").AddField("type", (INamed)UnitOfMeasure.UnitTypeDescriptor, UnitOfMeasure.UnitTypeDescriptor.ToValue(AnchorPoint.Scale), (string)null).AddField("standard", ConfigType.Number, ConfigValue.OneValue, (string)null).Build();
    }
    internal static readonly SingletonBase<UnitOfMeasureSerializer> Loader = new DefaultSingleton<UnitOfMeasureSerializer>();
}
