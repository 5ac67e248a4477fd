/// <summary>
/// Converts heightmap samples to and from configuration values.
/// </summary>
internal sealed class SampleDescriptor : DescriptorBase<Sample>
{
    private readonly ClassType _type;

    /// <summary>
    /// Gets the configuration type of samples.
    /// </summary>
    public override ConfigType Schema => _type;

    /// <summary>
    /// Converts the specified sample to a configuration value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The configuration value.</returns>
    public override ConfigValue Serialize(Sample value)
    {
        // Integer channels are written as fractions of 1073741823, clamped to the ranges declared
        // for the fields: coverage 0..1, elevation and displacement -1..1.
        return _type.GetTemplate().NewInstance().SetNumber("coverage", MathUtil.Clamp(value.Coverage / 1073741823.0, 0d, 1d)).SetNumber("elevation", MathUtil.Clamp(value.Elevation / 1073741823.0, -1d, 1d)).SetChild("texture", PackedColor.BaseColors.ToDocument(value.Texture)).SetChild("material", MaterialMath.Materials.ToDocument(value.Material)).SetNumber("displacement", MathUtil.Clamp(value.Displacement / 1073741823.0, -1d, 1d));
    }

    /// <summary>
    /// Converts the specified configuration value to a sample.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The sample.</returns>
    protected override Sample Deserialize(ConfigValue value)
    {
        // Only values of this exact sample type are parsed here; any other type goes to the base
        // conversion.
        if ((object)value.ValueType == (object)_type)
        {
            // Clamped fractions are scaled back to fixed point. For example, coverage 0.5 gives
            // 536870911; the cast truncates toward zero.
            int coverage = (int)(MathUtil.Clamp(value.GetNumber("coverage"), 0d, 1d) * 1073741823.0);
            int elevation = (int)(MathUtil.Clamp(value.GetNumber("elevation"), -1d, 1d) * 1073741823.0);
            int displacement = (int)(MathUtil.Clamp(value.GetNumber("displacement"), -1d, 1d) * 1073741823.0);
            long texture = PackedColor.BaseColors.FromField(value, "texture");
            long material = MaterialMath.Materials.FromField(value, "material");
            return new Sample(elevation, texture, material, coverage, displacement);
        }

        return base.Deserialize(value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SampleDescriptor" /> class.
    /// </summary>
    [Constructor]
    public SampleDescriptor()
    {
        // The field defaults (coverage 1, everything else 0) match the defaults of the Sample
        // constructor.
        _type = ClassType.NewBuilder("Tinman.Heightmap.Sample", (TinmanModule)TerrainCacheConfig.Instance).AddField("coverage", ConfigType.Number, ConfigValue.OneValue, "# >= 0 && # <= 1").AddField("elevation", ConfigType.Number, ConfigValue.ZeroValue, "# >= -1 && # <= 1").AddField("texture", PackedColor.BaseColors.Name, PackedColor.BaseColors.ToDocument(0L), null).AddField("material", MaterialMath.Materials.Name, MaterialMath.Materials.ToDocument(0L), null)
            .AddField("displacement", ConfigType.Number, ConfigValue.ZeroValue, "# >= -1 && # <= 1")
            .Build();
    }

    internal static readonly SingletonBase<SampleDescriptor> Instance = new DefaultSingleton<SampleDescriptor>();
}

/// <summary>
/// Reads and writes heightmap samples in binary form.
/// </summary>
internal sealed class SampleSerializer : SerializerBase<Sample>
{
    /// <summary>
    /// Reads a sample from the specified stream.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <returns>The sample.</returns>
    public override Sample Read(BinaryStream2 stream)
    {
        // Bit 64 marks coverage. The bits 1, 2, 4 and 8 must match the BufferOptions bits that
        // Write copies from the mask for elevation, texture, material and displacement.
        int flags = stream.ReadSByte();
        int coverage;
        if ((flags & 64) != 0)
        {
            coverage = stream.ReadInt32();
        }
        else
        {
            // Channels without a flag take their defaults: coverage full, the others zero.
            coverage = 1073741823;
        }

        // Fields are read in the order they are written: coverage, elevation, texture, material,
        // displacement.
        int elevation;
        if ((flags & 1) != 0)
        {
            elevation = stream.ReadInt32();
        }
        else
        {
            elevation = 0;
        }

        long texture;
        if ((flags & 2) != 0)
        {
            texture = stream.ReadInt64();
        }
        else
        {
            texture = 0L;
        }

        long material;
        if ((flags & 4) != 0)
        {
            material = stream.ReadInt64();
        }
        else
        {
            material = 0L;
        }

        int displacement;
        if ((flags & 8) != 0)
        {
            displacement = stream.ReadInt32();
        }
        else
        {
            displacement = 0;
        }

        return new Sample(elevation, texture, material, coverage, displacement);
    }

    /// <summary>
    /// Writes the specified sample to the stream.
    /// </summary>
    /// <param name="stream">The stream.</param>
    /// <param name="value">The value.</param>
    public override void Write(BinaryStream2 stream, Sample value)
    {
        BufferOptions mask = value.Mask;
        // Coverage's own mask bit is removed and replaced by 64. The remaining mask bits are
        // written as-is, and the value must fit in a signed byte.
        int flags = (int)(mask & ~BufferOptions.Coverage);
        if ((mask & BufferOptions.Coverage) != 0)
        {
            flags |= 64;
        }

        // Only channels that differ from their defaults follow the flag byte, so a default sample
        // takes one byte.
        stream.WriteSByte((sbyte)flags);
        // The write order here must match the read order in Read.
        if ((mask & BufferOptions.Coverage) != 0)
        {
            stream.WriteInt32(value.Coverage);
        }

        if ((mask & BufferOptions.Elevation) != 0)
        {
            stream.WriteInt32(value.Elevation);
        }

        if ((mask & BufferOptions.Texture) != 0)
        {
            stream.WriteInt64(value.Texture);
        }

        if ((mask & BufferOptions.Material) != 0)
        {
            stream.WriteInt64(value.Material);
        }

        if ((mask & BufferOptions.Displacement) != 0)
        {
            stream.WriteInt32(value.Displacement);
        }
    }
}
