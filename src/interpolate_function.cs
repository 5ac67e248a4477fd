/// <summary>
/// Colours a scalar noise field by looking up its value in a colour ramp.
/// </summary>
internal sealed class ColorRampFunction : SingleInputFunction<IScalarFunction>
{
    private INumber p_color_ramp_nmp;
    public override ConfigValue ToConfigValue() => ColorFunctionSchema.Instance.GetInstance().ColorRampType.CreateValue().NewInstance().SetChild("noise", inner.ToConfigValue()).SetChild("ramp", p_color_ramp_nmp.ToConfigValue()).Resolve(this);
    public override long Evaluate(double x, double y, double z) => p_color_ramp_nmp.ColorAt(((INumericValue<double>)inner).Evaluate(x, y, z));
    /// <summary>
    /// Decoding must read the base data first and then the ramp, matching the order in Encode.
    /// </summary>
    public override ISerializable Decode(int s, BinaryStream2 v) { base.Decode(s, v); p_color_ramp_nmp = (INumber)(object)v.ReadObject(); return this; }
    public override bool Equals(IValueMarker o) { if (!(o is ColorRampFunction a)) return false; return p_color_ramp_nmp.Equals(a.p_color_ramp_nmp) && base.Equals(o); }
    public override void Encode(int s, BinaryStream2 v) { base.Encode(s, v); v.WriteObject(p_color_ramp_nmp); }
    /// <summary>
    /// The coordinate transform is pushed into the noise, so the ramp then applies to the
    /// transformed noise.
    /// </summary>
    public override IColorFunction Transform(IVectorFunction a) => inner.Transform(a).ToColorRamp(p_color_ramp_nmp);

    internal ColorRampFunction(IScalarFunction n, INumber p) : base(Descriptor, n) => p_color_ramp_nmp = p;
    [Constructor] public ColorRampFunction() : base(Descriptor) { }
    public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorRampFunction>("ColorFunction_ColorRamp", 70);
}

/// <summary>
/// Base class for colour functions with one input. Encode and Decode write and read only that
/// input.
/// </summary>
internal abstract class SingleInputFunction<T0> : ColorFunctionBase where T0 : class, IValueMarker
{
    protected T0 inner;

    /// <summary>
    /// A function with no input, or with a numeric (constant) input, counts as constant.
    /// </summary>
    public override bool IsConstant => inner == null || inner.IsNumeric;
    public override ISerializable Decode(int i, BinaryStream2 v) { inner = (T0)(object)v.ReadObject(); return this; }
    public override bool Equals(IValueMarker o) { if (!(o is SingleInputFunction<T0> a)) return false; if (!EqualityHelper<IValueMarker>.AreEqual((IValueMarker)inner, (IValueMarker)a.inner)) return false; return true; }
    public override void Encode(int s, BinaryStream2 v) => v.WriteObject((ISerializable)inner);

    internal SingleInputFunction(ReadContext a) : base(a) { }
    internal SingleInputFunction(ReadContext a, T0 n) : base(a) => inner = n;
}

/// <summary>
/// Base class for colour functions with two inputs. They are serialised in the order first, then
/// second, and Decode reads them back in the same order.
/// </summary>
internal abstract class DualInputFunction<T0, T1> : ColorFunctionBase where T0 : class, IValueMarker where T1 : class, IValueMarker
{
    protected T0 first;
    protected T1 second;

    public override bool IsConstant => (first == null || first.IsNumeric) && (second == null || second.IsNumeric);
    public override ISerializable Decode(int i, BinaryStream2 v) { first = (T0)(object)v.ReadObject(); second = (T1)(object)v.ReadObject(); return this; }
    public override bool Equals(IValueMarker q) { if (!(q is DualInputFunction<T0, T1> o)) return false; if (!EqualityHelper<IValueMarker>.AreEqual((IValueMarker)first, (IValueMarker)o.first)) return false; if (!EqualityHelper<IValueMarker>.AreEqual((IValueMarker)second, (IValueMarker)o.second)) return false; return true; }
    public override void Encode(int s, BinaryStream2 v) { v.WriteObject((ISerializable)first); v.WriteObject((ISerializable)second); }

    internal DualInputFunction(ReadContext a) : base(a) { }
    internal DualInputFunction(ReadContext a, T0 n, T1 o) : base(a) { first = n; second = o; }
}
