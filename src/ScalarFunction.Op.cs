/// <summary>
/// Applies one operator, stored as a Level2 code, to a child scalar function and, for two-operand
/// codes, to a second child Other. Evaluate computes Noise first. For Abs, Acos, Log, Neg, Cos,
/// Sqr, Sqrt and Inv it returns at once, so Other is evaluated only inside the default branch and
/// may be null for those codes. The Negate, Abs, Floor, Sqrt, Zero, Round and Truncate overrides
/// return rebuilt trees for some codes and otherwise defer to the base class. The code is
/// serialized as an Int32 after the base fields.
/// </summary>
internal sealed class ScalarOpFunction : BinaryFunctionBase<IScalarFunction, IScalarFunction>
{
    public static readonly ReadContext OpKind =
        new ComponentFormatOf<ScalarOpFunction>("ScalarFunction_Op", 80);

    /// <summary>
    /// _op selects the branch in Evaluate and in every rewrite method; it is set only by the
    /// constructor or by Decode.
    /// </summary>
    private Level2 _op;

    public override ConfigValue ToConfigValue()
    {
        return ScalarFunctionSchema.Holder.GetInstance().OpType
            .CreateValue()
            .NewInstance()
            .SetConfigured("noise", (IFactory)Noise)
            .SetChild("op", ScalarFunctionSchema.Holder.GetInstance().OpCodes.ToValue(_op))
            .SetConfigured("other", (IFactory)Other)
            .Resolve(this);
    }

    public override IScalarFunction Negate()
    {
        if (_op == Level2.Abs)
            return this;
        if (_op == Level2.Neg)
            return Noise.Negate();

        return base.Negate();
    }

    public override double Evaluate(
        double x, double y, double z)
    {
        double otherValue;

        double value = ((INumericValue<double>)Noise).ComputeValue(x, y, z);

        switch (_op)
        {
            case Level2.Abs:
                return value < 0.0 ? -value : value;
            case Level2.Acos:
                // Acos returns radians, and 57.29577951308232 is 180/pi, so the result is in
                // degrees; for example, value = 0 gives 90.
                return MathUtil.Acos(value) * 57.29577951308232;
            case Level2.Log:
                // This is a base-10 logarithm: the natural log divided by ln 10, which is
                // 2.302585092994046. For example, value = 100 gives 2.
                return MathUtil.Log(value) / 2.302585092994046;
            case Level2.Neg:
                return -value;
            case Level2.Cos:
                // The input is taken in degrees: 0.017453292519943295 is pi/180, so value = 180 gives
                // -1.
                return MathUtil.Cos(value * 0.017453292519943295);
            case Level2.Sqr:
                return value * value;
            case Level2.Sqrt:
                return MathUtil.Sqrt(value);
            case Level2.Inv:
                return 1.0 / value;
            default:
                {
                    // Control reaches here only for codes not handled above, so Other is evaluated
                    // for the two-operand codes and for unknown codes.
                    otherValue = ((INumericValue<double>)Other).ComputeValue(x, y, z);

                    switch (_op)
                    {
                        case Level2.Add:
                            return value + otherValue;
                        case Level2.Div:
                            return value / otherValue;
                        case Level2.Max:
                            return MathUtil.Max(value, otherValue);
                        case Level2.Min:
                            return MathUtil.Min(value, otherValue);
                        case Level2.Mul:
                            return value * otherValue;
                        case Level2.Pow:
                            return MathUtil.Pow(value, otherValue);
                        case Level2.Sub:
                            return value - otherValue;
                        default:
                            // An unknown code is reported here, and if the report returns, control
                            // falls through to the final return of 0.0.
                            TinmanException.ReportUnknownItem("ScalarFunction_Op.ComputeValue", "NoiseFunction_OpCode", (int)_op);
                            break;
                    }
                }

                break;
        }

        return 0.0;
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        base.Decode(version, reader);
        // The stored int is cast without a range check, so a value outside Level2's named codes
        // reaches the reporting branch in Evaluate.
        _op = (Level2)reader.ReadInt32();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        var that = (other as ScalarOpFunction);
        if (that == null)
            return false;
        if (_op != that._op)
            return false;
        return base.Equals(other);
    }

    /// <summary>
    /// For Pow, Sqr, Sqrt and Inv this returns a tree rebuilt from the children; every other code
    /// falls back to base.Abs().
    /// </summary>
    public override IScalarFunction Abs()
    {
        switch (_op)
        {
            case Level2.Pow:
                return Noise.Abs().Max(Other);
            case Level2.Sqr:
                return NoiseFunctionExtensions.MultiplyConstant(Noise.Abs(), 2.0);
            case Level2.Sqrt:
                return NoiseFunctionExtensions.MultiplyConstant(Noise.Abs(), 0.5);
            case Level2.Inv:
                return Noise.Abs().Floor();
        }

        return base.Abs();
    }

