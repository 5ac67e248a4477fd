/// <summary>
/// Defines the Tinman.Graphics configuration type, derived from its base. It holds a repository
/// path that must not be null, a multisample value defaulting to Off, vsync defaulting to true, and
/// integer memory, adapter and limit settings defaulting to zero. One shared instance is reached
/// through Instance, which GraphicsResource.Registry uses.
/// </summary>
internal sealed class GraphicsSchema : ConfiguratorObject<IStyleKey>
{
    readonly ClassType _graphicsProperty;

    public override ConfigType Schema => _graphicsProperty;

    [Constructor]
    public GraphicsSchema()
    {
        var multisample = Multisample.Registry.ToValue(Multisample.Off);

        _graphicsProperty =
            ClassType.NewBuilder("Tinman.Graphics", (TinmanModule)ResourcePackage.Instance)
                .Derive()
                .Add("repository", ConfigType.Path, ConfigValue.NewPath(FilePath.None), "# != null")
                .Add("multisample", (INamed)Multisample.Registry, multisample, (string)null)
                .Add("vsync", ConfigType.Bool, ConfigValue.TrueValue, (string)null)
                .Add("memory", ConfigType.Int, ConfigValue.ZeroValue, (string)null)
                .Add("adapter", ConfigType.Int, ConfigValue.ZeroValue, (string)null)
                .Add("limit", ConfigType.Int, ConfigValue.ZeroValue, (string)null)
                .Build();
    }

    internal static readonly SingletonBase<GraphicsSchema> Instance = new DefaultSingleton<GraphicsSchema>();
}
