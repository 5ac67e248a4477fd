using System;

internal partial struct CacheIndexEntry
{
    /// <summary>
    /// Orders entries by timestamp, oldest first; entries of equal age by key.
    /// </summary>
    public int CompareTo(CacheIndexEntry other)
    {
        int c = Timestamp.CompareTo(other.Timestamp);
        return c != 0 ? c : Key.CompareTo(other.Key);
    }
}
