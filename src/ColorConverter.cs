/*
 * Converts a color packed into a long to and from a config value, and back again. Serialize picks
 * the most compact form that holds the color exactly: a named color when the name maps back to the
 * same packed value, then 8-bit channels when the color survives an ARGB8888 round trip, and
 * otherwise 16-bit channels. In each numeric case a gray color, where red, green and blue are
 * equal, uses the shorter intensity form. Deserialize matches the value's schema object by
 * reference against the schemas the constructor builds. Every schema extends the abstract root
 * returned by Schema.
 */
using System;

internal sealed class ColorConverter : DescriptorBase<long>
{
    /// <summary>
    /// Defines the `Solvedex.Color` object kind.
    /// </summary>
    internal static readonly SingletonBase<ColorConverter> Instance = new DefaultSingleton<ColorConverter>();

    /// <summary>
    /// Defines the `Solvedex.Color.Argb32` object schema.
    /// </summary>
    private readonly ClassType argb32Type;

    /// <summary>
    /// Defines the `Solvedex.Color.I` object schema.
    /// </summary>
    private readonly ClassType intensityType;

    /// <summary>
    /// Defines the `Solvedex.Color.I16` object schema.
    /// </summary>
    private readonly ClassType intensity16Type;

    /// <summary>
    /// Defines the `Solvedex.Color.I8` object schema.
    /// </summary>
    private readonly ClassType intensity8Type;

    /// <summary>
    /// Defines the `Solvedex.Color.Name` object schema.
    /// </summary>
    private readonly ClassType nameType;

    /// <summary>
    /// Defines the `Solvedex.Color.Opaque` object schema.
    /// </summary>
    private readonly ClassType opaqueType;

    /// <summary>
    /// Defines the `Solvedex.Color.Rgb` object schema.
    /// </summary>
    private readonly ClassType rgbType;

    /// <summary>
    /// Defines the `Solvedex.Color.Rgb16` object schema.
    /// </summary>
    private readonly ClassType rgb16Type;

    /// <summary>
    /// Defines the `Solvedex.Color.Rgb8` object schema.
    /// </summary>
    private readonly ClassType rgb8Type;

    /// <summary>
    /// Defines the `Solvedex.Color` object schema.
    /// </summary>
    private readonly ClassType colorType;

    /// <summary>
    /// Returns the root object schema for the <see cref="T:System.Int64"/> type.
    /// </summary>
    public override ConfigType Schema {
        // The abstract root is what callers see, so a value of any of the concrete forms below is
        // accepted wherever a color is expected.
        get {
            return colorType;
        }
    }

    /// <summary>
    /// Channel locals are filled only on the numeric paths; the named-color path returns before
    /// they are read.
    /// </summary>
    public override ConfigValue Serialize(long color) {
        var red = default(int);
        var green = default(int);
        var blue = default(int);
        var alpha = default(int);

        // Whatever ToValue produces is used only if FromValue turns it back into exactly the same
        // packed value, so a color that is merely close to a named one falls through to the
        // numeric forms.
        try {
            // If this value corresponds exactly to a known color name, return the corresponding object.
            ConfigValue name = PackedColor.NamedColors.ToValue(color);
            if (PackedColor.NamedColors.FromValue(name) == color) {
                return nameType.DefaultValue().NewInstance().SetChild("name", name);
            }
        } catch (ParseException ex) {
            // A ParseException or ArchiveIoException from the name lookup is reported through
            // ReportImpossible, and Serialize then returns null instead of a value.
            TinmanException.ReportImpossible("Colors_Config.ToValue", ex);
            return null;
        } catch (ArchiveIoException ex) {
            TinmanException.ReportImpossible("Colors_Config.ToValue", ex);
            return null;
        }

        // The color is exact at 8 bits per channel only when packing it to ARGB8888 and unpacking
        // again gives back the same long; otherwise the 8-bit getters would lose low bits.
        if (PackedColor.FromArgb8888(PackedColor.ToArgb8888(color, true), true) == color) {
            red = PackedColor.GetRed8(color);
            green = PackedColor.GetGreen8(color);
            blue = PackedColor.GetBlue8(color);
            alpha = PackedColor.GetAlpha8(color);

            // Equal red, green and blue, for example 64, 64, 64 with alpha 255, is written as I8
            // with value 64 and alpha 255 instead of four channels.
            if (red == green && green == blue) {
                return intensity8Type.DefaultValue().NewInstance().SetLong("value", red).SetLong("alpha", alpha);
            }

            return rgb8Type.DefaultValue().NewInstance().SetLong("red", red).SetLong("green", green).SetLong("blue", blue).SetLong("alpha", alpha);
        }

        // This 16-bit fallback makes no precision check; every color that is not exact at 8 bits
        // is written here.
        red = PackedColor.GetRed16(color);
        green = PackedColor.GetGreen16(color);
        blue = PackedColor.GetBlue16(color);
        alpha = PackedColor.GetAlpha16(color);

        if (red == green && green == blue) {
            return intensity16Type.DefaultValue().NewInstance().SetLong("value", red).SetLong("alpha", alpha);
        }
        return rgb16Type.DefaultValue().NewInstance().SetLong("red", red).SetLong("green", green).SetLong("blue", blue).SetLong("alpha", alpha);
    }

