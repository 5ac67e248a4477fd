/*
 * Manages a widget layout on one root panel: a toolbar of toggle views, side slots that hold
 * stacked panels, a dialog panel and a help button. Most render and input calls pass straight to
 * the root. Dispatch adds dialog handling, and Describe closes the current dialog and restores the
 * slots. ShowDialog opens a new dialog and, in modal mode, disables the slots. Each slot's on
 * state is remembered in slotCollapsed and saved and loaded under "slots".
 */
using System;

#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

internal sealed partial class WidgetGui : DisposableBase, IPanel, Disposable, IDisposableResource, IDisposable, StateBase, IHitTest, IDispatcher, IRenderEvents, IMarker, IContentHolder, IPropertyBag
{
    #region Fields

    public static readonly LogChannel Log = LogFactory.Create("Tinman.Engine.Widgets.WidgetGui");

    private CheckBox helpButton;

    private string dialogName;

    private bool modal;

    private TrackedList<Panel2> editorGroup;

    private FilePath helpPath;

    private FilePath currentHelpPage;

    private INamedItem2 helpItem;

    private ArrayBuilder helpState;

    [Borrowed]
    private RootPanel root;

    private Panel toolbar;

    private Panel2 dialogPanel;

    /// <summary>
    /// Indexed by the integer value of SelectionMode; a null entry means that slot has no panel
    /// yet.
    /// </summary>
    private Panel2[] slots;

    /// <summary>
    /// Runs parallel to slots and is read when a slot is created, so a state set by Select before
    /// the slot exists still applies.
    /// </summary>
    private bool[] slotCollapsed;

    #endregion
    #region Properties

    public GuiComponent Root
    {
        get
        {
            return root;
        }
    }

    public bool Visible
    {
        get
        {
            return this.root.Visibility == ResultKind.Visible;
        }
        set
        {
            root.Visibility = value ? ResultKind.Visible : ResultKind.Collapsed;
        }
    }

    public Rect Bounds
    {
        get
        {
            return ((GuiComponent) (root)).Bounds;
        }
    }

    public string DialogName
    {
        get
        {
            return dialogName;
        }
    }

    public bool HasDialog
    {
        get
        {
            return dialogName != null;
        }
    }

    public bool HasFocus
    {
        get
        {
            return root.focusedChild != null;
        }
    }

    public Rect ContentBounds
    {
        get
        {
            Rect bounds;
            bounds = this.Bounds;
            int left = 0;
            // Narrows the area when a side slot exists and is not on: slot 0 caps the right edge
            // at its left minus 1, and slot 1 raises the left edge to its right plus 1. Two pixels
            // of slack are then added on each side before intersecting with Bounds. For example,
            // width 800 with slot 0 off at left 600 gives right 599, so the rectangle spans -2 to
            // 601.
            int right = bounds.Width - 1;
            if (this.slots[0] != null && !this.slots[0].IsOn)
                right = ((GuiComponent) ( this.slots[0])).Bounds.Left - 1;
            if (this.slots[1] != null && !this.slots[1].IsOn)
                left = ((GuiComponent) ( this.slots[1])).Bounds.Right + 1;
            return bounds.Intersect(Rect.FromCorners(left - 2, 0, right + 2, bounds.Height - 1));
        }
    }

    #endregion
    #region IContentHolder Members

    public void Attach(ToggleView view)
    {
        int column;
        // The new view goes in the next toolbar column; for example, with three views present the
        // fourth lands in column 3.
        column = this.toolbar.Children2.Length;
        view.Margin = Rect.FromSize(column, 0, 1, 1);
        view.Padding = new Margin(4, 2, 0, 2);
        view.Foreground = BindMode.Vertical;
        ((GuiComponent) (view)).DockFlags = TextFlags.Top;
        StyleProperties.Padding.Set((GuiComponent) (view), 5);
        toolbar.AddChild((GuiComponent) (view));
    }

    public void Detach(ToggleView view)
    {
        toolbar.RemoveChild(view);
    }

    public bool Dispatch(ShaderOperand input)
    {
        bool handled;
        handled = root.Dispatch(input);
        // Input the root did not handle is examined only while a dialog is open. Escape closes the
        // dialog, and slot or register operands are reported as handled.
        if (!handled && this.dialogName != null)
        {
            if (input.IsRegister(KeyCode.Escape, CodeFlags.None))
            {
                this.Describe();
                return true;
            }
            else if (input.IsSlotOperand || input.IsRegisterOperand)
                return true;
        }
        return handled;
    }

