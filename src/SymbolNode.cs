internal abstract partial class SymbolNode : DomItem, CodeNode, ICxCollectable<SymbolNode>
{
    /// <summary>
    /// Assigned only in SetParent, whose rules decide whether this node or a clone receives the
    /// parent.
    /// </summary>
    [Expression]
    private SymbolNode parent;

    public abstract void Accept(IVisitor visitor, object context = null);

    public abstract SymbolNode Clone();

    public abstract void Emit(CodeWriter writer, ScopedSettings settings);

    [Indexed]
    public virtual bool AllowsParent => true;

    /// <summary>
    /// Each of these accessors looks for the nearest node of one type through
    /// SymbolFinder.FindAncestor, starting from this node.
    /// </summary>
    public CodeUnit AsType => SymbolFinder<CodeUnit>.FindAncestor(this, true);
    public SymbolModifier AsAlias => SymbolFinder<SymbolModifier>.FindAncestor(this, true);
    public CodeLibrary AsField => SymbolFinder<CodeLibrary>.FindAncestor(this, true);
    public MemberEntry AsProperty => SymbolFinder<MemberEntry>.FindAncestor(this, true);
    public Statement AsEvent => SymbolFinder<Statement>.FindAncestor(this, true);

    public SymbolNode Parent => parent;

    /// <summary>
    /// Touch runs after SetParent.
    /// </summary>
    public SymbolNode AttachTo(SymbolNode newParent)
    {
        SetParent(newParent);
        Touch();
        return this;
    }

    public override string ToString()
        => SourceCodeExtensions.ToSourceCode(this, 100, "  ", FormatOptions.Multiline);

    /// <summary>
    /// Applies the name rule and then the unresolved-reference rule, both reporting into the same
    /// collector.
    /// </summary>
    public override void ApplyRules(ErrorCollector errors)
    {
        ModelRule.NameRule2.Validate(this, errors);
        ModelRule.UnresolvedReferenceRule2.Validate(this, errors);
    }

    protected static WordTokenizer GetWhitespaceItem(ScopedSettings settings)
    {
        // Falls back to a new WordTokenizer when the settings hold no entry under this key.
        var item = (WordTokenizer)settings.Find("xmldoc-item-whitespace");
        return item ?? new WordTokenizer(null);
    }

    /// <summary>
    /// Setting the current parent again changes nothing, and a parentless node whose AllowsParent
    /// is false stays parentless. A node that already has a parent is not moved; a clone receives
    /// the new parent instead, so callers must use the returned node, as NamespaceNode.AddType
    /// does.
    /// </summary>
    internal SymbolNode SetParent(SymbolNode newParent)
    {
        if (newParent == parent)
            return this;
        if (parent == null && !AllowsParent)
            return this;

        if (parent != null)
            return Clone().SetParent(newParent);

        parent = newParent;
        return this;
    }
}
