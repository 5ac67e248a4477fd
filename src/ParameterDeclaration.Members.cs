internal sealed partial class ParameterDeclaration
{
    /// <summary>
    /// The symbol that declares this parameter: the nearest symbol up the parent chain.
    /// </summary>
    private Symbol aisq
    {
        get
        {
            for (ContextBase node = Parent; node != null; node = node.Parent)
            {
                if (node is Symbol symbol)
                    return symbol;
            }
            return null;
        }
    }

    /// <summary>
    /// Computes the value that HasRawAttribute caches.
    /// </summary>
    private bool jay()
    {
        return HasRawAttributeValue;
    }
}
