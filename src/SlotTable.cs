/// <summary>
/// Holds one TItem per DataCache page, sized to the same capacity as the base. SetItem swaps a
/// page's item and passes a previous item that differs and isn't null to OnItemReleased. Eviction
/// disposes a Disposable item, then clears the slot through SetItem, so the hook still fires. Page
/// cost is the item's byte count as an IBufferView. ReleaseResources drops the array before the
/// base runs.
/// </summary>
internal abstract class SlotTable<TItem> : DataCache where TItem : class
{
    /// <summary> The item held by each cache page </summary>
    private TItem[] mItems;

    public TItem GetItem(int index)
    {
        return mItems[index];
    }

    public void SetItem(int index, [Borrowed] TItem item)
    {
        TItem old = mItems[index];
        mItems[index] = item;
        if (old != item && old != null)
        {
            OnItemReleased(old);
        }
    }

    protected SlotTable(int capacity, long memoryLimit = 0L) : base(capacity)
    {
        mItems = new TItem[capacity];
        MemoryLimit = memoryLimit;
    }

    protected override void OnPageEvicted(int index)
    {
        Disposable disposable = mItems[index] as Disposable;
        if (disposable != null)
        {
            disposable.Dispose();
        }

        SetItem(index, default(TItem));
    }

    protected override void ReleaseResources()
    {
        mItems = null;
        base.ReleaseResources();
    }

    protected override int ComputePageCost(int index)
    {
        return (int)ArrayUtil.GetByteCount(mItems[index] as IBufferView);
    }

    [Hook]
    protected virtual void OnItemReleased(TItem item)
    {
    }
}
