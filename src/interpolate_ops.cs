/// <summary>
/// Configuration schema for colour functions. Each class type maps to one factory path in
/// CreateFromConfig.
/// </summary>
internal sealed class ColorFunctionSchema : ConfiguratorObject<IColorFunction>
{
	[Constructor] public ColorFunctionSchema()
	{
		BaseType = ClassType.NewBuilder("Tinman.Noise.Color", TerrainCacheConfig.Instance).Abstract().Factory(this).Build();
		ColorRampType = ClassType.NewBuilder("Tinman.Noise.Color.Ramp", TerrainCacheConfig.Instance).Extends(BaseType).Field("noise", (INamed)ScalarNodeBase.NodeRegistry, null).Field("ramp", (INamed)ColorRamp.Descriptor, null).Build();
		ConstantType = ClassType.NewBuilder("Tinman.Noise.Color.Constant", TerrainCacheConfig.Instance).Extends(BaseType).Field("value", (INamed)PackedColor.BaseColors, null).Build();
		OpType = ClassType.NewBuilder("Tinman.Noise.Color.Op", TerrainCacheConfig.Instance).Extends(BaseType).Field("noise", (ConfigType)BaseType, null).Field("op", (INamed)PackedColor.ColorOperations, null).Field("other", (ConfigType)BaseType, (ConfigValue)null, null).Build();
		// The vector type is referenced by a deferred name, so the vector schema is not needed
		// when this schema is built.
		TransformType = ClassType.NewBuilder("Tinman.Noise.Color.Transform", TerrainCacheConfig.Instance).Extends(BaseType).Field("noise", (ConfigType)BaseType, null).Field("other", ConfigType.CreateDeferred("Tinman.Noise.Vector"), null).Build();
	}
	public override ConfigType Schema => BaseType;
	protected override IColorFunction Deserialize(ConfigValue d)
	{
		ConfigType a = d.ValueType;
		// Value types are matched by reference against the types built in the constructor. Any
		// other type falls through to the base factory.
		if ((object)a == ConstantType)
		{
			return ColorFunctionBase.Constant(PackedColor.BaseColors.ReadChild(d, "value"));
		}
		else if ((object)a == ColorRampType)
		{
			IScalarFunction b = ScalarNodeBase.NodeRegistry.ReadChild(d, "noise");
			INumber c = ColorRamp.Descriptor.ReadChild(d, "ramp");
			// These branches go through the extension and op helpers rather than constructors, so
			// the result is simplified just as it is for code-built functions.
			return NoiseFunctionExtensions.ToColorRamp(b, c);
		}
		else if ((object)a == OpType)
		{
			IColorFunction a2 = ReadChild(d, "noise");
			ColorOperation b2 = PackedColor.ColorOperations.ReadChild(d, "op");
			IColorFunction a3 = ReadChild(d, "other");
			return ColorFunctionExtensions.ApplyOp(a2, b2, a3);
		}
		else if ((object)a == TransformType)
		{
			IColorFunction a2 = ReadChild(d, "noise");
			IVectorFunction b3 = VectorFunction.Registry.ReadChild(d, "other");
			return a2.Transform(b3);
		}
		return base.Deserialize(d);
	}
	internal readonly ClassType ColorRampType, ConstantType, OpType, TransformType;
	private readonly ClassType BaseType;

	#region Instance ============================================================================================================================================
	internal static readonly SingletonBase<ColorFunctionSchema> Instance = new DefaultSingleton<ColorFunctionSchema>();
	#endregion ================================================================================================================================================
}

/// <summary>
/// Base for colour-valued functions. The identity values passed to the base are 0 for addition and
/// -1, an all-bits-set packed colour, for multiplication. Subtraction cannot be absorbed into a
/// constant.
/// </summary>
internal abstract partial class ColorFunctionBase : ValueFunctionBase<long>, IColorFunction, IGenericArithmetic<long, IColorFunction>
{
	public static IBinder<IColorFunction> Schema2 => ColorFunctionSchema.Instance.GetInstance();
	/// <summary>
	/// A constant colour is a linear function with a zero scale and no input.
	/// </summary>
	[Factory] public static IColorFunction Constant(long value) { return new LinearColorFunction(null, default, value); }
	public virtual IColorFunction Add(IColorFunction other) => new ColorOpFunction(this, ColorOperation.Add, other).Unit();
	public virtual IColorFunction Subtract(IColorFunction other) => new ColorOpFunction(this, ColorOperation.Subtract, other).Unit();
	public IColorFunction Sum(long b, long a) => (IColorFunction)(object)Combine(b, a);
	/// <summary>
	/// Combine wraps this function in a linear scale and offset, then simplifies the result.
	/// </summary>
	public override INumericValue<long> Combine(long b, long a) => new LinearColorFunction(this, b, a).Zero();
	public virtual IColorFunction Multiply(IColorFunction other) => new ColorOpFunction(this, ColorOperation.Multiply, other).Unit();
	public IColorFunction Unit() => (IColorFunction)(object)Zero();
	public virtual IColorFunction Divide(IColorFunction other) => new ColorOpFunction(this, ColorOperation.Divide, other).Unit();
	public virtual IColorFunction Transform(IVectorFunction transform) => new ColorTransformFunction(this, transform).Unit();
	protected ColorFunctionBase(ReadContext t) : base(t, false, 0, -1) { }
	protected sealed override bool ValuesEqual(long a, long b) => a == b;
}

