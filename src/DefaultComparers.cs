using System;
using System.Collections.Generic;

/// <summary>The natural order of values (IComparable), and sorting by it.</summary>
internal static partial class DefaultComparers<T>
{
    public static int Compare(T left, T right) => Comparer<T>.Default.Compare(left, right);

    public static int Default(T left, T right) => Compare(left, right);

    /// <summary>Sorts count items from start (-1: to the end) in place and returns the array.</summary>
    public static T[] Sort(T[] array, int start = 0, int count = -1)
    {
        Array.Sort(array, start, count < 0 ? array.Length - start : count, Comparer<T>.Default);
        return array;
    }
}
