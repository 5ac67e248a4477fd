/// <summary>
/// Supplies the two cells of each tree row. Column 0 is an image view showing the item's Style, and
/// column 1 is a label showing its Text, or the row number plus one when the text is empty. Any
/// other column gets no cell.
/// </summary>
internal sealed class TreeCellFactory : CellFactoryBase<TreeItemAdapter, TreeItem>
{
    public TreeCellFactory() : base(2)
    {
    }

    protected override GuiComponent CreateCell(int column)
    {
        if (column == 0)
        {
            ImageView image = new ImageView(null, false) { IsSelectable = true };
            ((GuiComponent)image).DockFlags = TextFlags.Middle;
            return image;
        }

        if (column == 1)
        {
            LabelView label = new LabelView(null, null);
            label.Border = BindMode.Stretch;
            label.DockFlags = TextFlags.Middle | TextFlags.Expand;
            return label;
        }

        return null;
    }

    protected override void FillCell(TreeItemAdapter source, TreeItem item, int row, int column, GuiComponent cell)
    {
        if (column == 0)
        {
            ((ImageView)cell).ImageSource = item.Style;
            return;
        }

        if (column == 1)
        {
            ((LabelView)cell).Text = StringUtil.DefaultIfEmpty(item.Text, TextBuilder.CreateParser("###").Format(row + 1, NumberStyle.Decimal), true);
        }
    }
}