    public override IScalarFunction Floor()
    {
        if (_op == Level2.Neg)
            return Noise;
        return base.Floor();
    }

    public override IScalarFunction Sqrt()
    {
        if (_op == Level2.Div)
            return Noise.Multiply(Other);
        if (_op == Level2.Pow)
            return Noise.Remainder(Other.Floor());
        if (_op == Level2.Sqr)
            return NoiseFunctionExtensions.Pow(Noise, -2.0);
        if (_op == Level2.Sqrt)
            return NoiseFunctionExtensions.Pow(Noise, -0.5);
        return base.Sqrt();
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        base.Encode(version, writer);
        writer.WriteInt32((int)_op);
    }

    /// <summary>
    /// Tries code-specific rewrites for when a child equals a known constant or both children are
    /// equal, and returns the first one that matches; if none does, base.Zero() is used.
    /// </summary>
    public override INumericValue<double> Zero()
    {
        IScalarFunction result;

        switch (_op)
        {
            // SimplifyAdd is tried first, and the equal-children case is checked only if it
            // returns null.
            case Level2.Add:
                if ((result = (IScalarFunction)SimplifyAdd(Noise, Other)) != null)
                    return result;
                if (Noise.Equals((IValueMarker)Other))
                    return Noise.Sum(2.0, 0.0);
                break;
            case Level2.Div:
                // With Other equal to 1 this first branch is taken even when Noise is 0.
                if (Other.IsEqualTo(1.0))
                    return Noise.Unit();
                if (Noise.IsEqualTo(0.0))
                    return ScalarNodeBase.Zero2;
                if (Noise.IsEqualTo(1.0))
                    return Other.Sqrt().Unit();
                break;
            case Level2.Mul:
                if ((result = (IScalarFunction)SimplifyMultiply(Noise, Other)) != null)
                    return result;
                if (Noise.Equals((IValueMarker)Other))
                    return Noise.Round().Unit();
                break;
            case Level2.Pow:
                // The order of these checks settles overlapping cases: with Other = 0 and Noise =
                // 0 the first check wins, so One is returned and not Zero2.
                if (Other.IsEqualTo(0.0))
                    return ScalarNodeBase.One;
                if (Other.IsEqualTo(1.0))
                    return Noise;
                if (Noise.IsEqualTo(0.0))
                    return ScalarNodeBase.Zero2;
                if (Noise.IsEqualTo(1.0))
                    return ScalarNodeBase.One;
                if (Other.IsEqualTo(-1.0))
                    return Noise.Sqrt().Unit();
                if (Other.IsEqualTo(2.0))
                    return Noise.Round().Unit();
                if (Other.IsEqualTo(0.5))
                    return Noise.Truncate().Unit();
                break;
            case Level2.Sub:
                if ((result = (IScalarFunction)SimplifyMin(Noise, Other)) != null)
                    return result;
                if (Noise.IsEqualTo(0.0))
                    return Other.Floor().Unit();
                break;
        }

        return base.Zero();
    }

    /// <summary>
    /// Sqrt, Abs, Neg and Pow have rewrites here, and Abs and Neg share one branch that rounds
    /// Noise.
    /// </summary>
    public override IScalarFunction Round()
    {
        if (_op == Level2.Sqrt)
            return Noise;
        if (_op == Level2.Abs || _op == Level2.Neg)
            return Noise.Round();
        if (_op == Level2.Pow)
            return Noise.Remainder(NoiseFunctionExtensions.MultiplyConstant(Other, 2.0));
        return base.Round();
    }

    public override IScalarFunction Truncate()
    {
        if (_op == Level2.Pow)
            return Noise.Remainder(NoiseFunctionExtensions.AddConstant(Other, 2.0));
        if (_op == Level2.Sqr)
            return Noise.Negate();

        return base.Truncate();
    }

    [Constructor]
    public ScalarOpFunction() : base(OpKind)
    {
    }

    /// <summary>
    /// other defaults to null, which only the one-operand codes tolerate because Evaluate skips
    /// Other for them.
    /// </summary>
    internal ScalarOpFunction(
        IScalarFunction noise, Level2 op, IScalarFunction other = null) : base(OpKind, noise, other)
    {
        _op = op;
    }
}
