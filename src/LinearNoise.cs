/// <summary>
/// Represents scale * noise + value over an inner scalar function. It also serves as a plain
/// constant when scale is zero; in that case the constructor drops the inner node and Evaluate
/// skips it. Arithmetic overrides fold numeric operands into a new LinearNoise instead of building
/// op nodes, and Combine composes two affine maps into one. ToConfigValue expands the node back
/// into either a constant config or a chain of multiply and add/subtract op configs around the
/// inner noise config.
/// </summary>
internal sealed class LinearNoise : ScalarFunctionBaseGeneric<IScalarFunction>
{
    private double _scale;
    private double _value;

    public override ConfigValue ToConfigValue()
    {
        var runtime = ScalarFunctionSchema.Holder.GetInstance();
        ConfigValue config;
        // Zero scale exports a constant config. Otherwise the inner config is wrapped once for the
        // scale, skipped at 1, and once for the offset, skipped at 0. For example, scale 2 and
        // value -3 give ((noise Mul 2) Sub 3).
        if (_scale == 0)
        {
            config = runtime.ConstantType.AsConfigValue().NewInstance().SetNumber("value", _value);
        }
        else
        {
            config = Noise.ToConfig();
            if (_scale != 1)
                config = runtime.OpType.AsConfigValue().NewInstance().SetChild("noise", config)
                    .SetChild("op", runtime.OpCodes.ToValue(Level2.Mul))
                    .SetConfigured("other", (IFactory)Create(_scale));
            if (_value != 0)
                config = runtime.OpType.AsConfigValue().NewInstance().SetChild("noise", config)
                    .SetChild("op", runtime.OpCodes.ToValue(_value < 0 ? Level2.Sub : Level2.Add))
                    .SetConfigured("other", (IFactory)Create(_value < 0 ? -_value : _value));
        }

        return config.Resolve(this);
    }

    /// <summary>
    /// Zero scale makes the node constant whatever the inner function is.
    /// </summary>
    public override bool IsConstant => _scale == 0 || base.IsConstant;

    public override IScalarFunction Add(IScalarFunction other)
    {
        // A numeric operand goes through Combine with scale 1, so adding 5 to 2*noise + 1 yields
        // 2*noise + 6 with no op node.
        if (other.IsNumeric) return Sum(1, other.Value);
        return base.Add(other);
    }

    public override double Evaluate(double x, double y, double z)
    {
        // Example: inner sample 0.4, scale 2 and value -1 give 0.8 - 1 = -0.2.
        if (_scale != 0.0) return ((INumericValue<double>)Noise).ExecuteFunction(x, y, z) * _scale + _value;
        return _value;
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        // The inner node is read first by the base, then the scale and the value, matching Encode.
        base.Decode(version, reader);
        _scale = reader.ReadDouble();
        _value = reader.ReadDouble();
        return this;
    }

    public override IScalarFunction Multiply(IScalarFunction other)
    {
        if (!other.IsNumeric) return base.Multiply(other);
        var constant = other.Value;
        return new LinearNoise(Noise, _scale / constant, _value / constant);
    }

    public override bool Equals(IValueMarker other)
    {
        if (!(other is LinearNoise linearNoise)) return false;
        if (_value != linearNoise._value) return false;
        if (_scale != linearNoise._scale) return false;
        return base.Equals(other);
    }

    /// <summary>
    /// Applies (scale, value) after this node's own map, giving noise * (_scale * scale) + (_value
    /// * scale + value). For example, _scale 2 and _value 1 combined with scale 3 and value 4 give
    /// scale 6 and value 7. Because this overrides the base, which would wrap the node in another
    /// LinearNoise, chains stay one level deep.
    /// </summary>
    public override INumericValue<double> Combine(double scale, double value)
    {
        var newScale = _scale * scale;
        var newValue = _value * scale + value;
        return new LinearNoise(Noise, newScale, newValue);
    }

    public override IScalarFunction Max(IScalarFunction other)
    {
        if (other.IsNumeric) return Sum(other.Value, 0);
        return base.Max(other);
    }

    public override IScalarFunction Floor()
    {
        return new LinearNoise(Noise, -_scale, -_value);
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        base.Encode(version, writer);
        writer.WriteDouble(_scale);
        writer.WriteDouble(_value);
    }

    public override INumericValue<double> Zero()
    {
        // An identity map (scale 1, offset 0) unwraps to the inner node itself; any other map
        // defers to the base.
        if (_scale == 1.0 && _value == 0.0) return Noise;
        return base.Zero();
    }

    public override IScalarFunction Divide(IScalarFunction other)
    {
        if (other.IsNumeric) return Sum(1, -other.Value);
        return base.Divide(other);
    }

    [Constructor]
    public LinearNoise() : base(LinearTypeInfo)
    {
    }

    /// <summary>
    /// With zero scale no inner node is stored, so constants hold no reference to the noise passed
    /// in.
    /// </summary>
    internal LinearNoise(IScalarFunction noise, double scale, double value) : base(LinearTypeInfo, scale == 0d ? null : noise)
    {
        _scale = scale;
        _value = value;
    }

    public static readonly ReadContext LinearTypeInfo = new ComponentFormatOf<LinearNoise>("ScalarFunction_Linear", 76);
}
