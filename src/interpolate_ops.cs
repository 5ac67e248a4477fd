/// <summary>
/// Maps color function nodes to and from a configuration schema and supplies the color node types
/// built on ValueFunctionBase&lt;long&gt;. Their values are packed colors. ColorFunctionSchema
/// declares one class type per config node, and its Deserialize rebuilds nodes through the same
/// factory and arithmetic calls that code uses, so reading a config also simplifies it. Arithmetic
/// on a color node builds a ColorOpFunction, LinearColorFunction or ColorTransformFunction and
/// immediately calls Unit, which runs Zero to fold constants and identity operands. The extension
/// classes dispatch enum-coded operations to the matching interface methods for color, scalar and
/// vector functions.
/// </summary>
internal sealed class ColorFunctionSchema : ConfiguratorObject<IColorFunction>
{
	[Constructor] public ColorFunctionSchema()
	{
		// Abstract root type whose factory is this schema, so each derived type below is read back
		// through Deserialize.
		BaseType = ClassType.NewBuilder("Tinman.Noise.Color", TerrainCacheConfig.Instance).Abstract().Factory(this).Build();
		// Field names here must match the SetChild and SetConfigured names used by the
		// ToConfigValue methods and the ReadChild calls in Deserialize.
		ColorRampType = ClassType.NewBuilder("Tinman.Noise.Color.Ramp", TerrainCacheConfig.Instance).Extends(BaseType).Field("noise", (INamed)ScalarNodeBase.NodeRegistry, null).Field("ramp", (INamed)ColorRamp.Descriptor, null).Build();
		ConstantType = ClassType.NewBuilder("Tinman.Noise.Color.Constant", TerrainCacheConfig.Instance).Extends(BaseType).Field("value", (INamed)PackedColor.BaseColors, null).Build();
		OpType = ClassType.NewBuilder("Tinman.Noise.Color.Op", TerrainCacheConfig.Instance).Extends(BaseType).Field("noise", (ConfigType)BaseType, null).Field("op", (INamed)PackedColor.ColorOperations, null).Field("other", (ConfigType)BaseType, (ConfigValue)null, null).Build();
		// The vector input type is referred to by name through a deferred type rather than a
		// ClassType built here.
		TransformType = ClassType.NewBuilder("Tinman.Noise.Color.Transform", TerrainCacheConfig.Instance).Extends(BaseType).Field("noise", (ConfigType)BaseType, null).Field("other", ConfigType.CreateDeferred("Tinman.Noise.Vector"), null).Build();
	}
	public override ConfigType Schema => BaseType;
	/// <summary>
	/// Dispatches on the exact config type by reference comparison; any other type goes to the base
	/// implementation.
	/// </summary>
	protected override IColorFunction Deserialize(ConfigValue value)
	{
		ConfigType type = value.ValueType;
		if ((object)type == ConstantType)
		{
			return ColorFunctionBase.Constant(PackedColor.BaseColors.ReadChild(value, "value"));
		}
		else if ((object)type == ColorRampType)
		{
			IScalarFunction noise = ScalarNodeBase.NodeRegistry.ReadChild(value, "noise");
			INumber ramp = ColorRamp.Descriptor.ReadChild(value, "ramp");
			// ToColorRamp wraps the noise and calls Unit, so a numeric noise input folds to a
			// constant color node.
			return NoiseFunctionExtensions.ToColorRamp(noise, ramp);
		}
		else if ((object)type == OpType)
		{
			IColorFunction noise = ReadChild(value, "noise");
			ColorOperation op = PackedColor.ColorOperations.ReadChild(value, "op");
			IColorFunction other = ReadChild(value, "other");
			// Goes through Add, Subtract, Multiply or Divide on the decoded node. The Op nodes
			// that LinearColorFunction writes therefore pass through the same simplifiers as
			// arithmetic in code.
			return ColorFunctionExtensions.ApplyOp(noise, op, other);
		}
		else if ((object)type == TransformType)
		{
			IColorFunction noise = ReadChild(value, "noise");
			IVectorFunction transform = VectorFunction.Registry.ReadChild(value, "other");
			// Goes through Transform, so a ColorTransformFunction input merges the transforms
			// instead of nesting another node.
			return noise.Transform(transform);
		}
		return base.Deserialize(value);
	}
	internal readonly ClassType ColorRampType, ConstantType, OpType, TransformType;
	private readonly ClassType BaseType;

