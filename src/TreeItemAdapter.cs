/// <summary>
/// Exposes one TreeItem's children as rows and registers itself as that item's adapter, so edits to
/// the children are reported through it. Rows whose item has children yield a new adapter for the
/// next level. Releasing clears the link only if it still points here.
/// </summary>
internal sealed class TreeItemAdapter : ItemAdapterBase<TreeItem>
{
    internal TreeItem item;

    public override int Count8
    {
        get
        {
            if (!item.HasChildren)
            {
                return 0;
            }

            return item.Children.Length;
        }
    }

    public TreeItemAdapter(TreeItem item)
    {
        this.item = item;
        item.adapter = this;
    }

    public override bool MoveNext(int index)
    {
        // Here MoveNext means the row can expand.
        return item.Children.GetAt(index).HasChildren;
    }

    public override IEnumerableSource GetChildAt(int index)
    {
        if (!MoveNext(index))
        {
            return null;
        }

        return new TreeItemAdapter(item.Children.GetAt(index));
    }

    public override TreeItem ItemAt(int index)
    {
        return item.Children.GetAt(index);
    }

    protected override void ReleaseResources()
    {
        if (item != null)
        {
            if (item.adapter == this)
            {
                item.adapter = null;
            }

            item = null;
        }

        base.ReleaseResources();
    }
}
