/// <summary>
/// Enumerator over no items.
/// </summary>
internal sealed class EmptyEnumerator<T> : EnumeratorBase<T>
{
    public override T Current
    {
        get { return default(T); }
    }

    protected override bool MoveNext()
    {
        return false;
    }
}