/// <summary>
/// Computes inner * scale + offset for each channel. A scale of 0 makes the function the constant
/// offset.
/// </summary>
internal sealed class LinearColorFunction : SingleInputFunction<IColorFunction>
{
	private long p_b_nmp,
	             p_a_nmp;
	/// <summary>
	/// The configuration is built up in layers. It becomes a Constant when the scale is 0;
	/// otherwise it is the inner function, multiplied only when the scale is not -1 and then added
	/// only when the offset is not 0.
	/// </summary>
	public override ConfigValue ToConfigValue() { ConfigValue a; if (p_a_nmp == 0) a = ColorFunctionSchema.Instance.GetInstance().ConstantType.CreateValue().NewInstance().SetChild("value", PackedColor.BaseColors.ToValue(p_b_nmp)); else { a = inner.ToConfigValue(); if (p_a_nmp != -1) a = ColorFunctionSchema.Instance.GetInstance().OpType.CreateValue().NewInstance().SetChild("noise", a).SetChild("op", PackedColor.ColorOperations.ToValue(ColorOperation.Multiply)).SetConfigured("other", (IFactory)ColorFunctionBase.Constant(p_a_nmp)); if (p_b_nmp != 0) a = ColorFunctionSchema.Instance.GetInstance().OpType.CreateValue().NewInstance().SetChild("noise", a).SetChild("op", PackedColor.ColorOperations.ToValue(ColorOperation.Add)).SetConfigured("other", (IFactory)ColorFunctionBase.Constant(p_b_nmp)); } return a.Resolve(this); }
	public override bool IsConstant => p_a_nmp == 0 || base.IsConstant;
	public override IColorFunction Add(IColorFunction other) { if (other.IsNumeric) return Sum(-1, other.Value); return base.Add(other); }
	/// <summary>
	/// Each channel is computed as a float, as channel(inner) * channel(scale) + channel(offset),
	/// and the four channels are packed again.
	/// </summary>
	public override long Evaluate(double x, double y, double z) { if (p_a_nmp == 0) return p_b_nmp; long a = ((INumericValue<long>)inner).Evaluate(x, y, z); return PackedColor.FromFloats(PackedColor.GetRedFloat(a) * PackedColor.GetRedFloat(p_a_nmp) + PackedColor.GetRedFloat(p_b_nmp), PackedColor.GetGreenFloat(a) * PackedColor.GetGreenFloat(p_a_nmp) + PackedColor.GetGreenFloat(p_b_nmp), PackedColor.GetBlueFloat(a) * PackedColor.GetBlueFloat(p_a_nmp) + PackedColor.GetBlueFloat(p_b_nmp), PackedColor.GetAlphaFloat(a) * PackedColor.GetAlphaFloat(p_a_nmp) + PackedColor.GetAlphaFloat(p_b_nmp)); }
	public override ISerializable Decode(int s, BinaryStream2 v) { base.Decode(s, v); p_a_nmp = v.ReadLong(); p_b_nmp = v.ReadLong(); return this; }
	public override bool Equals(IValueMarker o) { if (!(o is LinearColorFunction a)) return false; return p_b_nmp == a.p_b_nmp && p_a_nmp == a.p_a_nmp && base.Equals(o); }
	/// <summary>
	/// Composing two linear maps gives scale = a*b and offset = offset*b + a, so the inner function
	/// is evaluated only once.
	/// </summary>
	public override INumericValue<long> Combine(long b, long a) { long x = PackedColor.Multiply(p_a_nmp, b), y = PackedColor.AddChannels(PackedColor.Multiply(p_b_nmp, b), a); return new LinearColorFunction(inner, x, y); }
	public override IColorFunction Multiply(IColorFunction other) { if (other.IsNumeric) return Sum(other.Value, 0); return base.Multiply(other); }
	public override void Encode(int s, BinaryStream2 v) { base.Encode(s, v); v.WriteLong(p_a_nmp); v.WriteLong(p_b_nmp); }
	public override IColorFunction Divide(IColorFunction o) { if (o.IsNumeric) return new LinearColorFunction(inner, p_a_nmp, PackedColor.SubtractSaturated(p_b_nmp, o.Value)); return base.Divide(o); }

