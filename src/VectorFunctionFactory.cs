/// <summary>
/// Defines the config schema for vector functions and turns config values back into node trees. The
/// constructor builds the abstract base type first and then one derived type for each node kind,
/// each with its fields and defaults. Deserialize matches a value's type by reference against those
/// fields, calls the matching factory or extension method and hands anything else to the base
/// class. A single shared instance is reached through Instance, which VectorFunction.Registry also
/// uses.
/// </summary>
internal sealed class VectorFunctionFactory : ConfiguratorObject<IVectorFunction>
{
    internal readonly ClassType ConstantType;
    internal readonly ClassType GradientType;
    internal readonly ClassType InputType;
    internal readonly ClassType MultiSumType;
    internal readonly ClassType OpType;
    /// <summary>
    /// Maps op names in config to Mode values, and is shared by the Op type's field and by
    /// Deserialize.
    /// </summary>
    internal readonly IBinder<Mode> opCodeMap;
    internal readonly ClassType TransformType;
    private readonly ClassType vectorType;
    internal readonly ClassType WhirlType;

    public override ConfigType Schema
    {
        get { return vectorType; }
    }

    protected override IVectorFunction Deserialize(ConfigValue value)
    {
        ConfigType type = value.ValueType;

        // Types are compared by reference, so only the exact ClassType objects built in the
        // constructor match.
        if (ReferenceEquals(type, ConstantType))
            return VectorFunction.Create(Converter.Vector.GetValue(value, "value"));

        if (ReferenceEquals(type, GradientType))
            return VectorFunction.Gradient;

        if (ReferenceEquals(type, InputType))
        {
            double scale = value.GetNumber("scale");
            Vector3 offset = Converter.Vector.GetValue(value, "offset");
            return VectorFunction.Create(scale, offset);
        }

        // The schema declares defaults of 8 octaves, amplitude 0.5 and frequency 2 for this type.
        if (ReferenceEquals(type, MultiSumType))
        {
            IVectorFunction noise = GetValue(value, "noise");
            int octaves = value.GetInt("octaves");
            double amplitude = value.GetNumber("amplitude");
            double frequency = value.GetNumber("frequency");
            return VectorFunctionExtensions.VectorTurbulence(noise, octaves, amplitude, frequency);
        }

        // other may be absent from the config because its field default is null, as with Norm,
        // which Invert builds with no second operand.
        if (ReferenceEquals(type, OpType))
        {
            IVectorFunction noise = GetValue(value, "noise");
            Mode op = opCodeMap.GetValue(value, "op");
            IVectorFunction other = GetValue(value, "other");
            return VectorFunctionExtensions.ApplyVectorOp(noise, op, other);
        }

        if (ReferenceEquals(type, TransformType))
        {
            IVectorFunction noise = GetValue(value, "noise");
            IVectorFunction other = GetValue(value, "other");
            return noise.Transform(other);
        }

        // A whirl is built from a scalar node read through the scalar registry and converted with
        // ToVector.
        if (ReferenceEquals(type, WhirlType))
            return NoiseFunctionExtensions.ToVector(ScalarNodeBase.NodeRegistry.GetValue(value, "noise"));

        // Any type not matched above is handed to the base implementation.
        return base.Deserialize(value);
    }

    [Constructor]
    public VectorFunctionFactory()
    {
        // The abstract base must be built first, because every derived type below names it with
        // WithBase and several use it as a field type.
        vectorType = ClassType.NewBuilder("Tinman.Noise.Vector", (TinmanModule)TerrainCacheConfig.Instance)
            .MakeAbstract()
            .WithResolver((IResolverFactory)this)
            .Build();
        ConstantType = ClassType.NewBuilder("Tinman.Noise.Vector.Constant", (TinmanModule)TerrainCacheConfig.Instance)
            .WithBase(vectorType)
            .WithField("value", (INamed)Converter.Vector, (string)null)
            .Build();
        GradientType = ClassType.NewBuilder("Tinman.Noise.Vector.Gradient", (TinmanModule)TerrainCacheConfig.Instance)
            .WithBase(vectorType)
            .Build();
        // Input defaults to a scale of 1 and a zero offset, which map each point to itself.
        InputType = ClassType.NewBuilder("Tinman.Noise.Vector.Input", (TinmanModule)TerrainCacheConfig.Instance)
            .WithBase(vectorType)
            .WithField("scale", ConfigType.Number, ConfigValue.OneValue, (string)null)
            .WithField("offset", (INamed)Converter.Vector, Converter.Vector.ToValue(Vector3.Zero), (string)null)
            .Build();
        MultiSumType = ClassType.NewBuilder("Tinman.Noise.Vector.MultiSum", (TinmanModule)TerrainCacheConfig.Instance)
            .WithBase(vectorType)
            .WithField("noise", (ConfigType)vectorType, (string)null)
            .WithField("octaves", ConfigType.Number, ConfigValue.NewNumber(8.0), (string)null)
            .WithField("amplitude", ConfigType.Number, ConfigValue.NewNumber(0.5), (string)null)
            .WithField("frequency", ConfigType.Number, ConfigValue.NewNumber(2.0), (string)null)
            .Build();
        // The op-code enum must exist before the Op type, whose op field refers to it.
        opCodeMap = CreateOpCodes();
        OpType = ClassType.NewBuilder("Tinman.Noise.Vector.Op", (TinmanModule)TerrainCacheConfig.Instance)
            .WithBase(vectorType)
            .WithField("noise", (ConfigType)vectorType, (string)null)
            .WithField("op", (INamed)opCodeMap, (string)null)
            .WithField("other", (ConfigType)vectorType, (ConfigValue)null, (string)null)
            .Build();
        TransformType = ClassType.NewBuilder("Tinman.Noise.Vector.Transform", (TinmanModule)TerrainCacheConfig.Instance)
            .WithBase(vectorType)
            .WithField("noise", (ConfigType)vectorType, (string)null)
            .WithField("other", (ConfigType)vectorType, (string)null)
            .Build();
        WhirlType = ClassType.NewBuilder("Tinman.Noise.Vector.Whirl", (TinmanModule)TerrainCacheConfig.Instance)
            .WithBase(vectorType)
            .WithField("noise", (INamed)ScalarNodeBase.NodeRegistry, (string)null)
            .Build();
    }

    private static IBinder<Mode> CreateOpCodes()
    {
        // Registers the four op names Add, Sub, Mul and Norm that config values may use.
        IBuilder<Mode> builder = EnumFactory<Mode>.Create("Tinman.Noise.Vector.OpCode", (TinmanModule)TerrainCacheConfig.Instance, (Equality<Mode>)null, (ItemAction<Mode>)null, false);
        builder.Add("Add", Mode.Add, null);
        builder.Add("Sub", Mode.Sub, null);
        builder.Add("Mul", Mode.Mul, null);
        builder.Add("Norm", Mode.Norm, null);
        return builder.Build(false, false);
    }

    internal static readonly SingletonBase<VectorFunctionFactory> Instance = new DefaultSingleton<VectorFunctionFactory>();
}
