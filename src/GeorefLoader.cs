/// <summary>
/// Builds Raster objects from configuration values of its own schema, which has a coordSys field
/// and a raster field. An object returned by ReadObject is reused as is. Otherwise a new Raster is
/// created from the coordinate system, raster transform and name. Values of any other type are
/// handed to the base configurator.
/// </summary>
internal sealed class GeorefLoader : GeoObjectConfigurator<Raster> {
    protected override Raster Deserialize(ConfigValue value) {
        if ((object)value.ValueType == (object)geoSchema) {
            Raster existing;
            // ReadObject is tried first; when it yields an object, that object is returned and no
            // fields of the value are read.
            if ((existing = GeoObjectConfigurator<Raster>.ReadObject(value, (ErrorCollector)null)) != null) {
                return existing;
            }
            CoordinateSystem coordSys;
            // A missing coordSys child leaves null, which falls back to CoordinateSystem.WGS84.
            if ((coordSys = CoordinateSystem.Factory.ReadChild(value, "coordSys")) == null) {
                coordSys = CoordinateSystem.WGS84;
            }
            IOrigin raster = RasterTransform.Registry.ReadChild(value, "raster");
            string name = value.GetString("name", false);
            // The raster transform and name are passed on as read; neither is checked for null
            // here.
            return new Raster(coordSys, raster, name);
        }
        return base.Deserialize(value);
    }
    [Constructor]
    public GeorefLoader() {
        geoSchema = this.BuildSchema("Tinman.Georef").AddField("coordSys", (INamed)CoordinateSystem.Factory, (ConfigValue)null, (string)null).AddField("raster", (INamed)RasterTransform.Registry, (ConfigValue)null, (string)null).Build();
    }
    internal static readonly SingletonBase<GeorefLoader> Loader = new DefaultSingleton<GeorefLoader>();
}
