/// <summary>A one-column list renderer: a view per row, filled with the row's item.</summary>
internal abstract partial class ItemRendererBase<TItem, TView>
{
    protected ItemRendererBase() : base(1)
    {
    }

    protected abstract TView CreateView();

    protected abstract void Fill(int row, TView view, TItem item);
}