	#region Instance ============================================================================================================================================
	/// <summary>
	/// Shared instance that the ToConfigValue methods and Schema2 read.
	/// </summary>
	internal static readonly SingletonBase<ColorFunctionSchema> Instance = new DefaultSingleton<ColorFunctionSchema>();
	#endregion ================================================================================================================================================
}

internal abstract partial class ColorFunctionBase : ValueFunctionBase<long>, IColorFunction, IGenericArithmetic<long, IColorFunction>
{
	public static IBinder<IColorFunction> Schema2 => ColorFunctionSchema.Instance.GetInstance();
	/// <summary>
	/// Scale 0 drops the input, so the node is constant and Evaluate returns value directly.
	/// </summary>
	[Factory] public static IColorFunction Constant(long value) { return new LinearColorFunction(null, default, value); }
	/// <summary>
	/// Each arithmetic method builds an op node and then calls Unit, so ColorOpFunction.Zero can
	/// replace it with a simpler node.
	/// </summary>
	public virtual IColorFunction Add(IColorFunction other) => new ColorOpFunction(this, ColorOperation.Add, other).Unit();
	public virtual IColorFunction Subtract(IColorFunction other) => new ColorOpFunction(this, ColorOperation.Subtract, other).Unit();
	public IColorFunction Sum(long scale, long offset) => (IColorFunction)(object)Combine(scale, offset);
	/// <summary>
	/// Wraps this node in a linear node and folds it if constant. LinearColorFunction overrides
	/// this to compose in place instead of nesting.
	/// </summary>
	public override INumericValue<long> Combine(long scale, long offset) => new LinearColorFunction(this, scale, offset).Zero();
	public virtual IColorFunction Multiply(IColorFunction other) => new ColorOpFunction(this, ColorOperation.Multiply, other).Unit();
	/// <summary>
	/// The cast goes through object because Zero is typed as INumericValue&lt;long&gt;.
	/// </summary>
	public IColorFunction Unit() => (IColorFunction)(object)Zero();
	public virtual IColorFunction Divide(IColorFunction other) => new ColorOpFunction(this, ColorOperation.Divide, other).Unit();
	public virtual IColorFunction Transform(IVectorFunction transform) => new ColorTransformFunction(this, transform).Unit();
	/// <summary>
	/// Passes false for consume-from-right, 0 as the value Add ignores and Multiply reduces to
	/// zero, and -1 as the value Multiply ignores.
	/// </summary>
	protected ColorFunctionBase(ReadContext schema) : base(schema, false, 0, -1) { }
	protected sealed override bool ValuesEqual(long lhs, long rhs) => lhs == rhs;
}

