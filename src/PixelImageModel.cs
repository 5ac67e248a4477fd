using System;
using System.Runtime.CompilerServices;

/// <summary>Describes how pixel images are stored in configuration data.</summary>
internal sealed class PixelImageModel : ConfiguratorObject<ColorBuffer>
{
    internal static readonly SingletonBase<PixelImageModel> Factory = new DefaultSingleton<PixelImageModel>();
    private readonly ClassType schema;

    /// <summary>Constructs a new instance of this object.</summary>
    [Constructor]
    public PixelImageModel()
    {
        // The width, height and format entries are computed from the image when it is written, so
        // only the data text has to be present when a value is read back.
        schema = ClassType.NewBuilder("Tinman.Pixels", (TinmanModule) TerrainCacheConfig.Instance)
            .Add((IResolverFactory) this)
            .Add("data", ConfigType.Text, "# != null")
            .Add("width", ConfigType.Number, new Handler(GetWidth), (ConfigValue) null)
            .Add("height", ConfigType.Number, new Handler(GetHeight), (ConfigValue) null)
            .Add("format", ErrorFactory.Formats.Name, new Handler(GetFormat), (ConfigValue) null)
            .Build();
    }

    /// <summary>The schema of the configuration value.</summary>
    public override ConfigType Schema
    {
        get { return schema; }
    }

    /// <summary>Reads a pixel image from the given configuration value.</summary>
    /// <param name="value">The configuration value.</param>
    /// <returns>The pixel image.</returns>
    protected override ColorBuffer Deserialize(ConfigValue value)
    {
        // Only values built from this schema carry the data text; any other value type is left to
        // the base reader.
        if (ReferenceEquals(value.ValueType, schema))
        {
            return ColorBuffer.FromBase85(value.GetString("data", true));
        }

        return base.Deserialize(value);
    }

    /// <summary>Writes the given pixel image into a configuration value.</summary>
    /// <param name="value">The pixel image.</param>
    /// <returns>The configuration value.</returns>
    protected override ConfigValue ToValueCore(ColorBuffer value)
    {
        // Only the data text is stored; width, height and format come from the handlers.
        return schema.CreateValue().NewInstance().SetString("data", value.ToBase85());
    }

    private static void GetFormat(IFactory instance, string name, ConfigValue target)
    {
        target.CopyFrom(ErrorFactory.Formats.ToValue(((ColorBuffer) instance).Format));
    }

    private static void GetHeight(IFactory instance, string name, ConfigValue target)
    {
        target.CopyFrom(ConfigValue.NewNumber(((ColorBuffer) instance).Height4));
    }

    private static void GetWidth(IFactory instance, string name, ConfigValue target)
    {
        target.CopyFrom(ConfigValue.NewNumber(((ColorBuffer) instance).Width4));
    }
}
