/// <summary>A type declaration of a Cx code unit (class, struct, interface, enum or delegate) with its documentation, attributes and modifiers.</summary>
internal abstract partial class SymbolModifier : SymbolNode
{
    private readonly RenderFlags modifiers;
    private readonly DocComment documentation;
    private readonly IIndexedList<AttributeSymbol> attributes;

    protected SymbolModifier(MethodName name) : this(RenderFlags.None, name, null, null)
    {
    }

    /// <summary>The documentation and the attributes are re-parented to this declaration; null attributes give none.</summary>
    protected SymbolModifier(RenderFlags modifiers, MethodName name, DocComment documentation, IIndexedList<AttributeSymbol> attributes)
    {
        Name = name;
        this.modifiers = modifiers;
        this.documentation = SymbolFinder<DocComment>.SubstituteIn(documentation, this);
        this.attributes = SymbolFinder<AttributeSymbol>.SubstituteAll(attributes, this);
    }

    /// <summary>The declared type's name.</summary>
    public MethodName Name { get; }

    public RenderFlags Modifiers => modifiers;

    public DocComment Documentation => documentation;

    public IReadOnlyList<AttributeSymbol> Attributes => attributes;

    /// <summary>The attributes as the constructor of a copy takes them.</summary>
    protected IIndexedList<AttributeSymbol> AttributeList => attributes;

    /// <summary>The type this declaration declares, written with its name and looked up from the declaration.</summary>
    public TypeSymbol GetSymbolType() => (TypeSymbol)new ValueTypeNode(new QualifiedName(Name.ToString())).AttachTo(this);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Attributes", null);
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
