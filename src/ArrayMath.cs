using System;
using System.Collections.Generic;

/// <summary>Element helpers for arrays and values of T: equality, hashing, sizes and enum conversion.</summary>
internal static class ArrayMath<T>
{
    public static bool AreEqual(T a, T b) => EqualityComparer<T>.Default.Equals(a, b);
    public static bool Same(T a, T b) => AreEqual(a, b);
    public static bool SamePredDefault(T a, T b) => AreEqual(a, b);
    public static int HashingDefault(T item) => item == null ? 0 : EqualityComparer<T>.Default.GetHashCode(item);

    /// <summary>The byte length of the array's elements.</summary>
    public static long ByteLength(T[] items, int elementSize) => items == null ? 0L : (long)items.Length * elementSize;

    /// <summary>The summed byte sizes of the resources in the array (null entries count 0).</summary>
    public static long TotalSize(T[] items)
    {
        long total = 0;
        if (items != null)
        {
            foreach (T item in items)
            {
                if (item is ResourceBase resource)
                    total += resource.ByteSize;
            }
        }
        return total;
    }

    public static long Sum(T[] items) => TotalSize(items);

    /// <summary>The value of T (an enum or a number) for the integer.</summary>
    public static T Convert(int value) => typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), value) : (T)System.Convert.ChangeType(value, typeof(T));

    public static long Convert(T value) => System.Convert.ToInt64(value);
}
