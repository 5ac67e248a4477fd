internal sealed partial class LongKeyLruCache
{
    int ISink<long>.Capacity
    {
        get { return Capacity3; }
    }

    /// <summary>
    /// The key that marks an empty slot.
    /// </summary>
    long ISink<long>.Current
    {
        get { return EmptyKey; }
    }

    /// <summary>
    /// The first occupied slot in LRU order, or -1.
    /// </summary>
    int ISink<long>.Used
    {
        get { return FirstOccupied; }
    }
}
