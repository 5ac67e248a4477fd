using System;

/// <summary>A 128-bit identifier made of two longs.</summary>
internal partial struct Guid128 : IEquatable<Guid128>
{
    public static readonly Guid128 Empty = new Guid128(0L, 0L);

    public readonly long High;
    public readonly long Low;

    public Guid128(long high, long low)
    {
        High = high;
        Low = low;
    }

    public bool IsEmpty => High == 0L && Low == 0L;

    public static bool operator ==(Guid128 a, Guid128 b) => a.Equals(b);
    public static bool operator !=(Guid128 a, Guid128 b) => !a.Equals(b);

    public bool Equals(Guid128 other) => High == other.High && Low == other.Low;
    public override bool Equals(object obj) => obj is Guid128 g && Equals(g);
    public override int GetHashCode() => HashCode.Combine(High, Low);
    public override string ToString() => High.ToString("x16") + Low.ToString("x16");
}
