/// <summary>The context a widget application hands on to the widgets it adds, and the window its input comes from.</summary>
internal sealed partial class WidgetApplication : IWorkspace
{
    /// <summary>The focus source, passed to each widget added.</summary>
    private IAudioSource addm => Focus;

    /// <summary>The listener, passed to each widget added.</summary>
    private IListingModel addn => Listener;

    /// <summary>The window the input comes from; null while none is connected.</summary>
    private WindowBase addo => InputSource as WindowBase;
}