    #endregion
    #region IPanel Members

    /// <summary>
    /// Closes the open dialog and returns its name. Returns null when no dialog is open or when
    /// name refers to a different dialog. root.Close is called only if the dialog panel is topmost.
    /// The panel is then emptied, the modal flag cleared and every existing slot made visible
    /// again.
    /// </summary>
    public string Describe(string name = null)
    {
        if (this.dialogName == null)
            return null;
        if (name != null && name != this.dialogName)
            return null;
        string closed;
        closed = this.dialogName;
        if (dialogPanel.IsTopmost)
            root.Close();
        dialogPanel.Caption = null;
        dialogPanel.Visibility = ResultKind.Collapsed;
        dialogPanel.RemoveAllChildren();
        this.modal = false;
        this.dialogName = null;
        foreach (Panel2 slot in this.slots)
        {
            if (slot != null)
                slot.Visibility = ResultKind.Visible;
        }
        return closed;
    }

    public void ShowDialog(EventSource dialog, OpenMode mode, string name = null)
    {
        // Any dialog already open is closed first, so at most one dialog is shown.
        this.Describe();
        ((GuiComponent) (dialog)).Margin = Rect.FromSize(0, 0, 1, 1);
        dialogPanel.Caption = dialog.Label;
        dialogPanel.Visibility = ResultKind.Visible;
        // Stretch mode makes the panel bind both ways; otherwise it binds none.
        dialogPanel.Foreground = (mode & OpenMode.Stretch) == 0 ? BindMode.None : BindMode.Both;
        dialogPanel.AddChild((GuiComponent) (dialog));
        // The closed callback routes back to Describe, so the panel is cleaned up when the dialog
        // closes itself.
        dialog.Events.Add(new TypedCallback<FieldDescriptor>(this.OnDialogClosed));
        dialog.name = name;
        // A null name is stored as "dialog", so Describe("dialog") also closes unnamed dialogs.
        dialogName = name == null ? "dialog" : name;
        modal = (mode & OpenMode.Modal) != 0;
        // A modal dialog disables every slot, calls Close on the root and then opens the dialog.
        if (this.modal)
        {
            foreach (Panel2 slot in slots)
            {
                if (slot != null)
                    slot.Visibility = ResultKind.Disabled;
            }
            this.Close();
            dialog.Open();
        }
    }

    public void Close()
    {
        root.Close();
    }

    public void Begin(RenderContext context)
    {
        root.Begin(context);
    }

    public void End()
    {
        root.End();
    }

    public void TrySetSize(Size2 size)
    {
        root.Arrange(Rect.FromSize(0, 0, size.X, size.Y));
    }

    public void Reserve(int count)
    {
    }

    public void Show(FilePath path, KeyBinding binding = default(KeyBinding), INamedItem2 item = null)
    {
        // Any saved help state and the current page are dropped whatever the path.
        this.helpState = null;
        // A null path hides the help button and clears its key binding; otherwise the button is
        // shown and listens for binding.
        if (path == null)
        {
            helpPath = null;
            helpItem = null;
            helpButton.Visibility = ResultKind.Collapsed;
            ((GuiComponent) (helpButton)).InputFilter = KeyBinding.Empty;
        }
        else
        {
            helpPath = path;
            helpItem = item;
            helpButton.Visibility = ResultKind.Visible;
            ((GuiComponent) (helpButton)).InputFilter = binding;
        }
        currentHelpPage = null;
    }

