
internal sealed partial class EmptyTypeReference : LookupResult
{
    /// <summary>
    /// Always true. Every query below answers false or null, so this reference never matches,
    /// resolves to or equals anything, not even another EmptyTypeReference.
    /// </summary>
    public override bool IsEmpty
    {
        get { return true; }
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        // Base Accept runs before this node's own Visit callback.
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override LookupResult FindMember(NamespaceNode2 node)
    {
        return null;
    }

    public override bool Matches(LookupResult other)
    {
        return false;
    }

    public override bool IsEquivalentTo(Context name)
    {
        return false;
    }

    public override bool IsEquivalentTo(LookupResult other)
    {
        return false;
    }

    public override bool IsOfKind(TypeReferenceKind kind)
    {
        return false;
    }

    public override bool IsOfKind()
    {
        return false;
    }

    /// <summary>
    /// No declared type or namespace node exists, so both lookups yield null.
    /// </summary>
    protected override DeclarationBase GetDeclaredType()
    {
        return null;
    }

    protected override NamespaceNode2 GetNamespaceNode()
    {
        return null;
    }
}
