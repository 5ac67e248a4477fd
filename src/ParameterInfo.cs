/// <summary>A parameter of a Cx method: variable (type, name, default value), passing mode and attributes.</summary>
internal sealed partial class ParameterInfo : SymbolNode
{
    private readonly ConstantSymbol variable;
    private readonly int direction;
    private readonly bool isThis;
    private readonly IIndexedList<AttributeSymbol> attributes;

    /// <param name="direction">As call arguments encode it: -1 for out, 0 for ref, 1 for a value.</param>
    /// <param name="isThis">True for the receiver of an extension method.</param>
    public ParameterInfo(ConstantSymbol variable, int direction, bool isThis, IIndexedList<AttributeSymbol> attributes)
    {
        this.variable = SymbolFinder<ConstantSymbol>.SubstituteIn(variable, this);
        this.direction = direction;
        this.isThis = isThis;
        this.attributes = SymbolFinder<AttributeSymbol>.SubstituteAll(attributes, this);
    }

    /// <summary>The parameter's variable: its name, type and default value.</summary>
    public ConstantSymbol Symbol => variable;

    public ConstantSymbol Default => variable;

    public MethodName Name => variable.Name;

    public TypeSymbol Type => variable.Type;

    /// <summary>The passing mode as <see cref="Argument.Direction"/> gives it: -1 out, 0 ref, 1 by value.</summary>
    public int Direction => direction;

    /// <summary>The passing mode with the sign of ref-ness: -1 out, 1 ref, 0 by value.</summary>
    public int RefKind => direction < 0 ? -1 : direction == 0 ? 1 : 0;

    public bool IsThis => isThis;

    public IReadOnlyList<AttributeSymbol> Attributes => attributes;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new ParameterInfo(variable, direction, isThis, attributes);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Attributes", null);
        for (int i = 0; i < attributes.Length; i++)
            errors.Set(i, attributes.GetAt(i));
        errors.Unset();
        errors.Set("Variable", variable);
    }

    /// <summary>As declared: "[A] this ref int x = 0".</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        if (SymbolLookup.WriteAttributes(writer, settings, Attributes))
            writer.Space(true);
        if (isThis)
            writer.Write("this", false).Space(true);
        if (direction <= 0)
            writer.Write(direction < 0 ? "out" : "ref", false).Space(true);
        variable.Emit(writer, settings);
    }
}
