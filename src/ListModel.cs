/// <summary>
/// The rows of a list view: one row per item of the list. Every row yields the whole list, and the
/// renderer picks the row's item from it.
/// </summary>
internal sealed class ListModel<T> : ItemAdapterBase<IReadOnlyList<T>>
{
    private readonly IReadOnlyList<T> items;

    public ListModel(IReadOnlyList<T> items)
    {
        this.items = items;
    }

    public override int Count8 => items.Length;

    public override IReadOnlyList<T> ItemAt(int index) => items;
}
