using System;
using System.Collections.Generic;

/// <summary>Array helpers for one item type: growing, sorting, picking and wrapping.</summary>
internal static class ArrayUtil2<T>
{
    #region Sizing

    /// <summary>A new array of newLength items holding the first count items of array.</summary>
    public static T[] Resize(T[] array, int count, long newLength)
    {
        var result = new T[newLength];
        if (array != null)
        {
            Array.Copy(array, result, Math.Min(Math.Min(count, array.Length), (int)newLength));
        }
        return result;
    }

    /// <summary>
    /// The array itself when it holds at least required items, else a larger copy of its first
    /// count items, grown by at least half.
    /// </summary>
    public static T[] Grow(T[] array, int count, long required)
    {
        int length = array == null ? 0 : array.Length;
        if (length >= required)
        {
            return array;
        }
        return Resize(array, count, Math.Max(required, length + (length >> 1)));
    }

    public static T[] EnsureCapacity(T[] array, int count, long required) => Grow(array, count, required);
    public static T[] Reserve(T[] array, int count, long required) => Grow(array, count, required);

    public static void Copy(T[] source, int sourceIndex, T[] target, int targetIndex, int count) =>
        Array.Copy(source, sourceIndex, target, targetIndex, count);

    /// <summary>Clears count items from start; -1 clears to the end.</summary>
    public static void Clear(T[] array, int start, int count) =>
        Array.Clear(array, start, count < 0 ? array.Length - start : count);

    #endregion

    #region Building and wrapping

    public static IReadOnlyList<T> Of(T item) => new ArrayList<T>(new[] { item }, 1, null);

    public static T[] FromItem(T item) => new[] { item };

    public static T[] FromEnumerable(IEnumerable<T> items) => items == null ? new T[0] : new List<T>(items).ToArray();

    public static T[] Concat(T first, T second) => new[] { first, second };

    public static T[] Concat(T first, T[] rest) => Concat(new[] { first }, rest);

    public static T[] Concat(T[] items, T last) => Concat(items, new[] { last });

    /// <summary>A new array with the items of first followed by those of second.</summary>
    public static T[] Concat(T[] first, T[] second)
    {
        var result = new T[first.Length + second.Length];
        Array.Copy(first, result, first.Length);
        Array.Copy(second, 0, result, first.Length, second.Length);
        return result;
    }

    /// <summary>A list over the first count items (-1: all) of the array, sharing it; null for null.</summary>
    public static ArrayList<T> Wrap(T[] array, int count, Equality<T> equality) =>
        array == null ? null : new ArrayList<T>(array, count, equality);

    /// <summary>A list of the given items.</summary>
    public static ArrayList<T> Wrap(params T[] items) => Wrap(items, -1, null);

    public static ArrayList<T> AsSequence(T[] array, int count, Equality<T> equality) => Wrap(array, count, equality);

    public static IIndexedList<T> ToIndexedList(IEnumerable<T> items)
    {
        IIndexedList<T> list;
        if ((list = items as IIndexedList<T>) != null)
        {
            return list;
        }
        return new ArrayList<T>(FromEnumerable(items), -1, null);
    }

    /// <summary>The first count items (-1: all) with repeats of the item before dropped.</summary>
    public static T[] Compact(T[] array, int count, Equality<T> equality)
    {
        if (count < 0)
        {
            count = array.Length;
        }
        var result = new List<T>(count);
        for (int i = 0; i < count; i++)
        {
            if (result.Count == 0 || !AreEqual(result[result.Count - 1], array[i], equality))
            {
                result.Add(array[i]);
            }
        }
        return result.ToArray();
    }

    #endregion

    #region Searching and comparing

    private static bool AreEqual(T left, T right, Equality<T> equality) =>
        equality != null ? equality(left, right) : EqualityComparer<T>.Default.Equals(left, right);

    public static int IndexOf(T item, T[] array, Equality<T> equality)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (AreEqual(item, array[i], equality))
            {
                return i;
            }
        }
        return -1;
    }

    public static bool SequenceEqual(T[] left, T[] right, Equality<T> equality)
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
            if (!AreEqual(left[i], right[i], equality))
            {
                return false;
            }
        }
        return true;
    }

    public static bool SequenceEquals(T[] left, T[] right) => SequenceEqual(left, right, null);

    /// <summary>True when both sequences hold equal items in the same order (or are both null).</summary>
    public static bool SequenceEquals(ISequence<T> left, ISequence<T> right)
    {
        if (ReferenceEquals(left, right))
        {
            return true;
        }
        if (left == null || right == null || left.Length != right.Length)
        {
            return false;
        }
        using (IEnumerator<T> a = left.GetEnumerator(), b = right.GetEnumerator())
        {
            while (a.MoveNext() && b.MoveNext())
            {
                if (!AreEqual(a.Current, b.Current, null))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>The argument at index (0..3).</summary>
    public static T Pick(int index, T a0, T a1, T a2, T a3)
    {
        switch (index)
        {
            case 0: return a0;
            case 1: return a1;
            case 2: return a2;
            case 3: return a3;
            default: throw new ArgumentOutOfRangeException(nameof(index));
        }
    }

    public static T PickByIndex(int index, T a0, T a1, T a2, T a3) => Pick(index, a0, a1, a2, a3);

    #endregion

    #region Sorting

    private static Comparison<T> ToComparison(Comparison2<T> comparison) =>
        comparison != null ? new Comparison<T>(comparison) : Comparer<T>.Default.Compare;

    public static void Sort(T[] items, Comparison2<T> comparison) => Array.Sort(items, ToComparison(comparison));

    public static void Sort(IIndexedList<T> list, Comparison2<T> comparison)
    {
        T[] items = list.ToArray();
        Array.Sort(items, ToComparison(comparison));
        for (int i = 0; i < items.Length; i++)
        {
            list.SetAt(i, items[i]);
        }
    }

    /// <summary>Sorts keys and moves the parallel values along with them.</summary>
    public static void Sort(T[] keys, int[] values, Comparison2<T> comparison) => Sort(keys, values, 0, keys.Length, comparison);

    public static void Sort(T[] keys, int[] values, int start, int count, Comparison2<T> comparison)
    {
        Comparison<T> compare = ToComparison(comparison);
        Array.Sort(keys, values, start, count, Comparer<T>.Create(compare));
    }

    /// <summary>
    /// Reorders the indexes in order[start..start+count) so that they visit items in ascending
    /// order; the items stay in place. Equal items keep their index order.
    /// </summary>
    public static void SortIndices(T[] items, int[] order, int start, int count, Comparison2<T> comparison)
    {
        Comparison<T> compare = ToComparison(comparison);
        var span = new int[count];
        Array.Copy(order, start, span, 0, count);
        var sorted = new List<int>(span);
        // List.Sort is not stable, so ties fall back to the index.
        sorted.Sort((x, y) =>
        {
            int result = compare(items[x], items[y]);
            return result != 0 ? result : x.CompareTo(y);
        });
        sorted.CopyTo(order, start);
    }

    public static void SortIndirect(T[] items, int[] order, int start, int count, Comparison2<T> comparison) =>
        SortIndices(items, order, start, count, comparison);

    public static void SortIndexes(T[] items, int[] order, Comparison2<T> comparison) =>
        SortIndices(items, order, 0, order.Length, comparison);

    #endregion
}
