/*
 * Abstract base for nodes that compute a Vector3 from a 3D point, with static factories and
 * combinators that build new nodes from this one. Each combinator creates an OpVectorFunction,
 * LinearVectorFunction or TransformVectorFunction and passes it through Unit, which returns the
 * node's Zero() result cast to IVectorFunction. Add, Union, Divide and Invert build op nodes with
 * Mode.Add, Mode.Mul, Mode.Sub and Mode.Norm in that order, the last one with no second operand.
 * Values are compared with Vector3.Equals, and the inverse of a value is that value scaled by -1.
 */
using System;

internal abstract partial class VectorFunction : ValueFunctionBase<Vector3>, IVectorFunction, IGenericArithmetic<Vector3, IVectorFunction>, INumericValue<Vector3>, IValueMarker, ISerializable, IFactory, IEquatable<IValueMarker>
{
    static public IBinder<IVectorFunction> Registry
    {
        get { return VectorFunctionFactory.Instance.GetInstance(); }
    }

    [Factory]
    static public IVectorFunction Create(Vector3 value)
    {
        // A constant is a linear node with no child, a zero scale and the value as its offset.
        return new LinearVectorFunction((IVectorFunction)null, Vector3.Zero, value);
    }

    [Factory]
    static public IVectorFunction Create(
        double scale, Vector3 offset)
    {
        return new InputFunction(scale, offset);
    }

    public virtual IVectorFunction Add(IVectorFunction other)
    {
        return new OpVectorFunction(this, Mode.Add, other).Unit();
    }

    public IVectorFunction Sum(Vector3 scale, Vector3 offset)
    {
        return (IVectorFunction)Combine(scale, offset);
    }

    public override INumericValue<Vector3> Combine(Vector3 scale, Vector3 offset)
    {
        return new LinearVectorFunction(this, scale, offset).Unit();
    }

    public virtual IVectorFunction Union(IVectorFunction other)
    {
        return new OpVectorFunction(this, Mode.Mul, other).Unit();
    }

    public virtual IVectorFunction Invert()
    {
        return new OpVectorFunction(this, Mode.Norm, (IVectorFunction)null).Unit();
    }

    public IVectorFunction Unit()
    {
        return (IVectorFunction)Zero();
    }

    public virtual IVectorFunction Divide(IVectorFunction other)
    {
        return new OpVectorFunction(this, Mode.Sub, other).Unit();
    }

    public virtual IVectorFunction Transform(IVectorFunction other)
    {
        return new TransformVectorFunction(this, other).Unit();
    }

    protected VectorFunction(ReadContext kind) : base(kind, true, Vector3.Zero, new Vector3(1.0, 1.0, 1.0))
    {
    }

    protected sealed override bool ValuesEqual(Vector3 lhs, Vector3 rhs)
    {
        return lhs.Equals(rhs);
    }

    protected sealed override Vector3 Inverse(Vector3 value)
    {
        return value.Scale(-1.0);
    }

    public static readonly IVectorFunction Gradient = new GradientFunction();
}
