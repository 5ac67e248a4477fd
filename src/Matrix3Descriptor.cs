/// <summary>Reads and writes a Matrix3 as a config value with one number field per entry, row by row.</summary>
internal sealed class Matrix3Descriptor : DescriptorBase<Matrix3>
{
    private static readonly string[] names = { "m00", "m01", "m02", "m10", "m11", "m12", "m20", "m21", "m22" };

    private readonly ClassType type;

    public override ConfigType Schema => type;

    [Constructor]
    public Matrix3Descriptor()
    {
        ClassTypeBuilder builder = ClassType.NewBuilder("Tinman.Math.Mat3", DiagnosticsModule.Instance);
        foreach (string name in names)
            builder = builder.AddField(name, ConfigType.Number, null);
        type = builder.Build();
    }

    public override ConfigValue Serialize(Matrix3 value)
    {
        return type.CreateValue().NewInstance().SetNumber("m00", value.M00).SetNumber("m01", value.M01).SetNumber("m02", value.M02)
            .SetNumber("m10", value.M10).SetNumber("m11", value.M11).SetNumber("m12", value.M12)
            .SetNumber("m20", value.M20).SetNumber("m21", value.M21).SetNumber("m22", value.M22);
    }

    protected override Matrix3 Deserialize(ConfigValue value)
    {
        if (!ReferenceEquals(value.ValueType, type))
            return base.Deserialize(value);
        return new Matrix3(value.GetNumber("m00"), value.GetNumber("m01"), value.GetNumber("m02"),
            value.GetNumber("m10"), value.GetNumber("m11"), value.GetNumber("m12"),
            value.GetNumber("m20"), value.GetNumber("m21"), value.GetNumber("m22"));
    }
}