internal sealed class LinearColorFunction : SingleInputFunction<IColorFunction>
{
	/// <summary>
	/// The node computes value*a + b per channel, where a is the scale and b the offset.
	/// </summary>
	private long p_b_nmp,
	             p_a_nmp;
	/// <summary>
	/// A scale of 0 is written as a Constant node holding the offset. Otherwise the input's config
	/// is wrapped in a Multiply op unless the scale is -1, then in an Add op unless the offset is
	/// 0. For example, scale -1 with offset 0 writes just the input's config.
	/// </summary>
	public override ConfigValue ToConfigValue() { ConfigValue config; if (p_a_nmp == 0) config = ColorFunctionSchema.Instance.GetInstance().ConstantType.CreateValue().NewInstance().SetChild("value", PackedColor.BaseColors.ToValue(p_b_nmp)); else { config = inner.ToConfigValue(); if (p_a_nmp != -1) config = ColorFunctionSchema.Instance.GetInstance().OpType.CreateValue().NewInstance().SetChild("noise", config).SetChild("op", PackedColor.ColorOperations.ToValue(ColorOperation.Multiply)).SetConfigured("other", (IFactory)ColorFunctionBase.Constant(p_a_nmp)); if (p_b_nmp != 0) config = ColorFunctionSchema.Instance.GetInstance().OpType.CreateValue().NewInstance().SetChild("noise", config).SetChild("op", PackedColor.ColorOperations.ToValue(ColorOperation.Add)).SetConfigured("other", (IFactory)ColorFunctionBase.Constant(p_b_nmp)); } return config.Resolve(this); }
	/// <summary>
	/// A zero scale makes the node constant whatever its input.
	/// </summary>
	public override bool IsConstant => p_a_nmp == 0 || base.IsConstant;
	/// <summary>
	/// A numeric addend c is folded in through Combine(-1, c), so the result stays a single linear
	/// node.
	/// </summary>
	public override IColorFunction Add(IColorFunction other) { if (other.IsNumeric) return Sum(-1, other.Value); return base.Add(other); }
	/// <summary>
	/// Each channel is read as a float and combined as value*a + b before repacking. The input is
	/// evaluated once per call.
	/// </summary>
	public override long Evaluate(double x, double y, double z) { if (p_a_nmp == 0) return p_b_nmp; long value = ((INumericValue<long>)inner).Evaluate(x, y, z); return PackedColor.FromFloats(PackedColor.GetRedFloat(value) * PackedColor.GetRedFloat(p_a_nmp) + PackedColor.GetRedFloat(p_b_nmp), PackedColor.GetGreenFloat(value) * PackedColor.GetGreenFloat(p_a_nmp) + PackedColor.GetGreenFloat(p_b_nmp), PackedColor.GetBlueFloat(value) * PackedColor.GetBlueFloat(p_a_nmp) + PackedColor.GetBlueFloat(p_b_nmp), PackedColor.GetAlphaFloat(value) * PackedColor.GetAlphaFloat(p_a_nmp) + PackedColor.GetAlphaFloat(p_b_nmp)); }
	/// <summary>
	/// Reads the input through the base, then the scale, then the offset, matching Encode.
	/// </summary>
	public override ISerializable Decode(int version, BinaryStream2 stream) { base.Decode(version, stream); p_a_nmp = stream.ReadLong(); p_b_nmp = stream.ReadLong(); return this; }
	public override bool Equals(IValueMarker other) { if (!(other is LinearColorFunction function)) return false; return p_b_nmp == function.p_b_nmp && p_a_nmp == function.p_a_nmp && base.Equals(other); }
	/// <summary>
	/// Composing two linear maps gives scale = this scale * scale and offset = this offset * scale + offset, so the inner function
	/// is evaluated only once.
	/// </summary>
	public override INumericValue<long> Combine(long scale, long offset) { long newScale = PackedColor.Multiply(p_a_nmp, scale), newOffset = PackedColor.AddChannels(PackedColor.Multiply(p_b_nmp, scale), offset); return new LinearColorFunction(inner, newScale, newOffset); }
	/// <summary>
	/// A numeric factor becomes the new scale, with no added offset.
	/// </summary>
	public override IColorFunction Multiply(IColorFunction other) { if (other.IsNumeric) return Sum(other.Value, 0); return base.Multiply(other); }
	public override void Encode(int version, BinaryStream2 stream) { base.Encode(version, stream); stream.WriteLong(p_a_nmp); stream.WriteLong(p_b_nmp); }
	/// <summary>
	/// A numeric divisor is folded into the offset with SubtractSaturated; the input and scale are
	/// kept.
	/// </summary>
	public override IColorFunction Divide(IColorFunction other) { if (other.IsNumeric) return new LinearColorFunction(inner, p_a_nmp, PackedColor.SubtractSaturated(p_b_nmp, other.Value)); return base.Divide(other); }

	[Constructor] public LinearColorFunction() : base(Descriptor) { }
	/// <summary>
	/// A zero scale discards the input, so the node holds only its offset.
	/// </summary>
	internal LinearColorFunction(IColorFunction input, long scale, long offset) : base(Descriptor, scale == 0 ? null : input) { p_a_nmp = scale; p_b_nmp = offset; }
	public static readonly ReadContext Descriptor = new ComponentFormatOf<LinearColorFunction>("ColorFunction_Linear", 71);
}

