/// <summary>A delegate declaration of a Cx code unit: "delegate R Name&lt;T&gt;(parameters);".</summary>
internal sealed class DelegateSymbol : SymbolModifier
{
    private readonly TypeSymbol returnType;
    private readonly IIndexedList<TypeParameterConstraint> typeParameters;
    private readonly IIndexedList<ParameterInfo> parameters;

    public DelegateSymbol(RenderFlags modifiers, TypeSymbol returnType, MethodName name, DocComment documentation, IIndexedList<AttributeSymbol> attributes,
        IIndexedList<TypeParameterConstraint> typeParameters, IIndexedList<ParameterInfo> parameters)
        : base(modifiers, name, documentation, attributes)
    {
        this.returnType = SymbolFinder<TypeSymbol>.SubstituteIn(returnType, this);
        this.typeParameters = SymbolFinder<TypeParameterConstraint>.SubstituteAll(typeParameters, this);
        this.parameters = SymbolFinder<ParameterInfo>.SubstituteAll(parameters, this);
    }

    public TypeSymbol ReturnType => returnType;

    public IReadOnlyList<TypeParameterConstraint> TypeParameters => typeParameters;

    public IReadOnlyList<ParameterInfo> Parameters => parameters;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new DelegateSymbol(Modifiers, returnType, Name, Documentation, AttributeList, typeParameters, parameters);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("ReturnType", returnType);
        errors.Set("TypeParameters", null);
        for (int i = 0; i < typeParameters.Length; i++)
            errors.Set(i, typeParameters.GetAt(i));
        errors.Unset();
        errors.Set("Parameters", null);
        for (int i = 0; i < parameters.Length; i++)
            errors.Set(i, parameters.GetAt(i));
        errors.Unset();
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        EmitHeader(writer, settings);
        writer.Write("delegate", false).Space(true);
        returnType.Emit(writer, settings);
        writer.Space(true).Write(Name.ToString(), false);
        SymbolLookup.WriteAttributes(writer, settings, TypeParameters);
        SymbolLookup.WriteAttributes(writer, settings, Parameters);
        SymbolLookup.WriteTypeParameterConstraints(writer, settings, TypeParameters);
        writer.Semicolon(true);
    }
}
