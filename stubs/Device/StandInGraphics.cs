// Stand-in for the graphics device: the settings that make the device stand-in.
/// <summary>The settings of the graphics device stand-in: width, height, multisample and memory; its context is a <see cref="StandInDevice"/>.</summary>
internal sealed class StandInGraphics : GraphicsResource
{
    public StandInGraphics(int width, int height, Multisample multisample, int memory = 0)
    {
        Width = width;
        Height = height;
        Multisample = multisample;
        Memory = memory;
        IsEnabled = true;
    }

    /// <summary>The device memory in megabytes; 0 for the stand-in's default.</summary>
    public int Memory { get; }

    /// <summary>The stand-in needs no hardware, so it is always there.</summary>
    public override bool IsAvailable => true;

    protected override IElementNode CreateGraphicsContext() => new StandInDevice(this);

    public override ConfigValue ToConfig()
    {
        return StandInGraphicsSchema.Instance.GetInstance().Schema.GetPrototype().NewInstance()
            .SetNumber("width", Width)
            .SetNumber("height", Height)
            .SetNumber("memory", Memory)
            .SetChild("multisample", Multisample.Registry.ToValue(Multisample));
    }
}

/// <summary>The config type of the stand-in settings: a "Tinman.Graphics" with a width and a height.</summary>
internal sealed class StandInGraphicsSchema : ConfiguratorObject<IStyleKey>
{
    private readonly ClassType type;

    public override ConfigType Schema => type;

    [Constructor]
    public StandInGraphicsSchema()
    {
        type = ClassType.NewBuilder("StandIn.Graphics", (TinmanModule)ResourcePackage.Instance)
            .Extends((INamed)GraphicsResource.Registry)
            .SetFactory(this)
            .Add("width", ConfigType.Int, ConfigValue.NewNumber(640), "# > 0")
            .Add("height", ConfigType.Int, ConfigValue.NewNumber(480), "# > 0")
            .Build();
    }

    protected override IStyleKey Deserialize(ConfigValue value)
    {
        return new StandInGraphics(value.GetInt("width"), value.GetInt("height"), Multisample.Registry.FromValue(value.GetChild("multisample")), value.GetInt("memory"));
    }

    internal static readonly SingletonBase<StandInGraphicsSchema> Instance = new DefaultSingleton<StandInGraphicsSchema>();
}
