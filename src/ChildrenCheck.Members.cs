internal static partial class ChildrenCheck<T>
{
    /// <summary>
    /// Resolves every element; true when all translator nodes among them resolved. Every element
    /// is asked, even after a false result; a null list counts as resolved.
    /// </summary>
    public static bool AllResolved(IReadOnlyList<T> elements)
    {
        bool ret = true;
        if (elements != null)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                ret &= !(elements.GetAt(i) is DomItem item) || item.Resolved;
            }
        }
        return ret;
    }

    /// <summary>True when every element is absent or simple; every element is asked, a null list counts as simple.</summary>
    public static bool AllSimple(IReadOnlyList<T> elements)
    {
        bool ret = true;
        if (elements != null)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                ret &= !(elements.GetAt(i) is DomItem item) || item.Simple;
            }
        }
        return ret;
    }

    /// <summary>True when every element is absent or pure; every element is asked, a null list counts as pure.</summary>
    public static bool AllPure(IReadOnlyList<T> elements)
    {
        bool ret = true;
        if (elements != null)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                ret &= !(elements.GetAt(i) is DomItem item) || item.Pure;
            }
        }
        return ret;
    }

    /// <summary>True when one of the elements has content.</summary>
    public static bool HasAny(System.Collections.Generic.IEnumerable<T> elements)
    {
        if (elements != null)
        {
            foreach (T x in elements)
            {
                if (x is DomItem item && item.Contentful)
                    return true;
            }
        }
        return false;
    }
}
