internal sealed partial class NamespaceNode : SymbolNode, PrimitiveType, ICxNamespaceElem, IQualifiedNameContainer<MethodName>
{
    /// <summary>
    /// Types declared directly in this namespace, keyed by their declaration name; setting an
    /// existing key replaces the earlier entry.
    /// </summary>
    private readonly IPairDeque<MethodName, CodeUnit> types;

    private readonly QualifiedName name;

    /// <summary>
    /// Nested namespaces, kept in an ordered map with the same key comparison as types.
    /// </summary>
    private readonly IPairDeque<MethodName, NamespaceNode> namespaces;

    public IPairView<MethodName, CodeUnit> Types => types;

    public QualifiedName Name => name;

    public IPairView<MethodName, NamespaceNode> Namespaces => namespaces;

    /// <summary>
    /// The body is empty, so a visitor passed here gets no callback for this node or for the types
    /// and namespaces it holds.
    /// </summary>
    public override void Accept(IVisitor visitor, object context = null)
    {
    }

    /// <summary>
    /// Returns the same instance rather than a copy.
    /// </summary>
    public override SymbolNode Clone() => this;

    public override string ToString()
        => TextBuilder.CreateParser("CxNamespace{#}").Format(DisplayName.ToString(), null);

    /// <summary>
    /// The body is empty, so nothing is written for a namespace.
    /// </summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
    }

    internal NamespaceNode(QualifiedName documentPath)
    {
        name       = documentPath;
        // Both maps order keys by the default MethodName comparison, so enumeration follows name
        // order rather than insertion order.
        types      = new RankedTreeMap<MethodName, CodeUnit>(new Comparison2<MethodName>(DefaultComparers<MethodName>.Compare), 12);
        namespaces = new RankedTreeMap<MethodName, NamespaceNode>(new Comparison2<MethodName>(DefaultComparers<MethodName>.Compare), 12);
    }

    // this: Parent,  type: Child
    internal void AddType(CodeUnit type)
        => types.SetValue(type.Declaration.Name, (CodeUnit)type.SetParent(this));
}
