/// <summary>
/// A member declaration of a Cx type (constant, field, constructor, method, operator or property)
/// with its documentation, attributes and modifiers.
/// </summary>
internal abstract class MemberEntry : SymbolNode
{
    private readonly RenderFlags modifiers;
    private readonly DocComment documentation;
    private readonly IIndexedList<AttributeSymbol> attributes;

    /// <summary>The documentation and the attributes are re-parented to this member; null attributes give none.</summary>
    protected MemberEntry(RenderFlags modifiers, DocComment documentation, IIndexedList<AttributeSymbol> attributes)
    {
        this.modifiers = modifiers;
        this.documentation = SymbolFinder<DocComment>.SubstituteIn(documentation, this);
        this.attributes = SymbolFinder<AttributeSymbol>.SubstituteAll(attributes, this);
    }

    public RenderFlags Modifiers => modifiers;

    public DocComment Documentation => documentation;

    /// <summary>Same as <see cref="Documentation"/>.</summary>
    public DocComment Doc => documentation;

    /// <summary>Same as <see cref="Modifiers"/>.</summary>
    public RenderFlags Flags => modifiers;

    public IReadOnlyList<AttributeSymbol> Attributes => attributes;

    public abstract MethodName Name { get; }

    /// <summary>The type of the member's value: a field's or property's type, a method's return type.</summary>
    public abstract TypeSymbol Type { get; }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Attributes", (ExpressionNode)null);
        for (int i = 0; i < attributes.Length; i++)
            errors.Set(i, attributes.GetAt(i));
        errors.Unset();
        errors.Set("Documentation", documentation);
    }

    /// <summary>Writes what precedes the declaration: the documentation, the attributes and the modifiers.</summary>
    protected void EmitHeader(CodeWriter writer, ScopedSettings settings)
    {
        SymbolLookup.WriteDocComment(writer, documentation?.ToString());
        SymbolLookup.WriteAttributes(writer, settings, Attributes);
        SymbolLookup.WriteModifiers(writer, modifiers);
    }
}
