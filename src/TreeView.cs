/// <summary>
/// Represents a widget that displays hierarchical data in a treelike structure.
/// </summary>
internal sealed class TreeView : Panel
{
    private bool isReady;

    [Borrowed]
    private IEnumerableSource source;

    internal TreeNodeView rootNode;

    private bool scrollPending;

    private TreeNodeView cursorNode;

    /// <summary>
    /// Cached path of the selected row. It is cleared whenever the cursor node changes and rebuilt
    /// on demand by Cursor2.
    /// </summary>
    private TreePath cursor;

    private IOffsetMap cellFactory;

    public bool IsReady { get { return isReady; } }

    [Owned]
    public IEnumerableSource Source { set { SetSource(value, cellFactory); } }

    public ITreeRowCursor Root { get { return rootNode; } }

    public TreePath Cursor2
    {
        get
        {
            if (cursor == null && cursorNode != null)
            {
                cursor = cursorNode.GetPath(-1);
            }

            return cursor;
        }
        set
        {
            // Compares against the current path, computing it if needed, so setting an equal path
            // does nothing.
            if (EqualityHelper<TreePath>.AreEqual(Cursor2, value))
            {
                return;
            }

            if (value == null)
            {
                cursor = null;
                if (cursorNode != null)
                {
                    cursorNode.RowIndex = -1;
                    cursorNode = null;
                }

                Register(false);
                return;
            }

            // The level found for the path, if any, gets its Position2 set to the path's last
            // index, which selects that row through RowIndex. If no level is found, the selection
            // stays as it is.
            ITreeRowCursor target = PaneTreeExtensions.WalkObjectModelPath(rootNode, value, true);
            if (target != null)
            {
                target.Position2 = value.Index;
            }
        }
    }

    public IOffsetMap CellFactory { set { SetSource(DisposableHelper<IEnumerableSource>.TryCast(source), value); } }

    public TreeView([Borrowed] IEnumerableSource source = null, IOffsetMap cellFactory = null)
    {
        StyleProperties.Border.SetDefault(this, BorderSpec.Single);
        StyleProperties.Padding.SetDefault(this, -1);
        base.IsCapturable = true;

        // Source is assigned before CellFactory, and no root view is built until both are set.
        Source = source;
        CellFactory = cellFactory;
    }

    public bool EnsureCursor()
    {
        TreePath current = Cursor2;
        // Returns false only when the first top-level row is already selected. Otherwise it
        // selects that row and returns true.
        if (current != null && current.Parent == null && current.Index == 0)
        {
            return false;
        }

        Cursor2 = Root.GetPath(0);
        return true;
    }

    public override bool Contains(float value)
    {
        // The non-short-circuit | makes every call also attempt a pending scroll to the cursor
        // row.
        return base.Contains(value) | ScrollCursorIntoView(false);
    }

    protected override bool TryHandleInput(ShaderOperand input)
    {
        if (base.TryHandleInput(input))
        {
            return true;
        }

        bool hasRow = cursorNode != null && !(cursorNode.RowIndex < 0);

        // With no selected row, each arrow key only selects the first row.
        if (input.IsRegisterOrOther(KeyCode.Down, CodeFlags.None))
        {
            if (hasRow)
            {
                PaneTreeExtensions.FocusNext(cursorNode, -1, true);
            }
            else
            {
                EnsureCursor();
            }

            return true;
        }

        if (input.IsRegisterOrOther(KeyCode.Up, CodeFlags.None))
        {
            if (hasRow)
            {
                PaneTreeExtensions.FocusPrevious(cursorNode, -1);
            }
            else
            {
                EnsureCursor();
            }

            return true;
        }

        // Right moves into an expanded row's children and otherwise expands the row. Left
        // collapses an expanded row and otherwise moves the selection to the parent level.
        if (input.IsRegister(KeyCode.Right, CodeFlags.None))
        {
            if (hasRow)
            {
                if (cursorNode.TryPeek(-1))
                {
                    PaneTreeExtensions.FocusNext(cursorNode, -1, true);
                }
                else
                {
                    cursorNode.Seek(-1);
                }
            }
            else
            {
                EnsureCursor();
            }

            return true;
        }

        if (input.IsRegister(KeyCode.Left, CodeFlags.None))
        {
            if (hasRow)
            {
                if (cursorNode.TryPeek(-1))
                {
                    cursorNode.Rewind(-1);
                }
                else
                {
                    PaneTreeExtensions.PromoteToParent(cursorNode);
                }
            }
            else
            {
                EnsureCursor();
            }

            return true;
        }

        if (input.IsRegister(KeyCode.Home, CodeFlags.None))
        {
            // Setting the root level's position to 0 selects the first top-level row.
            Root.Position2 = 0;
            return true;
        }

        if (input.IsRegister(KeyCode.End, CodeFlags.None))
        {
            PaneTreeExtensions.FocusLastDescendant(Root, Root.Length - 1);
            return true;
        }

        return HandleArrowKeys(input, CodeFlags.Shift);
    }

