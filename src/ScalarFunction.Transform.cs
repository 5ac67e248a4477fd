/// <summary>
/// Evaluates a scalar function at a warped point: Other maps the input coordinates to a Vector3,
/// and Noise is evaluated at that Vector3.
/// </summary>
internal sealed class TransformFunction : BinaryFunctionBase<IScalarFunction, IVectorFunction>
{
    public static readonly ReadContext TransformKind =
        new ComponentFormatOf<TransformFunction>("ScalarFunction_Transform", 84);

    public override ConfigValue ToConfigValue()
    {
        return ScalarFunctionSchema.Holder.GetInstance().TransformType
            .CreateValue()
            .NewInstance()
            .SetChild("noise", Noise.ToConfig())
            .SetChild("other", Other.ToConfig())
            .Resolve(this);
    }

    public override bool IsConstant
    {
        // Either child being numeric is enough for the whole node to count as constant.
        get { return (Noise.IsNumeric || Other.IsNumeric); }
    }

    public override double Evaluate(double x, double y, double z)
    {
        return ((INumericValue<double>)Noise).ComputeValue(((INumericValue<Vector3>)Other).ComputeValue(x, y, z));
    }

    public override IScalarFunction Transform(IVectorFunction function)
    {
        // A further transform is applied to Other before Noise, so the new warp composes with the
        // existing one inside a single chain.
        return Noise.Transform(Other.Transform(function));
    }

    [Constructor]
    public TransformFunction() : base(TransformKind)
    {
    }

    internal TransformFunction(
        IScalarFunction noise, IVectorFunction other) : base(TransformKind, noise, other)
    {
    }
}