internal sealed class ColorOpFunction : DualInputFunction<IColorFunction, IColorFunction>
{
	private ColorOperation p_op_nmp;
	/// <summary>
	/// The inputs are set as factories with SetConfigured, unlike ColorRampFunction and
	/// ColorTransformFunction, which set child config values.
	/// </summary>
	public override ConfigValue ToConfigValue() => ColorFunctionSchema.Instance.GetInstance().OpType.CreateValue().NewInstance().SetConfigured("noise", (IFactory)first).SetChild("op", PackedColor.ColorOperations.ToValue(p_op_nmp)).SetConfigured("other", (IFactory)second).Resolve(this);
	public override long Evaluate(double x, double y, double z)
	{
		// Both inputs are evaluated at the same point before the operator is chosen.
		long valueA = ((INumericValue<long>)first).Evaluate(x, y, z),
		     valueB = ((INumericValue<long>)second).Evaluate(x, y, z);
		switch (p_op_nmp)
		{
			case ColorOperation.Add: return PackedColor.AddChannels(valueA, valueB);
			case ColorOperation.Subtract: return PackedColor.Blend(valueA, valueB);
			case ColorOperation.Multiply: return PackedColor.Multiply(valueA, valueB);
			case ColorOperation.Divide: return PackedColor.SubtractSaturated(valueA, valueB);
			// An unknown op code is reported and, if reporting returns, yields 0.
			default: TinmanException.ReportUnknownItem("ColorFunction_Op.ComputeValue", "ColorFunctionOpCode", (int)p_op_nmp); return 0;
		}
	}
	/// <summary>
	/// The op code follows the inputs in the stream, mirroring Encode.
	/// </summary>
	public override ISerializable Decode(int version, BinaryStream2 stream) { base.Decode(version, stream); p_op_nmp = (ColorOperation)stream.ReadInt(); return this; }
	public override bool Equals(IValueMarker other) { if (!(other is ColorOpFunction function)) return false; return p_op_nmp == function.p_op_nmp && base.Equals(other); }
	public override void Encode(int version, BinaryStream2 stream) { base.Encode(version, stream); stream.WriteInt((int)p_op_nmp); }
	/// <summary>
	/// Add, Multiply and Divide try their matching simplifier and use its result when it is
	/// non-null. Subtract, and any miss, falls back to the base Zero, which folds only a constant
	/// node. Example: constant 0 plus f returns f.Zero().
	/// </summary>
	public override INumericValue<long> Zero() { IColorFunction result; switch (p_op_nmp) { case ColorOperation.Add: if ((result = (IColorFunction)(object)SimplifyAdd(first, second)) != null) return result; break; case ColorOperation.Multiply: if ((result = (IColorFunction)(object)SimplifyMultiply(first, second)) != null) return result; break; case ColorOperation.Divide: if ((result = (IColorFunction)(object)SimplifyMin(first, second)) != null) return result; break; } return base.Zero(); }
	internal ColorOpFunction(IColorFunction function, ColorOperation op, IColorFunction other) : base(Descriptor, function, other) => p_op_nmp = op;

	[Constructor] public ColorOpFunction() : base(Descriptor) { }
	public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorOpFunction>("ColorFunction_Op", 72);
}

internal sealed class ColorTransformFunction : DualInputFunction<IColorFunction, IVectorFunction>
{
	[Constructor] public ColorTransformFunction() : base(Descriptor) { }
	internal ColorTransformFunction(IColorFunction function, IVectorFunction transform) : base(Descriptor, function, transform) { }
	public override ConfigValue ToConfigValue() => ColorFunctionSchema.Instance.GetInstance().TransformType.CreateValue().NewInstance().SetChild("noise", first.ToConfigValue()).SetChild("other", second.ToConfigValue()).Resolve(this);
	/// <summary>
	/// The node is constant if the color input is numeric, or if the vector input is numeric, since
	/// Evaluate then reads the color input at one fixed point.
	/// </summary>
	public override bool IsConstant => first.IsNumeric || second.IsNumeric;
	/// <summary>
	/// The vector input maps the sample point, and the color input is sampled at the mapped point.
	/// </summary>
	public override long Evaluate(double x, double y, double z) => ((INumericValue<long>)first).Evaluate(((INumericValue<Vector3>)second).Evaluate(x, y, z));
	/// <summary>
	/// Applies the new transform to the vector input and then transforms the color input by the
	/// result, so this node is replaced rather than wrapped.
	/// </summary>
	public override IColorFunction Transform(IVectorFunction transform) => first.Transform(second.Transform(transform)).Unit();
	public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorTransformFunction>("ColorFunction_Transform", 73);
}

internal static class ColorFunctionExtensions
{
	/// <summary>
	/// other defaults to null, and each case passes it on to the named method without checking it.
	/// </summary>
	public static IColorFunction ApplyOp(this IColorFunction function, ColorOperation op, IColorFunction other = null)
	{
		switch (op)
		{
			case ColorOperation.Add: return function.Add(other);
			case ColorOperation.Subtract: return function.Subtract(other);
			case ColorOperation.Multiply: return function.Multiply(other);
			case ColorOperation.Divide: return function.Divide(other);
			// Returns null after reporting an unknown operation.
			default: TinmanException.ReportUnknownItem("IColorFunctionExtensions.Op", "ColorFunctionOpCode", (int)op); return null;
		}
	}
}

