/// <summary>The change notice a tree node receives for rows of its model.</summary>
internal sealed partial class TreeNodeView
{
    /// <summary>The palette the selection and hover boxes take their colours from.</summary>
    private Palette ColorKey => renderState;

    /// <summary>The rows from position.X up to position.Y changed: their cells are refilled and the layout measured again.</summary>
    public void NotifyTyped(LayoutEntry entry)
    {
        if (model == null)
            return;
        int end = System.Math.Min(entry.position.Y, model.Count);
        for (int row = System.Math.Max(0, entry.position.X); row < end; row++)
        {
            for (int column = 0; column < cellFactory.Offset; column++)
                UpdateCell(row, column);
        }
        InvalidateLayout(CaseKind.InvalidateMeasure);
    }
}
