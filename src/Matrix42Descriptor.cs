/// <summary>Reads and writes a Matrix42 as a config value with one number field per entry, row by row.</summary>
internal sealed class Matrix42Descriptor : DescriptorBase<Matrix42>
{
    private static readonly string[] names =
    {
        "m00", "m01", "m02", "m03", "m10", "m11", "m12", "m13",
        "m20", "m21", "m22", "m23", "m30", "m31", "m32", "m33",
    };

    private readonly ClassType type;

    public override ConfigType Schema => type;

    [Constructor]
    public Matrix42Descriptor()
    {
        ClassTypeBuilder builder = ClassType.NewBuilder("Tinman.Math.Mat4", DiagnosticsModule.Instance);
        foreach (string name in names)
            builder = builder.AddField(name, ConfigType.Number, null);
        type = builder.Build();
    }

    public override ConfigValue Serialize(Matrix42 value)
    {
        double[] values = { value.M00, value.M01, value.M02, value.M03, value.M10, value.M11, value.M12, value.M13, value.M20, value.M21, value.M22, value.M23, value.M30, value.M31, value.M32, value.M33 };
        ConfigValue result = type.CreateValue().NewInstance();
        for (int i = 0; i < names.Length; i++)
            result = result.SetNumber(names[i], values[i]);
        return result;
    }

    protected override Matrix42 Deserialize(ConfigValue value)
    {
        if (!ReferenceEquals(value.ValueType, type))
            return base.Deserialize(value);
        double[] v = new double[names.Length];
        for (int i = 0; i < names.Length; i++)
            v[i] = value.GetNumber(names[i]);
        return new Matrix42(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8], v[9], v[10], v[11], v[12], v[13], v[14], v[15]);
    }
}
