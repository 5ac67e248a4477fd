/// <summary>
/// Base of the ordered sets: items are ordered by the comparison given to the constructor, and
/// the range queries of IArrayList map onto the set's own members.
/// </summary>
internal abstract class SortedSetBase<T> : MutableSetBase<T>, IArrayList<T>
{
    private readonly Comparison2<T> order;

    protected SortedSetBase(Comparison2<T> order) : base(order)
    {
        this.order = order;
    }

    public abstract T Min { get; }

    public abstract T Max { get; }

    public abstract int CountRange(T low, T high);

    public abstract T[] RangeToArray(T low, T high);

    public abstract T PopMin();

    public abstract T PopMax();

    protected int Compare(T left, T right)
    {
        return order(left, right);
    }

    T IRange<T>.Minimum
    {
        get { return Min; }
    }

    T IRange<T>.Maximum
    {
        get { return Max; }
    }

    int IArrayList<T>.CountBetween(T low, T high)
    {
        return CountRange(low, high);
    }

    T[] IArrayList<T>.GetBetween(T low, T high)
    {
        return RangeToArray(low, high);
    }

    T IArrayList<T>.RemoveMinimum()
    {
        return PopMin();
    }

    T IArrayList<T>.RemoveMaximum()
    {
        return PopMax();
    }
}
