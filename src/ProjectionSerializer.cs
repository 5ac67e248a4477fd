/// <summary>
/// Config serializer for map projections. It builds an abstract base type with this object as its
/// factory, and two subtypes: Mercator with no fields, and Plate Carree with a longitude and two
/// latitude bounds. Deserialize matches the value's exact type and rebuilds through
/// MapProjectionBase's factories; other types go to the base implementation.
/// </summary>
sealed class ProjectionSerializer : ConfiguratorObject<ITransformSource>
{
    /// <summary>
    /// Internal so that each projection's ToConfig can create an instance of its own type.
    /// </summary>
    internal readonly ClassType MercatorType;
    internal readonly ClassType PlateCareeType;
    private readonly ClassType projectionType;
    public override ConfigType Schema => projectionType;
    protected override ITransformSource Deserialize(ConfigValue value)
    {
        ConfigType type = value.ValueType;
        if (type == MercatorType)
        {
            return MapProjectionBase.CreateMercator();
        }
        else if (type == PlateCareeType)
        {
            double longitude = value.GetNumber("longitude");
            double latitudeTop = value.GetNumber("latitudeTop");
            double latitudeBottom = value.GetNumber("latitudeBottom");
            return MapProjectionBase.CreatePlateCaree(longitude, latitudeTop, latitudeBottom);
        }

        return base.Deserialize(value);
    }
    [Constructor]
    public ProjectionSerializer()
    {
        // The base type is built first because both subtypes extend it.
        projectionType = ClassType.NewBuilder("Tinman.Projection", TerrainCacheConfig.Instance)
            .MakeAbstract()
            .SetFactory(this)
            .Build();
        // The field defaults are the same as CreatePlateCaree's parameter defaults, so a left-out
        // field and a left-out argument give the same projection.
        PlateCareeType = ClassType.NewBuilder("Tinman.Projection.PlateCaree", TerrainCacheConfig.Instance)
            .Extend(projectionType)
            .AddField("longitude", ConfigType.Number, ConfigValue.NewNumber(-180d))
            .AddField("latitudeTop", ConfigType.Number, ConfigValue.NewNumber(90d))
            .AddField("latitudeBottom", ConfigType.Number, ConfigValue.NewNumber(-90d))
            .Build();
        MercatorType = ClassType.NewBuilder("Tinman.Projection.Mercator", TerrainCacheConfig.Instance)
            .Extend(projectionType)
            .Build();
    }
    internal static readonly SingletonBase<ProjectionSerializer> Instance = new DefaultSingleton<ProjectionSerializer>();
}
