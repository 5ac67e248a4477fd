/// <summary>
/// A leaf scalar node with no fields or children that returns CellularMath.Perlin at the input
/// point.
/// </summary>
internal sealed class PerlinFunction : ScalarNodeBase
{
    public static readonly ReadContext PerlinKind =
        new ComponentFormatOf<PerlinFunction>("ScalarFunction_Perlin", 81);

    public override ConfigValue ToConfigValue()
    {
        return ScalarFunctionSchema.Holder.GetInstance().PerlinType
            .CreateValue()
            .NewInstance()
            .Resolve(this);
    }

    public override double Evaluate(double x, double y, double z)
    {
        return CellularMath.Perlin(x, y, z);
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        return ScalarNodeBase.Variable;
    }

    /// <summary>
    /// With no fields to compare, any two PerlinFunction instances are equal, so only the runtime
    /// type is checked.
    /// </summary>
    public override bool Equals(IValueMarker other)
    {
        return other is PerlinFunction;
    }

    [Constructor]
    public PerlinFunction() : base(PerlinKind)
    {
    }
}
