/// <summary>Makes and fills the cells of a tree or list view.</summary>
internal interface IOffsetMap
{
    /// <summary>The number of columns.</summary>
    int Offset { get; }

    GuiComponent GetMap(int column);

    void Fill(IEnumerableSource source, int row, int column, GuiComponent cell);
}
