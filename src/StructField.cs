/// <summary>A field declaration of a Cx type: "private int count = 0;".</summary>
internal sealed partial class StructField : MemberEntry
{
    private readonly ConstantSymbol variable;

    public StructField(RenderFlags modifiers, ConstantSymbol variable, DocComment documentation, IIndexedList<AttributeSymbol> attributes)
        : base(modifiers, documentation, attributes)
    {
        this.variable = SymbolFinder<ConstantSymbol>.SubstituteIn(variable, this);
    }

    /// <summary>The name, type and initial value of the field.</summary>
    public ConstantSymbol Variable => variable;

    /// <summary>The field's variable; its Value is the initializer, null when there is none.</summary>
    public ConstantSymbol Initializer => variable;

    public override MethodName Name => variable.Name;

    public override TypeSymbol Type => variable.Type;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new StructField(Modifiers, variable, Documentation, (IIndexedList<AttributeSymbol>)Attributes);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Variable", variable);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        EmitHeader(writer, settings);
        variable.Emit(writer, settings);
        writer.Semicolon(true);
    }
}
