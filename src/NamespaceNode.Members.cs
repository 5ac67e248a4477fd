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
        NamespaceNode child = ((IPairCollection<MethodName, NamespaceNode>)namespaces).GetValueOrDefault(part, null);
        if (child == null)
        {
            child = new NamespaceNode(name.AppendPart(part));
            child.SetParent(this);
            namespaces.SetValue(part, child);
        }
        return child;
    }
}
