/// <summary>
/// Configurator that turns config values into IWorkspace objects. The constructor builds an app
/// schema around this parser, plus a widget schema extending it with a non-null widget list and an
/// fps integer that defaults to 100 and must be at least 0. Deserialize builds a WidgetApplication
/// for widget-schema values and passes all other values to the base.
/// </summary>
internal sealed class WidgetConfigParser : ConfiguratorObject<IWorkspace>
{
    private readonly ClassType appSchema;
    internal readonly ClassType widgetSchema;

    public override ConfigType Schema
    {
        get { return this.appSchema; }
    }

    [Constructor]
    public WidgetConfigParser()
    {
        this.appSchema = ClassType.NewBuilder("Solvedex.App", ResourcePackage.Instance).With(this).With().Build();
        this.widgetSchema = ClassType.NewBuilder("Solvedex.App.Widget", ResourcePackage.Instance)
            .With(this.appSchema)
            .With("widget", WidgetBase.RegisteredWidgets.Name.AsType(), "# != null")
            .With("fps", ConfigType.Integer, ConfigValue.NewNumber(100.0), "# >= 0").Build();
    }

    protected override IWorkspace Deserialize(ConfigValue value)
    {
        if (value.ValueType == this.widgetSchema)
        {
            int fps = value.GetInt("fps");
            ConfigList widgets = value.GetChild("widget", false).Elements;
            WidgetApplication application = new WidgetApplication(fps);
            for (int j = 0; j < widgets.Count; j++)
            {
                try
                {
                    application.AddWidget(WidgetBase.RegisteredWidgets.FromValue(
                        widgets.GetAt(j)));
                }
                catch (GraphicsException e)
                {
                    // A single widget failing with a GraphicsException is reported and discards
                    // the whole application, so the result is null rather than a partial set.
                    TinmanException.ReportImpossible("Application_Config.DoFromValue", e);
                    return null;
                }
            }

            return application;
        }

        return base.Deserialize(value);
    }

    internal static readonly SingletonBase<WidgetConfigParser> Factory = new DefaultSingleton<WidgetConfigParser>();
}
