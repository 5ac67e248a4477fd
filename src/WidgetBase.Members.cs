/// <summary>The document-node view of a widget: its region, viewport, alignment and settings path.</summary>
internal abstract partial class WidgetBase
{
    Rect IDocumentNode.Data => Region;

    ISliceSource IDocumentNode.Binding
    {
        get
        {
            return Viewport;
        }
        set
        {
            Viewport = value;
        }
    }

    ChangeKind IDocumentNode.Resources => Alignment;

    FilePath IDocumentNode.Location
    {
        get
        {
            return SettingsPath;
        }
        set
        {
            SettingsPath = value;
        }
    }

    Rect IContentHolder.Content => EffectiveRegion;

    void IRenderEvents.End() => End();

    ConfigValue IFactory.ToConfig() => ToConfig();

    /// <summary>True while a handler of the widget's pipeline still has a change pending (the widget keeps the input).</summary>
    public bool IsPending => Pipeline != null && Pipeline.HasActiveHandlers;

    void IChangeSource.Connect(IDispatchVisitor visitor) => SetInputSource(visitor);

    /// <summary>The repaint request as an input filter (Escape hands the input back to it): asks for a repaint and takes the buffer.</summary>
    private bool MarkDirty(ColorBuffer buffer)
    {
        MarkDirty();
        return true;
    }
}
