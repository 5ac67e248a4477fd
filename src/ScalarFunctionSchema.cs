/// <summary>
///     Specialized Assembler System for Scalar Functions.
/// </summary>
internal sealed class ScalarFunctionSchema : ConfiguratorObject<IScalarFunction>
{
    internal readonly ClassType CellularType;

    internal readonly ClassType ClampType;
    internal readonly ClassType ConstantType;

    internal readonly ClassType MultiRidgedType;

    internal readonly ClassType MultiSumType;

    internal readonly ClassType NanType;

    internal readonly ClassType OpType;

    internal readonly IBinder<Level2> OpCodes;

    internal readonly ClassType PerlinType;

    internal readonly ClassType SelectType;

    internal readonly ClassType SplineType;

    internal readonly ClassType TransformType;

    private readonly ClassType _baseType;

    public override ConfigType Schema => _baseType;

    /// <summary>
    /// Dispatches on the exact configuration type. Types not listed here fall through to the base
    /// resolver.
    /// </summary>
    protected override IScalarFunction Deserialize(ConfigValue value)
    {
        var type = value.ValueType;
        if (type == CellularType)
        {
            var a0 = value.GetNumber("a0");
            var a1 = value.GetNumber("a1");
            var a2 = value.GetNumber("a2");
            var a3 = value.GetNumber("a3");
            var b0 = value.GetNumber("b0");
            var b1 = value.GetNumber("b1");
            var b2 = value.GetNumber("b2");
            var b3 = value.GetNumber("b3");
            var c = value.GetNumber("c");
            // The arguments follow Create's b-first parameter order, not the stream's interleaved
            // order.
            return ScalarNodeBase.Create(b0, b1, b2, b3, a0, a1, a2, a3, c);
        }

        if (type == ClampType)
        {
            var noise = FromChild(value, "noise");
            var minimum = value.GetNumber("minimum");
            var maximum = value.GetNumber("maximum");
            // Lerp on the base builds a ClampNoise, the same type whose ToConfig produces this
            // description.
            return noise.Lerp(minimum, maximum);
        }

        // The values 0 and 1 collapse to the shared One and Zero2 nodes.
        if (type == ConstantType) return ScalarNodeBase.Create(value.GetNumber("value"));

        if (type == MultiRidgedType)
        {
            var noise = FromChild(value, "noise");
            // The field is declared as a Number but read as an int. ToConfig writes it back with
            // SetLong.
            var octaves = value.GetInt("octaves");
            var amplitude = value.GetNumber("amplitude");
            var frequency = value.GetNumber("frequency");
            var offset = value.GetNumber("offset");
            var gain = value.GetNumber("gain");
            return NoiseFunctionExtensions.Fractal(noise, octaves, amplitude, frequency, offset, gain);
        }

        if (type == MultiSumType)
        {
            var noise = FromChild(value, "noise");
            var octaves = value.GetInt("octaves");
            var amplitude = value.GetNumber("amplitude");
            var frequency = value.GetNumber("frequency");
            return NoiseFunctionExtensions.Turbulence(noise, octaves, amplitude, frequency);
        }

        if (type == NanType)
        {
            var noise = FromChild(value, "noise");
            var nan = value.GetNumber("nan");
            double pos;
            var neg = value.GetNumber("neg");
            pos = value.GetNumber("pos");
            return noise.Make(nan, neg, pos);
        }

        if (type == OpType)
        {
            var noise = FromChild(value, "noise");
            // The op code is resolved by name through OpCodes. "other" has a null default, so
            // one-operand ops may omit it.
            var code = OpCodes.FromChild(value, "op");
            var other = FromChild(value, "other");
            return NoiseFunctionExtensions.ApplyNoiseOp(noise, code, other);
        }

        // Perlin carries no fields, and every description yields the same shared node.
        if (type == PerlinType) return ScalarNodeBase.Variable;

        if (type == SelectType)
        {
            var index = FromChild(value, "index");
            IScalarFunction[] array;
            // Each element is built recursively, in list order. An empty list produces an empty
            // array.
            var list = value.GetChild("noise", false).Elements;
            array = new IScalarFunction[list.Count];
            for (var i = 0; i < array.Length; i++) array[i] = FromValue(list.GetAt(i));
            return NoiseFunctionExtensions.Combine(index, array);
        }

        if (type == SplineType)
        {
            var noise = FromChild(value, "noise");
            var curve = CurveBase.Registry.FromChild(value, "curve");
            var minimum = value.GetNumber("minimum");
            var maximum = value.GetNumber("maximum");
            return noise.Clamp(curve, minimum, maximum);
        }

        if (type == TransformType)
        {
            var noise = FromChild(value, "noise");
            var other = VectorFunction.Registry.FromChild(value, "other");
            return noise.Transform(other);
        }

        return base.Deserialize(value);
    }

