/// <summary>
/// The panel view of the frame: its content is the area the side slots leave free, the title is
/// the open dialog's name, and keys asked through <see cref="IPropertyBag"/> are the root panel's properties.
/// </summary>
internal sealed partial class WidgetGui
{
    string IPropertyBag.__nf9ba08839afef3e08267ea9a(string path) => Property(path);

    Rect IContentHolder.Content => ContentBounds;

    Rect IPanel.Content2 => Bounds;

    string IPanel.Title => DialogName;

    bool IPanel.IsOpen => HasDialog;

    bool IPanel.IsReady => HasFocus;

    GuiComponent IPanel.Owner => Root;

    bool IPanel.IsVisible
    {
        get
        {
            return Visible;
        }
        set
        {
            Visible = value;
        }
    }

    void IPanel.Open(EventSource source, OpenMode mode, string name) => ShowDialog(source, mode, name);
}
