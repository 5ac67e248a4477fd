using System;

/// <summary>
/// The config type of models ("Tinman.Model"): the abstract base of the model reader classes, each of
/// which builds its reader through its own configurator.
/// </summary>
internal sealed class ModelTypes : ConfiguratorObject<IDisposableSession>
{
    private static readonly SingletonBase<ModelTypes> instance = new DefaultSingleton<ModelTypes>();

    private readonly ClassType schema;

    /// <summary>The binder of model values.</summary>
    public static ModelTypes Model
    {
        get { return instance.GetInstance(); }
    }

    public override ConfigType Schema
    {
        get { return schema; }
    }

    /// <summary>The abstract base class of model configs.</summary>
    public ClassType Type
    {
        get { return schema; }
    }

    [Constructor]
    public ModelTypes()
    {
        schema = ClassType.NewBuilder("Tinman.Model", ResourcePackage.Instance).With().With(this).Build();
    }
}
