/// <summary>ChildrenCheck members used by the config language's syntax nodes.</summary>
internal static partial class ChildrenCheck<T>
{
    /// <summary>Resolves every element; true when all resolved (every element is asked; a null array counts as resolved).</summary>
    public static bool Resolve(T[] elements)
    {
        bool ret = true;
        if (elements != null)
        {
            foreach (T x in elements)
            {
                ret &= !(x is DomItem item) || item.Resolved;
            }
        }
        return ret;
    }

    public static bool ResolveAll(T[] elements) => Resolve(elements);

    public static bool Check(IReadOnlyList<T> elements) => AllResolved(elements);
}
