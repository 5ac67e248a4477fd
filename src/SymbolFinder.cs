/// <summary>
/// Symbol finder walks and re-parents symbol nodes of one kind.
/// </summary>
internal static class SymbolFinder <T>
    where T : SymbolNode
{
    #region internal methods

    /// <summary>
    /// Walks the Parent chain from node and returns the first T it meets; with includeSelf false,
    /// node itself is skipped even if it is a T, and a null node gives null.
    /// </summary>
    [HotPath]
    public static T FindAncestor (
        SymbolNode node, bool includeSelf = true)
    {
        for (SymbolNode current = node; current != null; current = current.Parent)
        {
            T match;

            if ((match = current as T) != null)
            {
                if (includeSelf || match != node)
                {
                    return match;
                }
            }
        }

        return null;
    }

    internal static T SubstituteIn (
        T node, SymbolNode parent)
    {
        if (node == null)
        {
            return null;
        }

        // The result of SetParent is cast back to T, so it has to return a node of the same kind.
        return (T) node.SetParent (parent);
    }

    /// <summary>
    /// Builds a new list from the nodes, then swaps each entry for the result of SetParent on it.
    /// </summary>
    internal static ArrayList <T> SubstituteAll (
        ISequence <T> nodes, SymbolNode parent)
    {
        ArrayList <T> copies = ArrayList <T>.Create (nodes, null);

        for (int i = 0; i < copies.Count; i++)
        {
            copies.SetAt (i, (T) copies.GetAt (i).SetParent (parent));
        }

        return copies;
    }

    #endregion internal methods
}
