/// <summary>An enum declaration of a Cx code unit with its items.</summary>
internal sealed partial class ParameterList : SymbolModifier
{
    private readonly IIndexedList<ParameterSymbol> items;

    public ParameterList(RenderFlags modifiers, MethodName name, DocComment documentation, IIndexedList<AttributeSymbol> attributes, IIndexedList<ParameterSymbol> items)
        : base(modifiers, name, documentation, attributes)
    {
        this.items = SymbolFinder<ParameterSymbol>.SubstituteAll(items, this);
    }

    /// <summary>The items in declared order.</summary>
    public IReadOnlyList<ParameterSymbol> Parameters => items;

    public IReadOnlyList<ParameterSymbol> Members => items;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new ParameterList(Modifiers, Name, Documentation, AttributeList, items);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Items", null);
        for (int i = 0; i < items.Length; i++)
            errors.Set(i, items.GetAt(i));
        errors.Unset();
    }

    /// <summary>"enum Name", then the items one a line between braces, each followed by a comma.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        EmitHeader(writer, settings);
        writer.Write("enum", false).Space(true).Write(Name.ToString(), false);
        writer.NewLine(1).Write("{", false).Indent(1);
        for (int i = 0; i < items.Length; i++)
        {
            writer.NewLine(1);
            items.GetAt(i).Emit(writer, settings);
            writer.Comma(false);
        }
        writer.Unindent(1).NewLine(1).Write("}", false).NewLine(1);
    }
}
