/// <summary>
/// Maps CubemapRect to and from a config class with number fields x, y, width and height and an
/// enum field face. The class is built once in the constructor and shared through the Instance
/// singleton. Serialize writes all five fields. Deserialize reads them back only when the value's
/// type is exactly this class, and otherwise passes the value to the base descriptor.
/// </summary>
sealed class CubemapRectType : DescriptorBase<CubemapRect>
{
    private readonly ClassType rectType;
    public override ConfigType Schema => rectType;
    public override ConfigValue Serialize(CubemapRect rect)
    {
        return rectType.GetPrototype()
            .NewInstance()
            .SetLong("x", rect.Left)
            .SetLong("y", rect.Top)
            .SetLong("width", rect.Width)
            .SetLong("height", rect.Height)
            .SetChild("face", CubemapMath.FaceEnum.ToValue(rect.Face));
    }
    protected override CubemapRect Deserialize(ConfigValue value)
    {
        if (value.ValueType == rectType)
        {
            int left = value.GetInt("x");
            int top = value.GetInt("y");
            int width = value.GetInt("width");
            int height = value.GetInt("height");
            Orientation face = CubemapMath.FaceEnum.ReadField(value, "face");
            // Values go to the constructor as read, with no reordering like FromCorners does.
            return new CubemapRect(left, top, width, height, face);
        }
        return base.Deserialize(value);
    }
    [Constructor]
    public CubemapRectType()
    {
        // x and y default to zero, and face defaults to PositiveZ, the same as the CubemapRect
        // constructor's default face.
        rectType = ClassType.NewBuilder("Tinman.Cubemap.Rect", TerrainCacheConfig.Instance)
            .AddField("width", ConfigType.Number, "# >= 0")
            .AddField("height", ConfigType.Number, "# >= 0")
            .AddField("x", ConfigType.Number, ConfigValue.ZeroValue)
            .AddField("y", ConfigType.Number, ConfigValue.ZeroValue)
            .AddField("face", CubemapMath.FaceEnum, CubemapMath.FaceEnum.ToValue(Orientation.PositiveZ))
            .Build();
    }

    internal static readonly SingletonBase<CubemapRectType> Instance = new DefaultSingleton<CubemapRectType>();
}
