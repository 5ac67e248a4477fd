/// <summary>
/// Holds the NamespaceNode members that share one QualifiedName key, exposed as Name; Clone builds
/// a new group over the same key and members, and ToString prints the name and member count.
/// </summary>
internal sealed class NamespaceGroup : MethodGroupBase<QualifiedName, NamespaceNode>, ICxNamespaceGroupElem
{
    public QualifiedName Name => key;

    public override SymbolNode Clone() => new NamespaceGroup(Name, Members);

    public override string ToString()
        => TextBuilder.CreateEncoder("CxNamespaceGroup{#,#}")
                .Bind(Name.ToString(), null)
                .Format(Members.Length, NumberStyle.Default);

    internal NamespaceGroup(QualifiedName path, ISequence<NamespaceNode> members = null)
        : base(path, members) { }
}