    /// <summary>
    /// Dispatch uses ReferenceEquals on the schema objects built in the constructor, so only those
    /// exact instances match; any other type goes to the base class at the end.
    /// </summary>
    protected override long Deserialize(ConfigValue config) {
        ConfigType type = config.ValueType;

        if (ReferenceEquals(type, rgbType)) {
            // Rgb channels are floats in 0 to 1 and are passed to FromFloats unclamped; the range
            // comes only from the schema constraint.
            float red = (float)config.GetNumber("red");
            float green = (float)config.GetNumber("green");
            float blue = (float)config.GetNumber("blue");
            float alpha = (float)config.GetNumber("alpha");
            return PackedColor.FromFloats(red, green, blue, alpha);
        }

        if (ReferenceEquals(type, rgb8Type)) {
            // Adding 0.5 before the int cast rounds non-negative values to the nearest integer
            // (127.6 becomes 128), and the clamp keeps out-of-range input within 0 to 255.
            int red = MathUtil.Clamp((int)(config.GetNumber("red") + 0.5), 0, 0xFF);
            int green = MathUtil.Clamp((int)(config.GetNumber("green") + 0.5), 0, 0xFF);
            int blue = MathUtil.Clamp((int)(config.GetNumber("blue") + 0.5), 0, 0xFF);
            int alpha = MathUtil.Clamp((int)(config.GetNumber("alpha") + 0.5), 0, 0xFF);
            return PackedColor.FromBytes(red, green, blue, alpha);
        }

        if (ReferenceEquals(type, rgb16Type)) {
            // Same rounding as the 8-bit form, clamped to the 16-bit range 0 to 65535.
            int red = MathUtil.Clamp((int)(config.GetNumber("red") + 0.5), 0x0000, 0xFFFF);
            int green = MathUtil.Clamp((int)(config.GetNumber("green") + 0.5), 0x0000, 0xFFFF);
            int blue = MathUtil.Clamp((int)(config.GetNumber("blue") + 0.5), 0x0000, 0xFFFF);
            int alpha = MathUtil.Clamp((int)(config.GetNumber("alpha") + 0.5), 0x0000, 0xFFFF);
            return PackedColor.FromChannels(red, green, blue, alpha);
        }

        // Intensity forms copy one value into red, green and blue and keep a separate alpha.
        if (ReferenceEquals(type, intensityType)) {
            float value = (float)config.GetNumber("value");
            return PackedColor.FromFloats(value, value, value, (float)config.GetNumber("alpha"));
        }

        if (ReferenceEquals(type, intensity8Type)) {
            int value = MathUtil.Clamp((int)(config.GetNumber("value") + 0.5), 0, 0xFF);
            int alpha = MathUtil.Clamp((int)(config.GetNumber("alpha") + 0.5), 0, 0xFF);
            return PackedColor.FromBytes(value, value, value, alpha);
        }

        if (ReferenceEquals(type, intensity16Type)) {
            int value = MathUtil.Clamp((int)(config.GetNumber("value") + 0.5), 0x0000, 0xFFFF);
            int alpha = MathUtil.Clamp((int)(config.GetNumber("alpha") + 0.5), 0x0000, 0xFFFF);
            return PackedColor.FromChannels(value, value, value, alpha);
        }

        if (ReferenceEquals(type, argb32Type)) {
            // The argb field is read as an int and unpacked with the same FromArgb8888 call
            // Serialize uses for its round-trip test.
            return PackedColor.FromArgb8888(config.GetInt("argb"), true);
        }

        if (ReferenceEquals(type, nameType)) {
            return PackedColor.NamedColors.FromChild(config, "name");
        }

        // Opaque alpha is a percentage from 0 to 100; multiplying by 655.35 maps it onto 0 to
        // 65535, so 50 becomes 32767 after truncation. The nested value is read through this
        // converter again, so it can be any color form, including another Opaque.
        if (ReferenceEquals(type, opaqueType)) {
            int alpha = (int)MathUtil.Clamp(config.GetNumber("alpha") * 655.35d, 0d, 65535d);
            long value = this.FromChild(config, "value");
            return PackedColor.SetAlphaBits(alpha, value);
        }

        // A schema not listed above is left to the base converter.
        return base.Deserialize(config);
    }