    /// <summary>
    /// Order matters. The base type must exist before any subtype extends it, and OpCodes must
    /// exist before OpType references it.
    /// </summary>
    [Constructor]
    public ScalarFunctionSchema()
    {
        var module = (TinmanModule)TerrainCacheConfig.Instance;

        // Registers this object as the resolver for values of the abstract base type.
        _baseType = ClassType.NewBuilder("Tinman.Noise.Scalar", module).Abstract().Resolver(this).Build();
        ConfigType baseType = _baseType;

        // These defaults match Create's defaults, so an empty Cellular description evaluates to
        // the first density unchanged.
        CellularType = ClassType.NewBuilder("Tinman.Noise.Scalar.Cellular", module).Extends(_baseType)
            .Field("b0", ConfigType.Number, ConfigValue.OneValue, (string)null)
            .Field("b1", ConfigType.Number, ConfigValue.ZeroValue, (string)null)
            .Field("b2", ConfigType.Number, ConfigValue.ZeroValue, (string)null)
            .Field("b3", ConfigType.Number, ConfigValue.ZeroValue, (string)null)
            .Field("a0", ConfigType.Number, ConfigValue.ZeroValue, (string)null)
            .Field("a1", ConfigType.Number, ConfigValue.ZeroValue, (string)null)
            .Field("a2", ConfigType.Number, ConfigValue.ZeroValue, (string)null)
            .Field("a3", ConfigType.Number, ConfigValue.ZeroValue, (string)null)
            .Field("c", ConfigType.Number, ConfigValue.ZeroValue, (string)null).Build();

        ClampType = ClassType.NewBuilder("Tinman.Noise.Scalar.Clamp", module).Extends(_baseType)
            .Field("noise", baseType, (string)null).Field("minimum", ConfigType.Number, (string)null)
            .Field("maximum", ConfigType.Number, (string)null).Build();

        ConstantType = ClassType.NewBuilder("Tinman.Noise.Scalar.Constant", module).Extends(_baseType)
            .Field("value", ConfigType.Number, (string)null).Build();

        // Defaults are 8 octaves, amplitude 0.5, frequency 2, offset 1 and gain 2.
        MultiRidgedType = ClassType.NewBuilder("Tinman.Noise.Scalar.MultiRidged", module).Extends(_baseType)
            .Field("noise", baseType, (string)null)
            .Field("octaves", ConfigType.Number, ConfigValue.NewNumber(8d), (string)null)
            .Field("amplitude", ConfigType.Number, ConfigValue.NewNumber(0.5), (string)null)
            .Field("frequency", ConfigType.Number, ConfigValue.NewNumber(2d), (string)null)
            .Field("offset", ConfigType.Number, ConfigValue.OneValue, (string)null)
            .Field("gain", ConfigType.Number, ConfigValue.NewNumber(2d), (string)null).Build();

        // Uses the same octave defaults as MultiRidged, without offset or gain.
        MultiSumType = ClassType.NewBuilder("Tinman.Noise.Scalar.MultiSum", module).Extends(_baseType)
            .Field("noise", baseType, (string)null)
            .Field("octaves", ConfigType.Number, ConfigValue.NewNumber(8d), (string)null)
            .Field("amplitude", ConfigType.Number, ConfigValue.NewNumber(0.5), (string)null)
            .Field("frequency", ConfigType.Number, ConfigValue.NewNumber(2d), (string)null).Build();

        NanType = ClassType.NewBuilder("Tinman.Noise.Scalar.Nan", module).Extends(_baseType)
            .Field("noise", baseType, (string)null).Field("nan", ConfigType.Number, (string)null)
            .Field("neg", ConfigType.Number, (string)null).Field("pos", ConfigType.Number, (string)null).Build();

        OpCodes = CreateOpCodes();

        // The explicit null default lets "other" be left out for ops with one operand.
        OpType = ClassType.NewBuilder("Tinman.Noise.Scalar.Op", module).Extends(_baseType)
            .Field("noise", baseType, (string)null).Field("op", (INamed)OpCodes, (string)null)
            .Field("other", baseType, (ConfigValue)null, (string)null).Build();

        PerlinType = ClassType.NewBuilder("Tinman.Noise.Scalar.Perlin", module).Extends(_baseType).Build();

        SelectType = ClassType.NewBuilder("Tinman.Noise.Scalar.Select", module).Extends(_baseType)
            .Field("index", baseType, (string)null)
            .Field("noise", (ConfigType)_baseType.ArrayOf(), (string)null).Build();

        // When no bounds are given, the spline range defaults to 0 through 1.
        SplineType = ClassType.NewBuilder("Tinman.Noise.Scalar.Spline", module).Extends(_baseType)
            .Field("noise", baseType, (string)null).Field("curve", (INamed)CurveBase.Registry, (string)null)
            .Field("minimum", ConfigType.Number, ConfigValue.ZeroValue, (string)null)
            .Field("maximum", ConfigType.Number, ConfigValue.OneValue, (string)null).Build();

        // Refers to the vector base type by name, not by a type instance.
        TransformType = ClassType.NewBuilder("Tinman.Noise.Scalar.Transform", module).Extends(_baseType)
            .Field("noise", baseType, (string)null)
            .Field("other", ConfigType.CreateDeferred("Tinman.Noise.Vector"), (string)null).Build();
    }

