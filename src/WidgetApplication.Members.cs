/// <summary>The context a widget application hands on to the widgets it adds, and the window its input comes from.</summary>
internal sealed partial class WidgetApplication : IWorkspace
{
    /// <summary>The window the input comes from; null while none is connected.</summary>
    private WindowBase Window => InputSource as WindowBase;
}
