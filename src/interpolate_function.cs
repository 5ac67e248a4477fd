/// <summary>
/// Color node that samples a scalar noise input and maps the result through a color ramp, plus the
/// generic bases for color nodes with one or two inputs. The bases own the inputs: they decode and
/// encode them in field order, compare them with EqualityHelper, and treat the node as constant
/// when every input is null or numeric. Subclasses call the base Decode and Encode before handling
/// their own fields, so the stream holds the inputs first, then the extra fields.
/// </summary>
internal sealed class ColorRampFunction : SingleInputFunction<IScalarFunction>
{
    private INumber p_color_ramp_nmp;
    public override ConfigValue ToConfigValue() => ColorFunctionSchema.Instance.GetInstance().ColorRampType.CreateValue().NewInstance().SetChild("noise", inner.ToConfigValue()).SetChild("ramp", p_color_ramp_nmp.ToConfigValue()).Resolve(this);
    /// <summary>
    /// The inner input is cast to a double-valued function, and its value at the point picks the
    /// color through ColorAt.
    /// </summary>
    public override long Evaluate(double x, double y, double z) => p_color_ramp_nmp.ColorAt(((INumericValue<double>)inner).Evaluate(x, y, z));
    /// <summary>
    /// Must mirror Encode: inputs through the base first, then the ramp object.
    /// </summary>
    public override ISerializable Decode(int version, BinaryStream2 stream) { base.Decode(version, stream); p_color_ramp_nmp = (INumber)(object)stream.ReadObject(); return this; }
    public override bool Equals(IValueMarker other) { if (!(other is ColorRampFunction function)) return false; return p_color_ramp_nmp.Equals(function.p_color_ramp_nmp) && base.Equals(other); }
    public override void Encode(int version, BinaryStream2 stream) { base.Encode(version, stream); stream.WriteObject(p_color_ramp_nmp); }
    /// <summary>
    /// Pushes the transform into the scalar input and wraps the result again, so no separate
    /// transform node is added.
    /// </summary>
    public override IColorFunction Transform(IVectorFunction transform) => inner.Transform(transform).ToColorRamp(p_color_ramp_nmp);

    internal ColorRampFunction(IScalarFunction noise, INumber ramp) : base(Descriptor, noise) => p_color_ramp_nmp = ramp;
    /// <summary>
    /// Used for deserialization; the input and ramp stay unset until Decode runs.
    /// </summary>
    [Constructor] public ColorRampFunction() : base(Descriptor) { }
    public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorRampFunction>("ColorFunction_ColorRamp", 70);
}

internal abstract class SingleInputFunction<T0> : ColorFunctionBase where T0 : class, IValueMarker
{
    protected T0 inner;

    /// <summary>
    /// A null input counts as constant, which covers a scale-0 LinearColorFunction whose input was
    /// dropped.
    /// </summary>
    public override bool IsConstant => inner == null || inner.IsNumeric;
    public override ISerializable Decode(int version, BinaryStream2 stream) { inner = (T0)(object)stream.ReadObject(); return this; }
    /// <summary>
    /// Checks only the runtime type against this generic base and compares the inputs. Subclasses
    /// check their own fields before calling it.
    /// </summary>
    public override bool Equals(IValueMarker other) { if (!(other is SingleInputFunction<T0> function)) return false; if (!EqualityHelper<IValueMarker>.AreEqual((IValueMarker)inner, (IValueMarker)function.inner)) return false; return true; }
    public override void Encode(int version, BinaryStream2 stream) => stream.WriteObject((ISerializable)inner);

    internal SingleInputFunction(ReadContext schema) : base(schema) { }
    internal SingleInputFunction(ReadContext schema, T0 input) : base(schema) => inner = input;
}

internal abstract class DualInputFunction<T0, T1> : ColorFunctionBase where T0 : class, IValueMarker where T1 : class, IValueMarker
{
    protected T0 first;
    protected T1 second;

    /// <summary>
    /// Both inputs must be null or numeric; ColorTransformFunction overrides this to accept either.
    /// </summary>
    public override bool IsConstant => (first == null || first.IsNumeric) && (second == null || second.IsNumeric);
    public override ISerializable Decode(int version, BinaryStream2 stream) { first = (T0)(object)stream.ReadObject(); second = (T1)(object)stream.ReadObject(); return this; }
    public override bool Equals(IValueMarker other) { if (!(other is DualInputFunction<T0, T1> function)) return false; if (!EqualityHelper<IValueMarker>.AreEqual((IValueMarker)first, (IValueMarker)function.first)) return false; if (!EqualityHelper<IValueMarker>.AreEqual((IValueMarker)second, (IValueMarker)function.second)) return false; return true; }
    public override void Encode(int version, BinaryStream2 stream) { stream.WriteObject((ISerializable)first); stream.WriteObject((ISerializable)second); }

    internal DualInputFunction(ReadContext schema) : base(schema) { }
    internal DualInputFunction(ReadContext schema, T0 firstInput, T1 secondInput) : base(schema) { first = firstInput; second = secondInput; }
}
