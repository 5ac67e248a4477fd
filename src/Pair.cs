using System;
using System.Collections.Generic;

/// <summary>An immutable pair of values, compared by both values.</summary>
internal readonly struct Pair<T1, T2> : IEquatable<Pair<T1, T2>>
{
    public readonly T1 First;
    public readonly T2 Second;

    public Pair(T1 first, T2 second)
    {
        First = first;
        Second = second;
    }

    public T1 Key => First;
    public T2 Value => Second;

    public static Pair<T1, T2> Create(T1 first, T2 second) => new Pair<T1, T2>(first, second);

    public static Pair<T1, T2> Of(T1 first, T2 second) => new Pair<T1, T2>(first, second);

    public bool Equals(Pair<T1, T2> other) =>
        EqualityComparer<T1>.Default.Equals(First, other.First) && EqualityComparer<T2>.Default.Equals(Second, other.Second);

    public override bool Equals(object obj) => obj is Pair<T1, T2> other && Equals(other);

    public override int GetHashCode() => HashCode.Combine(First, Second);

    public override string ToString() => "(" + First + ", " + Second + ")";
}
