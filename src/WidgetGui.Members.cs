/// <summary>
/// The panel view of the frame: its content is the area the side slots leave free, the title is
/// the open dialog's name, and keys asked through <see cref="IPropertyBag"/> are the root panel's properties.
/// </summary>
internal sealed partial class WidgetGui
{
    /// <summary>
    /// The root holds a three-column grid: the Editor slot on the left, the Controls slot on the
    /// right, and in the middle the toolbar (with the hidden help button) above the dialog panel.
    /// </summary>
    public WidgetGui() : base(false)
    {
        root = new RootPanel();
        toolbar = new Panel();
        root.AddChild(toolbar, Constraint.Create(1, 0, 1, 1));
        helpButton = new CheckBox("Help", (IComparableKey)IconId.Help);
        helpButton.Visibility = ResultKind.Collapsed;
        Attach(helpButton);
        dialogPanel = new Panel2(null, false);
        dialogPanel.Visibility = ResultKind.Collapsed;
        root.AddChild(dialogPanel, Constraint.Create(1, 1, 1, 1));
        slots = new Panel2[2];
        slotCollapsed = new bool[2];
    }

    string IPropertyBag.Resolve(string path) => Property(path);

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
