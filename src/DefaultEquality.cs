using System.Collections.Generic;

/// <summary>The natural equality of values (their Equals), for values and arrays.</summary>
internal static class DefaultEquality<T>
{
    public static bool Default(T left, T right) => EqualityComparer<T>.Default.Equals(left, right);

    public static bool AreEqual(T left, T right) => Default(left, right);

    public static bool Instance(T left, T right) => Default(left, right);

    public static bool ArrayEquals(T[] left, T[] right) => ArrayUtil.AreEqual(left, right);

    public static bool SequenceEqual(T[] left, T[] right) => ArrayUtil.AreEqual(left, right);
}
