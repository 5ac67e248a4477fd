internal static partial class ChildrenCheck<T>
{
    /// <summary>
    /// Resolves every element; true when all translator nodes among them resolved. Every element
    /// is asked, even after a false result; a null list counts as resolved.
    /// </summary>
    public static bool lsn(IReadOnlyList<T> a)
    {
        bool ret = true;
        if (a != null)
        {
            for (int i = 0; i < a.Length; i++)
            {
                ret &= !(a.GetAt(i) is DomItem item) || item.Resolved;
            }
        }
        return ret;
    }
}
