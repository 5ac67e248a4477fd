using System;

/// <summary>
/// The config class of CMH model readers ("Tinman.Model.Cmh"): a reader is rebuilt from the path of
/// its file.
/// </summary>
internal sealed class CmhModelFormat : ConfiguratorObject<IDisposableSession>
{
    internal static readonly SingletonBase<CmhModelFormat> Instance = new DefaultSingleton<CmhModelFormat>();

    internal readonly ClassType ReaderSchema;

    public override ConfigType Schema
    {
        get { return ReaderSchema; }
    }

    protected override IDisposableSession Deserialize(ConfigValue config)
    {
        if (ReferenceEquals(config.ValueType, ReaderSchema))
        {
            return new CmhModelReader(DataSource.FromPath(config.GetPath("path", false)));
        }

        return base.Deserialize(config);
    }

    [Constructor]
    public CmhModelFormat()
    {
        ReaderSchema = ClassType.NewBuilder("Tinman.Model.Cmh", ResourcePackage.Instance).With(ModelTypes.Model.Type).With(this).With("path", ConfigType.Path, "# != null").Build();
    }
}
