internal sealed partial class NamespaceNode
{
    /// <summary>The last part of the namespace name.</summary>
    MethodName PrimitiveType.ReferenceName => name.LastPart;

    /// <summary>
    /// The name that ToString shows: the full namespace name.
    /// </summary>
    private QualifiedName DisplayName => name;

    /// <summary>
    /// The child namespace named <paramref name="part"/>, made and attached on first use.
    /// </summary>
    internal NamespaceNode AddNamespace(MethodName part)
    {
        NamespaceNode child = namespaces.GetValueOrDefault(part, null);
        if (child == null)
        {
            // The root's name is unknown, and appending to it would leave every name unknown.
            child = new NamespaceNode(name.IsUnknown ? part.ToSet(false) : name.AppendPart(part));
            child.SetParent(this);
            namespaces.SetValue(part, child);
        }
        return child;
    }
}