    protected override bool HandleFocusInput(ShaderOperand input)
    {
        if (base.HandleFocusInput(input))
        {
            return true;
        }

        // Wheel input that no child takes scrolls the panel.
        if (HandleScroll(input, true, CodeFlags.Wheel))
        {
            return true;
        }

        return false;
    }

    protected override void ReleaseResources()
    {
        if (source != null)
        {
            source.Dispose();
            source = null;
        }

        rootNode = null;
        cursorNode = null;
        cursor = null;
        cellFactory = null;

        base.ReleaseResources();
    }

    protected override void Draw(RenderContext context)
    {
        DrawFrame(true, 3);
        // Children are clipped to the area inside the one-unit frame, offset by the current
        // scroll. PopClip runs even when PushClip returns false.
        if (context.PushClip(ScrollX + 1, ScrollY + 1, Width - 2, Height - 2))
        {
            base.Draw(context);
        }

        context.PopClip();
    }

    private void SetSource([Borrowed] IEnumerableSource newSource, IOffsetMap newCellFactory)
    {
        // Disposes the previous source and drops all node views and the cursor. A fresh root view
        // is built only when both source and factory are present. That view gets the reference
        // returned by TryAcquire and observes the source's changes.
        if (source != null)
        {
            source.Dispose();
            source = null;
        }

        source = newSource;
        cellFactory = newCellFactory;

        RemoveAllChildren();
        rootNode = null;
        cursorNode = null;
        cursor = null;

        if (source != null && cellFactory != null)
        {
            AddChild(rootNode = new TreeNodeView(this, (IEnumerableSource)source.TryAcquire(), cellFactory), Constraint.Cell(0, 0, 1, 1));
            source.Items.AddTypedObserver(rootNode);
            // The first self-notification covers all rows, so the root view lays them out.
            rootNode.NotifyChanged();
        }
    }

    private bool ScrollCursorIntoView(bool force)
    {
        // A forced call marks a scroll as pending. The scroll happens only once the cursor node
        // has a selected row and the tree has a render target, so a request made before rendering
        // is retried later through Contains.
        if (force)
        {
            scrollPending = true;
        }

        if (!scrollPending)
        {
            return false;
        }

        if (cursorNode != null && cursorNode.RowIndex >= 0 && HasRenderTarget)
        {
            FocusManager.Offset(this, TransformToRoot(cursorNode, cursorNode.GetRowRect(cursorNode.RowIndex)));
            scrollPending = false;
            return true;
        }

        return false;
    }

    internal void SetCursorNode(TreeNodeView node)
    {
        // Keeps one selected row across all node views: the previous node's selection is cleared,
        // the cached path is dropped, and a scroll to the new row is requested. Clearing with -1
        // does not call back here, because RowIndex only reports non-negative rows.
        if (cursorNode != node)
        {
            if (cursorNode != null)
            {
                cursorNode.RowIndex = -1;
            }

            cursorNode = node;
        }

        cursor = null;
        ScrollCursorIntoView(true);
        Register(false);
    }
}
