/// <summary>A constant declaration of a Cx type: "const int Size = 4;".</summary>
internal sealed class ConstantMember : MemberEntry
{
    private readonly ConstantSymbol constant;

    public ConstantMember(RenderFlags modifiers, ConstantSymbol constant, DocComment documentation, IIndexedList<AttributeSymbol> attributes)
        : base(modifiers, documentation, attributes)
    {
        this.constant = SymbolFinder<ConstantSymbol>.SubstituteIn(constant, this);
    }

    /// <summary>The name, type and value of the constant.</summary>
    public ConstantSymbol Constant => constant;

    /// <summary>Same as <see cref="Constant"/>.</summary>
    public ConstantSymbol Variable => constant;

    /// <summary>The constant; its Value is the initializer.</summary>
    public ConstantSymbol Initializer => constant;

    public override MethodName Name => constant.Name;

    public override TypeSymbol Type => constant.Type;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new ConstantMember(Modifiers, constant, Documentation, (IIndexedList<AttributeSymbol>)Attributes);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Constant", constant);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        EmitHeader(writer, settings);
        writer.Write("const", false).Space(true);
        constant.Emit(writer, settings);
        writer.Semicolon(true);
    }
}
