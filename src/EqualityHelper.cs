using System.Collections.Generic;

/// <summary>Null-safe equality of values and arrays, through the values' own Equals (a model object's, for model objects).</summary>
internal static class EqualityHelper<T>
{
    public static bool AreEqual(T left, T right) => left is ObjectBase node ? node.Equals(right as ContextBase) : EqualityComparer<T>.Default.Equals(left, right);

    public static bool Default(T left, T right) => AreEqual(left, right);

    public static bool SequenceEqual(T[] left, T[] right) => ArrayUtil.AreEqual(left, right);

    public static bool ArraysEqual(T[] left, T[] right) => ArrayUtil.AreEqual(left, right);

    /// <summary>Both null, or lists of one length whose items are equal pairwise.</summary>
    public static bool AreEqual(IReadOnlyList<T> left, IReadOnlyList<T> right)
    {
        if (ReferenceEquals(left, right))
        {
            return true;
        }
        if (left == null || right == null || left.Length != right.Length)
        {
            return false;
        }
        for (int i = 0; i < left.Length; i++)
        {
            if (!AreEqual(left.GetAt(i), right.GetAt(i)))
            {
                return false;
            }
        }
        return true;
    }
}
