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
}
