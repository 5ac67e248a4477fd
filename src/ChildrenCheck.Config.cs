/// <summary>ChildrenCheck members used by the config language's syntax nodes.</summary>
internal static partial class ChildrenCheck<T>
{
    /// <summary>Resolves every element; true when all resolved (every element is asked; a null array counts as resolved).</summary>
    public static bool Resolve(T[] a)
    {
        bool ret = true;
        if (a != null)
        {
            foreach (T x in a)
            {
                ret &= !(x is DomItem item) || item.Resolved;
            }
        }
        return ret;
    }

    public static bool ResolveAll(T[] a) => Resolve(a);

    public static bool Check(IReadOnlyList<T> a) => AllResolved(a);
}
