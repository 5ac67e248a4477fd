/// <summary>
/// Read-only list with no items.
/// </summary>
internal sealed class EmptyList<T> : ReadOnlyIndexedListBase<T>
{
    public EmptyList() : base(null)
    {
    }

    public override int Count
    {
        get { return 0; }
    }

    public override T GetAt(int index)
    {
        throw new System.ArgumentOutOfRangeException("index");
    }

    public override int IndexOf(T item)
    {
        return -1;
    }

    public override System.Collections.Generic.IEnumerator<T> GetEnumerator()
    {
        return new EmptyEnumerator<T>();
    }
}
