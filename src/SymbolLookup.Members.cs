internal static partial class SymbolLookup
{
    /// <summary>
    /// Finds what <paramref name="name"/> names in <paramref name="container"/>. From a statement
    /// the search goes outwards: the variables that enclosing statements declare, and in a block
    /// the variables declared before the current statement, up to the enclosing type declaration
    /// (the members of a class, its base classes included). Null when nothing matches.
    /// </summary>
    internal static SymbolNode FindMember(MethodName name, SymbolNode container)
    {
        if (name.IsNull)
        {
            return null;
        }

        SymbolNode previous = null;

        for (SymbolNode node = container; node != null; previous = node, node = node.Parent)
        {
            SymbolNode found = FindLocal(name, node, previous);

            if (found != null)
            {
                return found;
            }

            if (node is SymbolModifier)
            {
                break;
            }
        }

        return null;
    }

    private static SymbolNode FindLocal(MethodName name, SymbolNode node, SymbolNode child)
    {
        SymbolNode found;

        if (node is IDescriptorSource declaring && (found = FindDescriptor(name, declaring)) != null)
        {
            return found;
        }

        if (node is Block block)
        {
            // Only the statements before the one the search came from are in scope.
            for (int i = 0; i < block.Statements.Length && !ReferenceEquals(block.Statements.GetAt(i), child); i++)
            {
                if (block.Statements.GetAt(i) is IDescriptorSource local && (found = FindDescriptor(name, local)) != null)
                {
                    return found;
                }
            }
        }

        if (node is IPageSource pages && (found = (object)FindTypeParameter(name, pages) as SymbolNode) != null)
        {
            return found;
        }

        if (node is ClassSymbol classSymbol)
        {
            return FindClassMember(name, classSymbol);
        }

        return null;
    }
}
