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

    public override ConfigValue Serialize(Matrix42 m)
    {
        double[] values = { m.M00, m.M01, m.M02, m.M03, m.M10, m.M11, m.M12, m.M13, m.M20, m.M21, m.M22, m.M23, m.M30, m.M31, m.M32, m.M33 };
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
