internal abstract partial class ItemRendererBase<TItem, TView> : CellFactoryBase<ListModel<TItem>, IReadOnlyList<TItem>> where TView : GuiComponent
{
    protected sealed override GuiComponent CreateCell(int index)
    {
        return CreateView();
    }

    protected sealed override void FillCell(ListModel<TItem> model, IReadOnlyList<TItem> items, int row, int column, GuiComponent view)
    {
        // The cast to TView holds for cells made by CreateView; the column is ignored and the row
        // picks the item.
        Fill(row, (TView)view, items.GetAt(row));
    }
}