internal static class NoiseFunctionExtensions
{
	/// <summary>
	/// Unit folds the ramp to a constant color when the noise input is numeric.
	/// </summary>
	[HotPath] public static IColorFunction ToColorRamp(this IScalarFunction noise, INumber ramp) { return new ColorRampFunction(noise, ramp).Unit(); }
	[HotPath] public static IScalarFunction AddConstant(this IScalarFunction noise, double value) => noise.Multiply(ScalarNodeBase.Create(value));
	[HotPath] public static IScalarFunction MultiplyConstant(this IScalarFunction noise, double value) => noise.Max(ScalarNodeBase.Create(value));
	/// <summary>
	/// Arguments reach RidgedMultiNoise as octaves, amplitude, frequency, gain, offset, noise, with
	/// gain before offset, unlike this method's parameter list.
	/// </summary>
	[HotPath] public static IScalarFunction Fractal(this IScalarFunction noise, int octaves, double amplitude = 0.5, double frequency = 2, double offset = 1, double gain = 2) => new RidgedMultiNoise(octaves, amplitude, frequency, gain, offset, noise);
	[HotPath] public static IScalarFunction Turbulence(this IScalarFunction noise, int octaves, double amplitude = 0.5, double frequency = 2) => new SummedOctaveNoise(octaves, amplitude, frequency, noise);
	/// <summary>
	/// Apply an operation to a scalar field. Unknown operations are reported and return null.
	/// </summary>
	public static IScalarFunction ApplyNoiseOp(this IScalarFunction noise, Level2 op, IScalarFunction other = null)
	{
		// Unary cases such as Negate, Abs and Sqrt ignore other. Binary cases pass it on
		// unchecked, so a null other reaches the called method.
		switch (op)
		{
			case Level2.Negate: return noise.Negate();
			case Level2.Add: return noise.Add(other);
			case Level2.Reciprocal: return noise.Reciprocal();
			case Level2.Multiply: return noise.Multiply(other);
			case Level2.Abs: return noise.Abs();
			case Level2.Power: return noise.Power(other);
			case Level2.Min: return noise.Min(other);
			case Level2.Max: return noise.Max(other);
			case Level2.Floor: return noise.Floor();
			case Level2.Remainder: return noise.Remainder(other);
			case Level2.Sqrt: return noise.Sqrt();
			case Level2.Sign: return noise.Sign();
			case Level2.Divide: return noise.Divide(other);
			case Level2.Round: return noise.Round();
			case Level2.Truncate: return noise.Truncate();
			default: TinmanException.ReportUnknownItem("IScalarFunctionExtensions.Op", "NoiseFunctionOp", (int)op); return null;
		}
	}
	[HotPath] public static IScalarFunction Pow(this IScalarFunction noise, double exponent) => noise.Remainder(ScalarNodeBase.Create(exponent));
	[HotPath] public static IScalarFunction Combine(this IScalarFunction index, IScalarFunction[] noise) => new SelectFunction(index, noise);
	public static IVectorFunction ToVector(this IScalarFunction noise) => new WhirlVectorFunction(noise);
}

internal static class VectorFunctionExtensions
{
	[HotPath] public static IVectorFunction VectorTurbulence(this IVectorFunction function, int octaves, double amplitude = 0.5, double frequency = 2) => new MultiSumVectorFunction(octaves, amplitude, frequency, function);
	/// <summary>
	/// Apply an operation to a vector field. Unknown operations are reported and return null.
	/// </summary>
	public static IVectorFunction ApplyVectorOp(this IVectorFunction function, Mode op, IVectorFunction other = null)
	{
		// Invert ignores other; the remaining cases pass it on, even when it is null.
		switch (op)
		{
			case Mode.Add: return function.Add(other);
			case Mode.Divide: return function.Divide(other);
			case Mode.Union: return function.Union(other);
			case Mode.Invert: return function.Invert();
			default: TinmanException.ReportUnknownItem("IVectorFunctionExtensions.Op", "VectorFunctionOpCode", (int)op); return null;
		}
	}
}
