/// <summary>
/// Abstract handler for ConfigValue entries: subclasses say whether they can handle a value or
/// create an IWorkspace from it under a style key, then create one or read an object from it;
/// ClearCache empties the static browsers list.
/// </summary>
internal abstract class ConfigValueBrowser : IDirectoryProvider
{
    public static readonly LogChannel Log =
        LogFactory.GetLog("Solvedex.Engine.Application.ConfigValueBrowser");

    [Configure]
    public abstract IWorkspace CreateValue(ConfigValue a, IStyleKey b, ErrorCollector c = null);
    public abstract bool CanCreate(ConfigValue a, IStyleKey b);
    public abstract bool CanHandle(ConfigValue a);
    [Configure]
    public abstract object ReadValue(ConfigValue a);

    [Allocated] private static IIndexedList<ConfigValueBrowser> browsers;

    public void Reset()
    {
    }

    public abstract string BrowserName { get; }
    internal static void ClearCache()
    {
        ConfigValueBrowser.browsers = null;
    }
}