    public void LoadState(ArrayReader reader)
    {
        ArrayReader slotStates;
        slotStates = reader.Get("slots");
        // With no saved slots, every existing slot and each panel inside it is turned on.
        if (slotStates.IsNull)
        {
            foreach (Panel2 slot in slots)
            {
                if (slot != null)
                {
                    slot.IsOn = true;
                    for (int i = 0; i < slot.Children2.Length; i++)
                    {
                        Panel2 child = slot.Children2.GetAt(i) as Panel2;
                        if (child != null)
                            child.IsOn = true;
                    }
                }
            }
        }
        else
        {
            for (int slotIndex = 0; slotIndex < slots.Length; slotIndex++)
            {
                Panel2 slot = slots[slotIndex];
                if (slot != null)
                {
                    // Saved entries are matched to slots by position.
                    ArrayReader slotState = slotStates.GetAt(slotIndex);
                    // A missing value defaults to true and is mirrored in slotCollapsed. Panels
                    // are matched to saved entries by caption, so panels with no matching entry
                    // keep their state, and panels sharing a caption all take the saved value.
                    slot.IsOn = slotState.Get("collapsed").AsBool(true);
                    slotCollapsed[slotIndex] = slot.IsOn;
                    ArrayReader panels = slotState.Get("panels");
                    for (int panelIndex = 0; panelIndex < panels.Count; panelIndex++)
                    {
                        ArrayReader panelState = panels.GetAt(panelIndex);
                        string caption = panelState.Get("name").AsString(null);
                        if (caption != null)
                        {
                            bool collapsed = panelState.Get("collapsed").AsBool(true);
                            for (int childIndex = 0; childIndex < slot.Children2.Length; childIndex++)
                            {
                                Panel2 child = slot.Children2.GetAt(childIndex) as Panel2;
                                if (child != null && caption == child.Caption)
                                    child.IsOn = collapsed;
                            }
                        }
                    }
                }
            }
        }
    }

    public void SaveState(ArrayBuilder builder)
    {
        ArrayBuilder slotStates;
        // One entry is written per slot index, null slots included, so LoadState can match entries
        // by position.
        slotStates = builder.Add("slots", (string) null);
        foreach (Panel2 slot in this.slots)
        {
            ArrayBuilder slotState;
            slotState = slotStates.Add();
            // A null slot saves false with no panel list.
            slotState.Add("collapsed", slot != null && slot.IsOn, (string) null);
            if (slot != null)
            {
                ArrayBuilder panels;
                panels = slotState.Add("panels", (string) null);
                for (int i = 0; i < slot.Children2.Length; i++)
                {
                    Panel2 child = slot.Children2.GetAt(i) as Panel2;
                    if (child != null)
                    {
                        ArrayBuilder panelState;
                        panelState = panels.Add();
                        panelState.Add("name", child.Caption, (string) null);
                        panelState.Add("collapsed", child.IsOn, (string) null);
                    }
                }
            }
        }
    }

    public string Property(string key)
    {
        return root.Property(key);
    }

    public void Property(string key, string value)
    {
        root.Property(key, value);
    }

    public Panel2 Insert(SelectionMode mode, Panel2 panel, int maxWidth = 0, int width = 0, KeyBinding binding = default(KeyBinding))
    {
        int index;
        // The mode's integer value indexes slots and slotCollapsed.
        index = (int) mode;
        Panel2 slot;
        if ((slot = slots[index]) == null)
        {
            Panel2 created;
            Constraint constraint;
            // Only Controls and Editor can create a slot. Any other mode reports an unknown item
            // and returns null without adding the panel.
            switch (mode)
            {
                case SelectionMode.Controls:
                    created = new Panel2("Controls", true);
                    ((GuiComponent) (created)).InputFilter = new KeyBinding(KeyCode.F1, CodeFlags.None);
                    Panel2 controls = created;
                    constraint = Constraint.Define(2, 0, 1, 2);
                    constraint = constraint.Weight(0);
                    constraint = constraint.Define(1);
                    constraint = constraint.Weight(BindMode.Vertical);
                    constraint = constraint.Define(BindMode.Vertical);
                    constraint = constraint.Fill(BindMode.Both);
                    controls.Style = constraint.Define(TextFlags.Top | TextFlags.Right);
                    break;
                case SelectionMode.Editor:
                    // The editor slot comes with a new radio group, and every panel inserted in
                    // Editor mode joins that group.
                    this.editorGroup = new TrackedList<Panel2>();
                    created = new Panel2("Editor", true);
                    ((GuiComponent) (created)).InputFilter = new KeyBinding(KeyCode.F9, CodeFlags.None);
                    Panel2 editor = created;
                    constraint = Constraint.Define(0, 0, 1, 2);
                    constraint = constraint.Weight(0);
                    constraint = constraint.Define(1);
                    constraint = constraint.Weight(BindMode.Vertical);
                    constraint = constraint.Define(BindMode.Vertical);
                    constraint = constraint.Fill(BindMode.Both);
                    editor.Style = constraint.Define(TextFlags.Top | TextFlags.Left);
                    break;
                default:
                    TinmanException.ReportUnknownItem("WidgetGui.PanelAdd", "WidgetSlot", index);
                    return null;
            }
            root.AddChild((GuiComponent) (created));
            slot = slots[index] = created;
            // A new slot takes its remembered state and is disabled while a modal dialog is open.
            slot.IsOn = slotCollapsed[index];
            slot.Visibility = this.modal ? ResultKind.Disabled : ResultKind.Visible;
        }
        if (mode == SelectionMode.Editor)
            panel.RadioGroup = editorGroup;
        panel.Text = "inner";
        // Panels start on, and the margin below puts each one in the next row of its slot; for
        // example, a slot's third panel gets row 2.
        panel.IsOn = true;
        ((GuiComponent) (panel)).Margin = Rect.FromSize(0, slot.Children2.Length, 1, 1);
        ((GuiComponent) (panel)).Border = BindMode.Horizontal;
        panel.Foreground = BindMode.Horizontal;
        // A zero or negative value leaves the panel's own size; only the width is changed.
        if (maxWidth > 0)
            panel.MaxSize = new Size2(maxWidth, ((GuiComponent) (panel)).MaxSize.Y);
        if (width > 0)
            ((GuiComponent) (panel)).Size = new Size2(width, ((GuiComponent) (panel)).Size.Y);
        if (!binding.IsEmpty)
            ((GuiComponent) (panel)).InputFilter = binding;
        slot.AddChild((GuiComponent) (panel));
        root.ProcessPendingUpdates();
        return panel;
    }