	[Constructor] public LinearColorFunction() : base(Descriptor) { }
	/// <summary>
	/// When the scale is 0 the inner function is dropped, because Evaluate never reads it.
	/// </summary>
	internal LinearColorFunction(IColorFunction n, long a, long b) : base(Descriptor, a == 0 ? null : n) { p_a_nmp = a; p_b_nmp = b; }
	public static readonly ReadContext Descriptor = new ComponentFormatOf<LinearColorFunction>("ColorFunction_Linear", 71);
}

internal sealed class ColorOpFunction : DualInputFunction<IColorFunction, IColorFunction>
{
	private ColorOperation p_op_nmp;
	public override ConfigValue ToConfigValue() => ColorFunctionSchema.Instance.GetInstance().OpType.CreateValue().NewInstance().SetConfigured("noise", (IFactory)first).SetChild("op", PackedColor.ColorOperations.ToValue(p_op_nmp)).SetConfigured("other", (IFactory)second).Resolve(this);
	public override long Evaluate(double x, double y, double z)
	{
		long valueA = ((INumericValue<long>)first).Evaluate(x, y, z),
		     valueB = ((INumericValue<long>)second).Evaluate(x, y, z);
		switch (p_op_nmp)
		{
			case ColorOperation.Add: return PackedColor.AddChannels(valueA, valueB);
			// The Subtract and Divide cases map to Blend and SubtractSaturated respectively. The
			// schema and the simplifier depend on this mapping.
			case ColorOperation.Subtract: return PackedColor.Blend(valueA, valueB);
			case ColorOperation.Multiply: return PackedColor.Multiply(valueA, valueB);
			case ColorOperation.Divide: return PackedColor.SubtractSaturated(valueA, valueB);
			default: TinmanException.ReportUnknownItem("ColorFunction_Op.ComputeValue", "ColorFunctionOpCode", (int)p_op_nmp); return 0;
		}
	}
	public override ISerializable Decode(int s, BinaryStream2 v) { base.Decode(s, v); p_op_nmp = (ColorOperation)v.ReadInt(); return this; }
	public override bool Equals(IValueMarker o) { if (!(o is ColorOpFunction a)) return false; return p_op_nmp == a.p_op_nmp && base.Equals(o); }
	public override void Encode(int s, BinaryStream2 v) { base.Encode(s, v); v.WriteInt((int)p_op_nmp); }
	/// <summary>
	/// Add, Multiply and Divide try an algebraic shortcut first. If none applies, the op is kept
	/// unless it is constant, in which case it folds to a constant.
	/// </summary>
	public override INumericValue<long> Zero() { IColorFunction result; switch (p_op_nmp) { case ColorOperation.Add: if ((result = (IColorFunction)(object)SimplifyAdd(first, second)) != null) return result; break; case ColorOperation.Multiply: if ((result = (IColorFunction)(object)SimplifyMultiply(first, second)) != null) return result; break; case ColorOperation.Divide: if ((result = (IColorFunction)(object)SimplifyMin(first, second)) != null) return result; break; } return base.Zero(); }
	internal ColorOpFunction(IColorFunction a, ColorOperation o, IColorFunction b) : base(Descriptor, a, b) => p_op_nmp = o;

	[Constructor] public ColorOpFunction() : base(Descriptor) { }
	public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorOpFunction>("ColorFunction_Op", 72);
}

internal sealed class ColorTransformFunction : DualInputFunction<IColorFunction, IVectorFunction>
{
	[Constructor] public ColorTransformFunction() : base(Descriptor) { }
	internal ColorTransformFunction(IColorFunction a, IVectorFunction b) : base(Descriptor, a, b) { }
	public override ConfigValue ToConfigValue() => ColorFunctionSchema.Instance.GetInstance().TransformType.CreateValue().NewInstance().SetChild("noise", first.ToConfigValue()).SetChild("other", second.ToConfigValue()).Resolve(this);
	/// <summary>
	/// The transform counts as constant if either the colour input or the vector input is numeric.
	/// </summary>
	public override bool IsConstant => first.IsNumeric || second.IsNumeric;
	public override long Evaluate(double x, double y, double z) => ((INumericValue<long>)first).Evaluate(((INumericValue<Vector3>)second).Evaluate(x, y, z));
	/// <summary>
	/// Nested transforms are merged into one, with the inner transform applied to the coordinates
	/// first.
	/// </summary>
	public override IColorFunction Transform(IVectorFunction transform) => first.Transform(second.Transform(transform)).Unit();
	public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorTransformFunction>("ColorFunction_Transform", 73);
}

