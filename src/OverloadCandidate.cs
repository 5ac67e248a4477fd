/// <summary>A method or operator declaration of a Cx type: "R Name&lt;T&gt;(parameters) { body }".</summary>
internal sealed partial class OverloadCandidate : MemberEntry
{
    private readonly TypeSymbol returnType;
    private readonly MethodName name;
    private readonly ArrayList<TypeParameterConstraint> typeParameters;
    private readonly ArrayList<ParameterInfo> parameters;
    private readonly Block body;

    public OverloadCandidate(RenderFlags modifiers, TypeSymbol returnType, MethodName name, DocComment documentation, IIndexedList<AttributeSymbol> attributes,
        IIndexedList<TypeParameterConstraint> typeParameters, IIndexedList<ParameterInfo> parameters, Block body)
        : base(modifiers, documentation, attributes)
    {
        this.returnType = SymbolFinder<TypeSymbol>.SubstituteIn(returnType, this);
        this.name = name;
        this.typeParameters = SymbolFinder<TypeParameterConstraint>.SubstituteAll(typeParameters, this);
        this.parameters = SymbolFinder<ParameterInfo>.SubstituteAll(parameters, this);
        this.body = SymbolFinder<Block>.SubstituteIn(body, this);
    }

    public override MethodName Name => name;

    public override TypeSymbol Type => returnType;

    public TypeSymbol ReturnType => returnType;

    /// <summary>The operator this declaration overloads; None for a plain method.</summary>
    public CxOperator Operator => name.OperatorKind;

    public IReadOnlyList<TypeParameterConstraint> TypeParameters => typeParameters;

    public IReadOnlyList<ParameterInfo> Parameters => parameters;

    /// <summary>The body; null for a declaration without one (abstract or extern).</summary>
    public Block Body => body;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new OverloadCandidate(Modifiers, returnType, name, Documentation, (IIndexedList<AttributeSymbol>)Attributes, typeParameters, parameters, body);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("ReturnType", returnType);
        errors.Set("TypeParameters", (ExpressionNode)null);
        for (int i = 0; i < typeParameters.Length; i++)
            errors.Set(i, typeParameters.GetAt(i));
        errors.Unset();
        errors.Set("Parameters", (ExpressionNode)null);
        for (int i = 0; i < parameters.Length; i++)
            errors.Set(i, parameters.GetAt(i));
        errors.Unset();
        errors.Set("Body", body);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        EmitHeader(writer, settings);
        returnType.Emit(writer, settings);
        writer.Space(true).Write(name.ToString(), false);
        SymbolLookup.WriteAttributes(writer, settings, TypeParameters);
        SymbolLookup.WriteAttributes(writer, settings, Parameters);
        SymbolLookup.WriteTypeParameterConstraints(writer, settings, TypeParameters);
        if (body == null)
            writer.Semicolon(true);
        else
            body.EmitBody(writer, settings);
    }
}
