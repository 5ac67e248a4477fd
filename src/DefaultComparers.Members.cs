using System;
using System.Collections.Generic;

internal static partial class DefaultComparers<T>
{
    /// <summary>Sorts count items of the list from start (-1: to the end) in place.</summary>
    public static void Sort(IIndexedList<T> list, int start = 0, int count = -1)
    {
        T[] items = new T[count < 0 ? list.Length - start : count];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = list.GetAt(start + i);
        }
        Array.Sort(items, Comparer<T>.Default);
        for (int i = 0; i < items.Length; i++)
        {
            list.SetAt(start + i, items[i]);
        }
    }
}
