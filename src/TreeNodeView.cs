internal sealed partial class TreeNodeView : Panel, ITreeRowCursor, ITypedChangeHandler<LayoutEntry>
{
    /// <summary>
    /// Cell components keyed by (column, row). A key may map to null when the factory gave no cell,
    /// and UpdateCell then never asks again.
    /// </summary>
    private ConfigHashMap<Size2, GuiComponent> cells;

    /// <summary>
    /// Child node views keyed by the row index of this level. A collapse only hides an entry and
    /// does not remove it.
    /// </summary>
    private ConfigHashMap<int, TreeNodeView> children;

    private TreeView treeView;

    private Rect hoverRect;

    private int hoverRow;

    [Borrowed]
    internal IEnumerableSource model;

    private Rect selectionRect;

    private int rowIndex;

    private IOffsetMap cellFactory;

    public override Constraint DefaultState
    {
        get
        {
            Constraint state = base.DefaultState;
            state = state.WithHorizontal(BindMode.Stretch);
            state = state.WithVertical(BindMode.Stretch);
            state = state.WithLayer(BindMode.Stretch);
            state = state.WithHorizontal(global::Margin.Zero);
            return state.WithVertical(global::Margin.Zero);
        }
    }

    public IEnumerableSource Model { get { return model; } }

    public int Count { get { return model.Count; } }

    public int RowIndex
    {
        get { return rowIndex; }
        set
        {
            // The value is clamped to -1 through Count - 1. With 5 rows, setting 9 selects row 4.
            // An empty model always clamps to -1, which clears the selection.
            value = MathUtil.Clamp(value, -1, model.Count - 1);
            if (value == rowIndex)
            {
                return;
            }

            rowIndex = value;
            // Clearing the cached rectangle makes Draw recompute it for the new row.
            selectionRect = Rect.Empty;
            MarkDirty();

            // Selecting a row hands the tree cursor to this node, which clears the selected row of
            // the previous node.
            if (rowIndex >= 0)
            {
                treeView.SetCursorNode(this);
            }
        }
    }

    int ITreeRowCursor.Length { get { return Count; } }

    int ITreeRowCursor.Position2
    {
        get { return RowIndex; }
        set { RowIndex = value; }
    }

    /// <summary>
    /// Returns the already built child view for the row (the selected row by default), or null if
    /// that row was never expanded. It never builds a view.
    /// </summary>
    public ITreeRowCursor Advance(int row = -1)
    {
        if (row < 0)
        {
            row = rowIndex;
        }

        if (row < 0)
        {
            return null;
        }

        return children.GetValueOrDefault(row, null);
    }

    public void Rewind(int row = -1)
    {
        if (row < 0)
        {
            row = rowIndex;
        }

        if (row < 0)
        {
            return;
        }

        // Collapsing hides the child view rather than removing it, so a later Seek reuses it with
        // its state intact.
        TreeNodeView child = children.GetValueOrDefault(row, null);
        if (child != null)
        {
            child.Visibility = ResultKind.Collapsed;

            ImageView icon;
            // The expander icon, if any, is stored under column -1 of the row.
            if ((icon = cells.GetValueOrDefault(new Size2(-1, row), null) as ImageView) != null)
            {
                icon.ImageSource = IconId.Collapsed;
            }
        }
    }

    public void Seek(int row = -1)
    {
        if (row < 0)
        {
            row = rowIndex;
        }

        if (row < 0)
        {
            return;
        }

        TreeNodeView child = children.GetValueOrDefault(row, null);
        ImageView icon;

        // On first expansion the child view is built from the model's child source. Nothing is
        // built while the tree reports IsReady, and rows without a child source are left
        // unchanged.
        if (child == null)
        {
            if (treeView.IsReady)
            {
                return;
            }

            IEnumerableSource childSource = model.GetChildAt(row);
            if (childSource == null)
            {
                return;
            }

            // Child views sit in grid row row * 2 + 1, directly below the row they expand, and
            // span all factory columns. For example, row 3 places its children at grid row 7.
            AddChild(child = new TreeNodeView(treeView, childSource, cellFactory), Constraint.Cell(0, row * 2 + 1, cellFactory.Offset, 1));
            children.Put(row, child);
            // Sends the new view a change covering rows 0 to Count so it fills in its rows.
            child.NotifyChanged();
        }

        child.Visibility = ResultKind.Visible;

        if ((icon = cells.GetValueOrDefault(new Size2(-1, row), null) as ImageView) != null)
        {
            icon.ImageSource = IconId.Expanded;
        }
    }

    /// <summary>
    /// Returns the row under which the given cursor is attached, or -1 when the cursor's parent is
    /// not this view or no entry holds it.
    /// </summary>
    public int Compare(ITreeRowCursor cursor)
    {
        if (cursor.Clone() != this)
        {
            return -1;
        }

        foreach (MapEntry<int, TreeNodeView> entry in children)
        {
            if (entry.Value == cursor)
            {
                return entry.Key;
            }
        }

        return -1;
    }

    public bool TryPeek(int row = -1)
    {
        if (row < 0)
        {
            row = rowIndex;
        }

        if (row < 0)
        {
            return false;
        }

        TreeNodeView child = children.GetValueOrDefault(row, null);
        return child != null && child.Visibility == ResultKind.Visible;
    }

    public ITreeRowCursor Clone()
    {
        // Gives the enclosing level as a cursor. The result is null when the parent is not a
        // cursor, as for the root node placed directly in TreeView.
        return Parent as ITreeRowCursor;
    }

    public TreePath GetPath(int row = -1)
    {
        if (row < 0)
        {
            row = rowIndex;
        }

        if (row < 0)
        {
            return null;
        }

        ITreeRowCursor owner = Clone();
        // The parent part of the path is located through the enclosing level. A root-level row
        // gets a path with no parent.
        return new TreePath(owner != null ? PaneTreeExtensions.LocateChild(owner, this) : null, model, row);
    }

    protected override bool HandleFocusInput(ShaderOperand input)
    {
        if (input.Stage == ProcessingStage.Leave)
        {
            hoverRect = Rect.Empty;
            hoverRow = -1;
        }

        if (input.Stage == ProcessingStage.Move)
        {
            hoverRect = Rect.Empty;
            hoverRow = -1;

            Rect bounds = InnerBounds;
            // The scan advances y by 2 per row, so offsets 0, 2 and 4 map to rows 0, 1 and 2. The
            // first row whose rectangle contains the pointer's Y becomes the hover row.
            for (int y = bounds.Top; y <= bounds.Bottom; y += 2)
            {
                int row = (y - bounds.Top) >> 1;
                Rect rowRect = GetRowRect(row);
                if (input.Position.Y >= rowRect.Top && input.Position.Y <= rowRect.Bottom)
                {
                    hoverRect = rowRect;
                    hoverRow = row;
                    break;
                }
            }
        }

        // Primary or secondary click, plain or with Control. A click on a different row selects
        // it, and Control on the selected row clears it. A repeat click on the selected row, if
        // the tree was already topmost and the base handler does not take it, toggles expansion.
        if (input.IsSlot(SearchDirection.Primary, CodeFlags.None) || input.IsSlot(SearchDirection.Primary, CodeFlags.Control)
            || input.IsSlot(SearchDirection.Secondary, CodeFlags.None) || input.IsSlot(SearchDirection.Secondary, CodeFlags.Control))
        {
            // Read before Open, so the toggle below depends on whether the tree was topmost before
            // this click.
            bool wasTopmost = treeView.IsTopmost;

            if (input.Slot == SearchDirection.Primary)
            {
                treeView.Open();
            }

            if (rowIndex != hoverRow)
            {
                RowIndex = hoverRow;
                return base.HandleFocusInput(input);
            }

            if (rowIndex < 0)
            {
                return base.HandleFocusInput(input);
            }

            if (input.Flags == CodeFlags.Control)
            {
                RowIndex = -1;
                return true;
            }

            if (wasTopmost)
            {
                if (base.HandleFocusInput(input))
                {
                    return true;
                }

                if (TryPeek(-1))
                {
                    Rewind(-1);
                }
                else
                {
                    Seek(-1);
                }
            }

            treeView.SetCursorNode(this);
            return true;
        }

        return base.HandleFocusInput(input);
    }

    protected override void ReleaseResources()
    {
        if (model != null)
        {
            model.Items.RemoveTypedObserver(this);
            model.Dispose();
            model = null;
        }

        cells = null;
        children = null;
        treeView = null;
        parent = null;
        cellFactory = null;

        base.ReleaseResources();
    }

    protected override void Draw(RenderContext context)
    {
        // The selection rectangle is cached and computed lazily. Layout changes and render target
        // rebuilds reset it to empty.
        if (rowIndex >= 0 && selectionRect.IsEmpty)
        {
            selectionRect = GetRowRect(rowIndex);
        }

        // The selection box is drawn only when no child view has focus, and the hover box only on
        // a row other than the selected one.
        if (FocusedChild2 == null && !selectionRect.IsEmpty)
        {
            context.DrawBox(selectionRect, 2, ColorKey.Selection & -4629700416936869889L, ColorKey.Selection & 4629981891913580543L, BorderFlags.All);
        }

        if (!hoverRect.IsEmpty && rowIndex != hoverRow)
        {
            context.DrawBox(hoverRect, 2, ColorKey.Highlight & 7378866514469847039L, ColorKey.Highlight & 1881097269357314047L, BorderFlags.All);
        }

        base.Draw(context);
    }

    protected override void BuildRenderTargets()
    {
        base.BuildRenderTargets();
        selectionRect = Rect.Empty;
    }

    protected override bool SetLayout(Rect bounds, Size2 size)
    {
        selectionRect = Rect.Empty;
        return base.SetLayout(bounds, size);
    }

    internal TreeNodeView(TreeView treeView, [Borrowed] IEnumerableSource model, IOffsetMap cellFactory)
    {
        this.treeView = treeView;
        this.model = model;
        this.cellFactory = cellFactory;
        cells = new ConfigHashMap<Size2, GuiComponent>(new Equality<Size2>(DefaultEquality<Size2>.Default), 12);
        children = new ConfigHashMap<int, TreeNodeView>(ArrayUtil.HashInt32, ArrayUtil.EqualsInt32, 12);
        hoverRect = Rect.Empty;
        hoverRow = -1;
        selectionRect = Rect.Empty;
        rowIndex = -1;
    }

    internal void NotifyChanged()
    {
        NotifyTyped(new LayoutEntry(model, 1, Point.Create(0, model.Count)));
    }

    [HotPath]
    internal Rect GetRowRect(int row)
    {
        // Takes the row's cell at even grid row row * 2 and widens it to the view's right edge, so
        // the highlight spans every column.
        Rect cell = GetCellBounds(0, row * 2, -1, 1);
        return Rect.Create(cell.Left, cell.Top, Width - cell.Left, cell.Height);
    }

    private void UpdateCell(int row, int column)
    {
        Size2 key = new Size2(column, row);
        // An existing cell is refilled in place. A new key creates the cell once, places it at
        // column, row * 2, adds it as a child and fills it. A null from the factory is stored so
        // it is not requested again.
        if (cells.ContainsKey(key))
        {
            GuiComponent existing = cells.GetValueOrDefault(key, null);
            if (existing != null)
            {
                cellFactory.Fill(model, row, column, existing);
                return;
            }
        }
        else
        {
            GuiComponent cell;
            cells.Put(key, cell = cellFactory.GetMap(column));
            if (cell != null)
            {
                cell.Margin = Rect.Create(column, row * 2, 1, 1);
                AddChild(cell);
                cellFactory.Fill(model, row, column, cell);
            }
        }
    }
}
