using System;

internal partial struct CacheKey
{
    /// <summary>
    /// Orders keys by dataset (GUID halves, then revision), then by size, then by offset.
    /// </summary>
    public int CompareTo(CacheKey other)
    {
        int c = Dataset.Guid.High.CompareTo(other.Dataset.Guid.High);
        if (c == 0) c = Dataset.Guid.Low.CompareTo(other.Dataset.Guid.Low);
        if (c == 0) c = Dataset.Revision.CompareTo(other.Dataset.Revision);
        if (c == 0) c = Size.CompareTo(other.Size);
        if (c == 0) c = Offset.CompareTo(other.Offset);
        return c;
    }
}
