using System.Linq;

internal static class MutableListExtensions
{
    /// <summary>
    /// A copy of the items as they are now, safe to walk while the list changes.
    /// </summary>
    public static T[] Snapshot<T>(this IMutableList<T> list)
    {
        return list.ToArray();
    }

    /// <summary>The item at the index (see <see cref="IReadOnlyList{T0}.GetAt"/>).</summary>
    public static T Get<T>(this IIndexedList<T> list, int index)
    {
        return list.GetAt(index);
    }

    /// <summary>Removes the item (the name the style and component code calls Remove by).</summary>
    public static bool RemoveItem<T>(this IMutableList<T> list, T item)
    {
        return list.Remove(item);
    }

    /// <summary>Removes the key; returns its value, or fallback when it was absent.</summary>
    public static TValue RemoveOr<TKey, TValue>(this IDictionaryBase<TKey, TValue> map, TKey key, TValue fallback)
    {
        return map.Remove(key, fallback);
    }
}