    [Constructor]
    public ColorConverter()
    {
        // The abstract root must be built first, because every builder below passes it to Extends.
        colorType = ClassType.NewBuilder("Solvedex.Color", DiagnosticsModule.Instance).Abstract().Build();

        // Argb32 has no range constraint on its single argb field.
        argb32Type = ClassType.NewBuilder("Solvedex.Color.Argb32", DiagnosticsModule.Instance).Extends(colorType).Field("argb", ConfigType.Number, (string)null).Build();

        // In each constraint string, # stands for the field value. In every channel schema alpha
        // is the only field with a default, and that default is the top of its range (1, 255 or
        // 65535).
        rgbType = ClassType.NewBuilder("Solvedex.Color.Rgb", DiagnosticsModule.Instance).Extends(colorType).Field("red", ConfigType.Number, "# >= 0 && # <= 1").Field("green", ConfigType.Number, "# >= 0 && # <= 1").Field("blue", ConfigType.Number, "# >= 0 && # <= 1").Field("alpha", ConfigType.Number, ConfigValue.NewNumber(1d), "# >= 0 && # <= 1").Build();

        rgb8Type = ClassType.NewBuilder("Solvedex.Color.Rgb8", DiagnosticsModule.Instance).Extends(colorType).Field("red", ConfigType.Number, "# >= 0 && # <= 255").Field("green", ConfigType.Number, "# >= 0 && # <= 255").Field("blue", ConfigType.Number, "# >= 0 && # <= 255").Field("alpha", ConfigType.Number, ConfigValue.NewNumber(255d), "# >= 0 && # <= 255").Build();

        rgb16Type = ClassType.NewBuilder("Solvedex.Color.Rgb16", DiagnosticsModule.Instance).Extends(colorType).Field("red", ConfigType.Number, "# >= 0 && # <= 65535").Field("green", ConfigType.Number, "# >= 0 && # <= 65535").Field("blue", ConfigType.Number, "# >= 0 && # <= 65535").Field("alpha", ConfigType.Number, ConfigValue.NewNumber(65535d), "# >= 0 && # <= 65535").Build();

        intensityType = ClassType.NewBuilder("Solvedex.Color.I", DiagnosticsModule.Instance).Extends(colorType).Field("value", ConfigType.Number, "# >= 0 && # <= 1").Field("alpha", ConfigType.Number, ConfigValue.NewNumber(1d), "# >= 0 && # <= 1").Build();

        intensity8Type = ClassType.NewBuilder("Solvedex.Color.I8", DiagnosticsModule.Instance).Extends(colorType).Field("value", ConfigType.Number, "# >= 0 && # <= 255").Field("alpha", ConfigType.Number, ConfigValue.NewNumber(255d), "# >= 0 && # <= 255").Build();

        intensity16Type = ClassType.NewBuilder("Solvedex.Color.I16", DiagnosticsModule.Instance).Extends(colorType).Field("value", ConfigType.Number, "# >= 0 && # <= 65535").Field("alpha", ConfigType.Number, ConfigValue.NewNumber(65535d), "# >= 0 && # <= 65535").Build();

        // The name field is typed by the NamedColors set itself, which Deserialize later uses to
        // resolve it through FromChild.
        nameType = ClassType.NewBuilder("Solvedex.Color.Name", DiagnosticsModule.Instance).Extends(colorType).Field("name", (INamed)PackedColor.NamedColors, (string)null).Build();

        // Opaque refers to the root schema for its value field and requires it to be non-null, so
        // colors can nest; its alpha range is 0 to 100, unlike the channel schemas.
        opaqueType = ClassType.NewBuilder("Solvedex.Color.Opaque", DiagnosticsModule.Instance).Extends(colorType).Field("value", (ConfigType)colorType, "# != null").Field("alpha", ConfigType.Number, "# >= 0 && # <= 100").Build();
    }
}
