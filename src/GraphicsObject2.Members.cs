internal abstract partial class GraphicsObject2
{
    /// <summary>Same as <see cref="Upload"/>.</summary>
    public void __n54c9847dada28a3798a84517(ITableSource table, bool exclusive) => Upload(table, exclusive);
}