    /// <summary>
    /// Finds the panel by reference in any slot. Removing a slot's last panel also removes the slot
    /// from the root and frees its index, while slotCollapsed keeps its state. Nothing happens if
    /// the panel is not found.
    /// </summary>
    public void Remove(Panel2 panel)
    {
        for (int slotIndex = 0; slotIndex < slots.Length; slotIndex++)
        {
            Panel2 slot = slots[slotIndex];
            if (slot != null)
            {
                for (int childIndex = 0; childIndex < slot.Children2.Length; childIndex++)
                {
                    GuiComponent child = slot.Children2.GetAt(childIndex);
                    if (object.ReferenceEquals(child, panel))
                    {
                        slot.RemoveChild(child);
                        if (slot.Children2.Length == 0)
                        {
                            root.RemoveChild(slot);
                            slots[slotIndex] = null;
                        }
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A negative change sets the remembered state to true, a positive one sets it to false, and
    /// zero only reads it. An existing slot's IsOn is updated to match. For example, Select(mode,
    /// -1) returns true.
    /// </summary>
    public bool Select(SelectionMode mode, int change = 0)
    {
        int index;
        index = (int) mode;
        if (change != 0)
        {
            slotCollapsed[index] = change < 0;
            Panel2 slot;
            if ((slot = slots[index]) != null)
                slot.IsOn = slotCollapsed[index];
        }
        return slotCollapsed[index];
    }

    public void Mark(RenderContext context)
    {
        root.Mark(context);
    }

    public bool Contains(float elapsed)
    {
        return this.root.Contains(elapsed);
    }

    #endregion
    #region DisposableBase Members

    protected override void ReleaseResources()
    {
        // The dialog is closed before the root is disposed, so Describe can still reach the root
        // and the slots.
        this.Describe();
        if (this.root != null)
        {
            root.Dispose();
            root = null;
        }
        this.dialogName = null;
        editorGroup = null;
        slots = null;
        slotCollapsed = null;
        dialogPanel = null;
        toolbar = null;
        helpButton = null;
        helpPath = null;
        helpItem = null;
        helpState = null;
        currentHelpPage = null;
        base.ReleaseResources();
    }

    #endregion
    #region Methods

    private void OnDialogClosed(FieldDescriptor field)
    {
        this.Describe();
    }

    /// <summary>
    /// Creates a fresh builder for helpState and fills it from the field's hint, which must be a
    /// StateBase.
    /// </summary>
    private void SaveHelpState(FieldDescriptor field)
    {
        ((StateBase) (field.Hint)).SaveState(helpState = new ArrayBuilder());
    }

    #endregion
}


#endregion
