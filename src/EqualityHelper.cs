using System.Collections.Generic;

/// <summary>Null-safe equality of values and arrays, through the values' own Equals.</summary>
internal static class EqualityHelper<T>
{
    public static bool AreEqual(T left, T right) => EqualityComparer<T>.Default.Equals(left, right);

    public static bool Default(T left, T right) => AreEqual(left, right);

    public static bool pgg(T left, T right) => AreEqual(left, right);

    public static bool pgg(T[] left, T[] right) => ArrayUtil.AreEqual(left, right);

    public static bool SequenceEqual(T[] left, T[] right) => ArrayUtil.AreEqual(left, right);

    public static bool ArraysEqual(T[] left, T[] right) => ArrayUtil.AreEqual(left, right);
}