    /// <summary>
    /// Configurations store ops by these names. LinearNoise.ToConfig emits Mul, Add and Sub through
    /// this table.
    /// </summary>
    private static IBinder<Level2> CreateOpCodes()
    {
        IBuilder<Level2> builder = EnumFactory<Level2>.Create("Tinman.Noise.Scalar.OpCode",
            (TinmanModule)TerrainCacheConfig.Instance, (Equality<Level2>)null, (ItemAction<Level2>)null, false);
        builder.Add("Abs", Level2.Abs, null);
        builder.Add("Add", Level2.Add, null);
        builder.Add("Atan", Level2.Atan, null);
        builder.Add("Div", Level2.Div, null);
        builder.Add("Log", Level2.Log, null);
        builder.Add("Max", Level2.Max, null);
        builder.Add("Min", Level2.Min, null);
        builder.Add("Mul", Level2.Mul, null);
        builder.Add("Neg", Level2.Neg, null);
        builder.Add("Pow", Level2.Pow, null);
        builder.Add("Recip", Level2.Recip, null);
        builder.Add("Sin", Level2.Sin, null);
        builder.Add("Sqr", Level2.Sqr, null);
        builder.Add("Sqrt", Level2.Sqrt, null);
        builder.Add("Sub", Level2.Sub, null);
        return builder.Build(false, false);
    }

    /// <summary>
    /// ToConfig, NodeRegistry and the op table all use this single shared instance.
    /// </summary>
    internal static readonly SingletonBase<ScalarFunctionSchema> Holder = new DefaultSingleton<ScalarFunctionSchema>();
}
