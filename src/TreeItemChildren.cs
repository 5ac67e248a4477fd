/// <summary>
/// Child list of a TreeItem that keeps each child's parent link in step with membership. Inserted
/// items get the owner as parent and removed ones are cleared. Insertions are also forwarded to the
/// owner's adapter as a change range.
/// </summary>
internal sealed class TreeItemChildren : ObservableList<TreeItem>
{
    [Expression]
    private readonly TreeItem owner;

    protected override void OnItemsInserted(int delta, int start, int end)
    {
        if (delta > 0)
        {
            for (int i = start; i < end; i++)
            {
                owner.Children.GetAt(i).parent = owner;
            }
        }

        if (owner.adapter != null)
        {
            owner.adapter.NotifyChanged(delta, start, end);
        }
    }

    protected override void OnItemsRemoving(int delta, int start, int end)
    {
        if (delta < 0)
        {
            for (int i = start; i < end; i++)
            {
                owner.Children.GetAt(i).parent = null;
            }
        }
    }

    internal TreeItemChildren(TreeItem owner) : base(new ArrayList<TreeItem>(12))
    {
        this.owner = owner;
    }
}
