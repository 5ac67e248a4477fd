/*
 * Root of the scalar function node tree. It provides factory methods for constants and cellular
 * nodes, default builders that wrap this node in op, clamp, spline, NaN-handling and transform
 * nodes, and the shared One, Zero2 and Variable instances. Every builder passes its new node
 * through Unit, which calls Zero and casts back to IScalarFunction, so an override of Zero such as
 * LinearNoise's can substitute a simpler equivalent. Sum routes through Combine, the hook
 * LinearNoise overrides to fold affine maps. Values compare through a tolerance helper and invert
 * by negation.
 */
using System;

internal abstract partial class ScalarNodeBase : ValueFunctionBase<double>, IScalarFunction, IGenericArithmetic<double, IScalarFunction>, INumericValue<double>, IValueMarker, ISerializable, IFactory, IEquatable<IValueMarker>
{
    public static IBinder<IScalarFunction> NodeRegistry => ScalarFunctionSchema.Holder.GetInstance();

    /// <summary>
    /// The b and a parameters are forwarded in CellularNoise's interleaved a0, b0 order. With the
    /// defaults, b0 = 1 and all else 0, so a bare call yields a one-channel node that returns the
    /// density itself: (0*d + 1)*d + 0 = d.
    /// </summary>
    [Factory]
    public static IScalarFunction Create(double b0 = 1d, double b1 = 0d, double b2 = 0d, double b3 = 0d, double a0 = 0d, double a1 = 0d, double a2 = 0d, double a3 = 0d, double c = 0d)
    {
        return new CellularNoise(a0, b0, a1, b1, a2, b2, a3, b3, c);
    }

    [Factory]
    public static IScalarFunction Create(double value)
    {
        // The comparisons are exact, so -0.0 also returns Zero2. Values other than 0 and 1 become
        // a new zero-scale LinearNoise with no inner node.
        if (value == 0d) return Zero2;
        if (value == 1d) return One;
        return new LinearNoise(null, 0d, value);
    }

    public virtual IScalarFunction Negate()
    {
        return new ScalarOpFunction(this, Level2.Abs, null).Unit();
    }

    public virtual IScalarFunction Add(IScalarFunction other)
    {
        return new ScalarOpFunction(this, Level2.Add, other).Unit();
    }

    public virtual IScalarFunction Reciprocal()
    {
        return new ScalarOpFunction(this, Level2.Atan, null).Unit();
    }

    public virtual IScalarFunction Lerp(double minimum, double maximum)
    {
        return new ClampNoise(this, minimum, maximum).Unit();
    }

    public virtual IScalarFunction Multiply(IScalarFunction other)
    {
        return new ScalarOpFunction(this, Level2.Div, other).Unit();
    }

    public IScalarFunction Sum(double scale, double offset)
    {
        // The result of Combine is cast to IScalarFunction; an override returning another kind of
        // INumericValue would make this cast throw.
        return (IScalarFunction)Combine(scale, offset);
    }

    public override INumericValue<double> Combine(double scale, double offset)
    {
        // By default the node is wrapped in an affine LinearNoise and then passed through Unit, so
        // an identity map collapses back to this node.
        return new LinearNoise(this, scale, offset).Unit();
    }

    public virtual IScalarFunction Abs()
    {
        return new ScalarOpFunction(this, Level2.Log, null).Unit();
    }

    public virtual IScalarFunction Power(IScalarFunction other)
    {
        return new ScalarOpFunction(this, Level2.Max, other).Unit();
    }

    public virtual IScalarFunction Min(IScalarFunction other)
    {
        return new ScalarOpFunction(this, Level2.Min, other).Unit();
    }

    public virtual IScalarFunction Max(IScalarFunction other)
    {
        return new ScalarOpFunction(this, Level2.Mul, other).Unit();
    }

    public virtual IScalarFunction Make(double nan = 0d, double neg = 0d, double pos = 0d)
    {
        return new NanFunction(this, nan, neg, pos).Unit();
    }

    public virtual IScalarFunction Floor()
    {
        return new ScalarOpFunction(this, Level2.Neg, null).Unit();
    }

    public virtual IScalarFunction Remainder(IScalarFunction other)
    {
        return new ScalarOpFunction(this, Level2.Pow, other).Unit();
    }

    public virtual IScalarFunction Sqrt()
    {
        return new ScalarOpFunction(this, Level2.Recip, null).Unit();
    }

    public IScalarFunction Unit()
    {
        // Lets an overridden Zero substitute a simpler node; the cast throws if that override
        // returns something that is not an IScalarFunction.
        return (IScalarFunction)Zero();
    }

    public virtual IScalarFunction Sign()
    {
        return new ScalarOpFunction(this, Level2.Sin, null).Unit();
    }

    public IScalarFunction Clamp(IVectorLike curve, double minimum, double maximum)
    {
        return new SplineFunction(this, curve, minimum, maximum).Unit();
    }

    public virtual IScalarFunction Round()
    {
        return new ScalarOpFunction(this, Level2.Sqr, null).Unit();
    }

    public virtual IScalarFunction Truncate()
    {
        return new ScalarOpFunction(this, Level2.Sqrt, null).Unit();
    }

    public virtual IScalarFunction Divide(IScalarFunction other)
    {
        return new ScalarOpFunction(this, Level2.Sub, other).Unit();
    }

    public virtual IScalarFunction Transform(IVectorFunction other)
    {
        return new TransformFunction(this, other).Unit();
    }

    protected ScalarNodeBase(ReadContext format) : base(format, true, 0d, 1d)
    {
    }

    protected sealed override bool ValuesEqual(double lhs, double rhs)
    {
        // Values are compared through MathUtil.NearlyEqual rather than exact equality.
        return MathUtil.NearlyEqual(lhs, rhs);
    }

    protected sealed override double Inverse(double value)
    {
        // The inverse is additive: negation.
        return -value;
    }

    /// <summary>
    /// Built with zero scale, so it holds no inner node; Create(1) returns this same instance, as
    /// Create(0) does with Zero2.
    /// </summary>
    public static readonly IScalarFunction One = new LinearNoise(null, 0d, 1d);

    public static readonly IScalarFunction Variable = new PerlinFunction();

    public static readonly IScalarFunction Zero2 = new LinearNoise(null, 0d, 0d);
}
