/// <summary>
/// Converts <see cref="CubeCoord"/> values to and from configuration values.
/// </summary>
sealed class CubeCoordSerializer : DescriptorBase<CubeCoord>
{
    internal static readonly SingletonBase<CubeCoordSerializer> Instance = new DefaultSingleton<CubeCoordSerializer>();

    readonly ClassType classType;

    /// <summary>
    /// Initializes a new instance of the <see cref="CubeCoordSerializer"/> class.
    /// </summary>
    [Constructor]
    public CubeCoordSerializer()
    {
        // The type name is registered with the terrain cache configuration. The face field
        // defaults to NegZ, as the constructor does.
        classType = ClassType.NewBuilder("Solvedex.Cubemap.Coords", TerrainCacheConfig.Instance)
            .AddField("x", ConfigType.Integer)
            .AddField("y", ConfigType.Integer)
            .AddField("face", CubemapMath.FaceEnum, CubemapMath.FaceEnum.Serialize(Orientation.NegZ))
            .Build();
    }

    /// <summary>
    /// Gets the configuration type of serialized <see cref="CubeCoord"/> values.
    /// </summary>
    public override ConfigType Schema => classType;

    /// <summary>
    /// Converts the given coordinate to a configuration value.
    /// </summary>
    public override ConfigValue Serialize(CubeCoord value)
    {
        // X and Y are written as longs but read back with GetInt in Deserialize.
        return classType.ToValue().NewInstance()
            .SetLong("x", value.X)
            .SetLong("y", value.Y)
            .SetChild("face", CubemapMath.FaceEnum.Serialize(value.Face));
    }

    /// <summary>
    /// Converts the given configuration value to a coordinate.
    /// </summary>
    protected override CubeCoord Deserialize(ConfigValue value)
    {
        // The reference check accepts only values of this exact class type; any other type falls
        // back to the base conversion.
        if (ReferenceEquals(value.ValueType, classType))
        {
            int x = value.GetInt("x");
            int y = value.GetInt("y");
            Orientation face = CubemapMath.FaceEnum.DeserializeField(value, "face");
            return new CubeCoord(x, y, face);
        }

        return base.Deserialize(value);
    }
}
