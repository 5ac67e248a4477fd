/// <summary>
/// Node of an in-memory tree: each item holds display text, a style, an untyped value and a lazily
/// created child list whose insertions set each child's parent link. When Text or Style changes,
/// the parent asks its adapter, if one is attached and started, to report that single row as
/// changed. Lookups walk the tree depth-first by value or by a TreePath of child indices. GetPath
/// turns an item back into a path by replaying its ancestor chain through a TreeView's node
/// cursors.
/// </summary>
internal sealed class TreeItem
{
    private IIndexedList<TreeItem> children;

    private IComparableKey style;

    internal TreeItemAdapter adapter;

    [Expression]
    internal TreeItem parent;

    private string text;

    private object value;

    public IIndexedList<TreeItem> Children
    {
        get
        {
            if (children == null)
            {
                children = new TreeItemChildren(this);
            }

            return children;
        }
    }

    /// <summary>
    /// Checks the field rather than Children, so asking does not create an empty list.
    /// </summary>
    public bool HasChildren { get { return children != null && children.Length > 0; } }

    public IComparableKey Style
    {
        get { return style; }
        set
        {
            if (EqualityHelper<IComparableKey>.AreEqual(style, value))
            {
                return;
            }

            style = value;

            if (parent != null)
            {
                parent.NotifyChildChanged(this);
            }
        }
    }

    public string Text
    {
        get { return text; }
        set
        {
            if (StringUtil.AreEqual(text, value))
            {
                return;
            }

            text = value;

            if (parent != null)
            {
                parent.NotifyChildChanged(this);
            }
        }
    }

    public object Value
    {
        get { return value; }
        set { this.value = value; }
    }

    public TreeItem(string text = null, IComparableKey style = null, object value = null)
    {
        this.style = style;
        this.text = text;
        this.value = value;
    }

    [HotPath]
    public TreeItem FindByValue(object searched)
    {
        // Pre-order search: this item is tested before its children, and the first match in child
        // order wins.
        if (value != null && value.Equals(searched))
        {
            return this;
        }

        if (children == null)
        {
            return null;
        }

        for (int i = 0; i < children.Length; i++)
        {
            TreeItem found;
            if ((found = children.GetAt(i).FindByValue(searched)) != null)
            {
                return found;
            }
        }

        return null;
    }

    [HotPath]
    public TreeItem FindByPath(TreePath path)
    {
        if (path == null)
        {
            return null;
        }

        TreePath[] segments = path.ToSegments();
        TreeItem item = this;

        foreach (TreePath segment in segments)
        {
            // An index past the end at any level makes the whole lookup return null instead of
            // throwing.
            if (segment.Index >= item.Children.Length)
            {
                return null;
            }

            item = item.Children.GetAt(segment.Index);
        }

        return item;
    }

    public TreePath GetPath(TreeView treeView)
    {
        ITreeRowCursor cursor = treeView.Root;
        IDeque<TreeItem> chain = new Deque<TreeItem>(12);

        // Collects the ancestors root-first, leaving out the top item, which has no parent. A top
        // item therefore has no path.
        for (TreeItem scan = this; scan.parent != null; scan = scan.parent)
        {
            chain.PushFirst(scan);
        }

        if (chain.Length == 0)
        {
            return null;
        }

        TreePath path = null;

        do
        {
            TreeItem item = chain.PopFirst();
            // Each level's index comes from the parent's child list, and the cursor is expanded
            // and advanced to that row before the next level. If a level's node view cannot be
            // reached, the loop ends and null is returned.
            int index = item.parent.children.IndexOf(item);
            path = new TreePath(path, cursor.Model, index);

            if (chain.Length == 0)
            {
                return path;
            }

            cursor.Seek(index);
            cursor = cursor.Advance(index);
        }
        while (cursor != null);

        return null;
    }

    private void NotifyChildChanged(TreeItem child)
    {
        if (children == null || adapter == null || !StateExtensions.IsStarted(adapter))
        {
            return;
        }

        int index;
        if ((index = children.IndexOf(child)) < 0)
        {
            return;
        }

        adapter.NotifyChanged(0, index);
    }
}
