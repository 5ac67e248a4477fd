/// <summary>An item of a Cx enum declaration: "Name = value," with its documentation.</summary>
internal sealed partial class ParameterSymbol : SymbolNode
{
    private readonly MethodName name;
    private readonly Expression value;
    private readonly DocComment documentation;

    public ParameterSymbol(MethodName name, Expression value, DocComment documentation)
    {
        this.name = name;
        this.value = SymbolFinder<Expression>.SubstituteIn(value, this);
        this.documentation = SymbolFinder<DocComment>.SubstituteIn(documentation, this);
    }

    public MethodName Name => name;

    /// <summary>The item's value as written.</summary>
    public Expression Value => value;

    public DocComment Documentation => documentation;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new ParameterSymbol(name, value, documentation);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Require("Value", value);
        errors.Set("Documentation", documentation);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        SymbolLookup.WriteDocComment(writer, documentation?.ToString());
        writer.Write(name.ToString(), false).Space(true).Write("=", false).Space(true);
        value.Emit(writer, settings);
    }
}
