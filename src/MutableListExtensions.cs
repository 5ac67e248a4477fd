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
}
