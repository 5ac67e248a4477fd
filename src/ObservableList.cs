using System.Collections.Generic;

/// <summary>
/// A list over another list that tells subclasses of its changes: OnItemsInserted after items were
/// inserted (delta = +count), OnItemsRemoving before items are removed (delta = -count), with the
/// index range [start, end) of the items.
/// </summary>
internal abstract class ObservableList<T> : IndexedListBase<T>
{
    private readonly IIndexedList<T> items;

    protected ObservableList(IIndexedList<T> items) : base(null)
    {
        this.items = items;
    }

    public override int Count => items.Length;

    [Hook]
    protected virtual void OnItemsInserted(int delta, int start, int end)
    {
    }

    [Hook]
    protected virtual void OnItemsRemoving(int delta, int start, int end)
    {
    }

    public override T GetAt(int index) => items.GetAt(index);

    public override int IndexOf(T item) => items.IndexOf(item);

    public override IEnumerator<T> GetEnumerator() => items.GetEnumerator();

    public override bool Add(T item)
    {
        int index = items.Length;
        if (!items.Add(item))
            return false;
        OnItemsInserted(1, index, index + 1);
        return true;
    }

    public override void SetAt(int index, T item)
    {
        ReplaceAt(index, item);
    }

    public override T ReplaceAt(int index, T item)
    {
        OnItemsRemoving(-1, index, index + 1);
        T old = items.ReplaceAt(index, item);
        OnItemsInserted(1, index, index + 1);
        return old;
    }

    public override T RemoveAt(int index)
    {
        OnItemsRemoving(-1, index, index + 1);
        return items.RemoveAt(index);
    }

    public override void RemoveRange(int index, int count)
    {
        if (count <= 0)
            return;
        OnItemsRemoving(-count, index, index + count);
        items.RemoveRange(index, count);
    }

    public override bool Remove(T item)
    {
        int index = IndexOf(item);
        if (index < 0)
            return false;
        RemoveAt(index);
        return true;
    }

    public override void Clear()
    {
        int count = items.Length;
        if (count == 0)
            return;
        OnItemsRemoving(-count, 0, count);
        items.Clear();
    }
}
