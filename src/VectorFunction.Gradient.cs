/// <summary>
/// A stateless leaf vector node that returns CellularMath.Gradient at the input point.
/// </summary>
internal sealed class GradientFunction : VectorFunction
{
    public static readonly ReadContext GradientKind =
        new ComponentFormatOf<GradientFunction>("VectorFunction_Gradient", 85);

    public override ConfigValue ToConfigValue()
    {
        return VectorFunctionFactory.Instance.GetInstance().GradientType
            .CreateValue()
            .NewInstance()
            .Resolve(this);
    }

    public override Vector3 Evaluate(
        double x, double y, double z)
    {
        return CellularMath.Gradient(x, y, z);
    }

    public override bool Equals(IValueMarker other)
    {
        // With no fields, equality reduces to a type check, and VectorFunction.Gradient holds a
        // shared instance.
        return other is GradientFunction;
    }

    [Constructor]
    public GradientFunction() : base(GradientKind)
    {
    }
}