internal static class ColorFunctionExtensions
{
	public static IColorFunction ApplyOp(this IColorFunction x, ColorOperation o, IColorFunction l = null)
	{
		switch (o)
		{
			case ColorOperation.Add: return x.Add(l);
			case ColorOperation.Subtract: return x.Subtract(l);
			case ColorOperation.Multiply: return x.Multiply(l);
			case ColorOperation.Divide: return x.Divide(l);
			default: TinmanException.ReportUnknownItem("IColorFunctionExtensions.Op", "ColorFunctionOpCode", (int)o); return null;
		}
	}
}

internal static class NoiseFunctionExtensions
{
	/// <summary>
	/// The ramp is simplified as soon as it is built, so a constant noise input folds to a constant
	/// colour.
	/// </summary>
	[HotPath] public static IColorFunction ToColorRamp(this IScalarFunction x, INumber d) { return new ColorRampFunction(x, d).Unit(); }
	/// <summary>
	/// AddConstant calls Multiply, MultiplyConstant calls Max, and Pow calls Remainder. Callers get
	/// these operations regardless of the method names.
	/// </summary>
	[HotPath] public static IScalarFunction AddConstant(this IScalarFunction x, double d) => x.Multiply(ScalarNodeBase.Create(d));
	[HotPath] public static IScalarFunction MultiplyConstant(this IScalarFunction x, double d) => x.Max(ScalarNodeBase.Create(d));
	[HotPath] public static IScalarFunction Fractal(this IScalarFunction x, int a, double d = 0.5, double b = 2, double s = 1, double g = 2) => new RidgedMultiNoise(a, d, b, g, s, x);
	[HotPath] public static IScalarFunction Turbulence(this IScalarFunction x, int a, double b = 0.5, double c = 2) => new SummedOctaveNoise(a, b, c, x);
	/// <summary>
	/// Apply an operation to a scalar field. Unknown operations are reported and return null.
	/// </summary>
	public static IScalarFunction ApplyNoiseOp(this IScalarFunction x, Level2 o, IScalarFunction l = null)
	{
		switch (o)
		{
			case Level2.Negate: return x.Negate();
			case Level2.Add: return x.Add(l);
			case Level2.Reciprocal: return x.Reciprocal();
			case Level2.Multiply: return x.Multiply(l);
			case Level2.Abs: return x.Abs();
			case Level2.Power: return x.Power(l);
			case Level2.Min: return x.Min(l);
			case Level2.Max: return x.Max(l);
			case Level2.Floor: return x.Floor();
			case Level2.Remainder: return x.Remainder(l);
			case Level2.Sqrt: return x.Sqrt();
			case Level2.Sign: return x.Sign();
			case Level2.Divide: return x.Divide(l);
			case Level2.Round: return x.Round();
			case Level2.Truncate: return x.Truncate();
			default: TinmanException.ReportUnknownItem("IScalarFunctionExtensions.Op", "NoiseFunctionOp", (int)o); return null;
		}
	}
	[HotPath] public static IScalarFunction Pow(this IScalarFunction x, double d) => x.Remainder(ScalarNodeBase.Create(d));
	[HotPath] public static IScalarFunction Combine(this IScalarFunction x, IScalarFunction[] d) => new SelectFunction(x, d);
	public static IVectorFunction ToVector(this IScalarFunction x) => new WhirlVectorFunction(x);
}

internal static class VectorFunctionExtensions
{
	[HotPath] public static IVectorFunction VectorTurbulence(this IVectorFunction x, int a, double l = 0.5, double o = 2) => new MultiSumVectorFunction(a, l, o, x);
	/// <summary>
	/// Apply an operation to a vector field. Unknown operations are reported and return null.
	/// </summary>
	public static IVectorFunction ApplyVectorOp(this IVectorFunction x, Mode o, IVectorFunction l = null)
	{
		switch (o)
		{
			case Mode.Add: return x.Add(l);
			case Mode.Divide: return x.Divide(l);
			case Mode.Union: return x.Union(l);
			case Mode.Invert: return x.Invert();
			default: TinmanException.ReportUnknownItem("IVectorFunctionExtensions.Op", "VectorFunctionOpCode", (int)o); return null;
		}
	}
}
