/// <summary>Orders stored entries by their key: GetKey extracts it, Compare orders a key against an entry.</summary>
internal interface IEntrySerializer<TKey, TValue>
{
    int Compare(TKey key, TValue value);

    TKey GetKey(TValue value);
}
