using System;

/// <summary>A byte range [Start, End) of a file, such as a record or a binary chunk.</summary>
internal struct ShapeIndexEntry : IEquatable<ShapeIndexEntry>
{
    public static readonly ShapeIndexEntry Empty = new ShapeIndexEntry(0L, 0L);

    public readonly long Start;
    public readonly long End;

    private ShapeIndexEntry(long start, long end)
    {
        Start = start;
        End = end;
    }

    public long Length => End - Start;

    public bool IsEmpty => End <= Start;

    public static ShapeIndexEntry Create(long start, long end) => new ShapeIndexEntry(start, end);

    public static ShapeIndexEntry FromRange(long start, long end) => new ShapeIndexEntry(start, end);

    public bool Equals(ShapeIndexEntry other) => Start == other.Start && End == other.End;

    public override bool Equals(object obj) => obj is ShapeIndexEntry other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(Start, End);
}
