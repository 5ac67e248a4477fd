/// <summary>
/// Adapts typed cell creation and filling to the untyped IOffsetMap contract that node views call.
/// GetMap forwards to CreateCell, and Offset reports the column count. Fill casts the source to
/// TSource, looks up the row's item and passes both to FillCell.
/// </summary>
internal abstract class CellFactoryBase<TSource, TItem> : IOffsetMap where TSource : class, IRowItemSource<TItem>
{
    private readonly int columnCount;

    /// <summary>
    /// Request a new cell.
    /// </summary>
    [Configure]
    protected abstract GuiComponent CreateCell(int column);

    protected abstract void FillCell(TSource source, TItem item, int row, int column, GuiComponent cell);

    public int ColumnCount { get { return columnCount; } }

    int IOffsetMap.Offset { get { return ColumnCount; } }

    public GuiComponent GetMap(int column)
    {
        return CreateCell(column);
    }

    public void Fill(IEnumerableSource source, int row, int column, GuiComponent cell)
    {
        TSource localSource;

        // A source of any other type is ignored, so the cell keeps whatever it showed before.
        if ((localSource = source as TSource) == null)
        {
            return;
        }

        FillCell(localSource, localSource.ItemAt(row), row, column, cell);
    }

    protected CellFactoryBase(int columnCount)
    {
        this.columnCount = columnCount;
    }
}
