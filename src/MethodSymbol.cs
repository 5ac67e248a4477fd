/// <summary>A constructor declaration of a Cx type: "Name(parameters) : base(arguments) { body }".</summary>
internal sealed partial class MethodSymbol : MemberEntry
{
    private readonly MethodName name;
    private readonly Block body;
    private readonly ArrayList<ParameterInfo> parameters;
    private readonly ArrayList<Expression> baseArguments;

    public MethodSymbol(RenderFlags modifiers, MethodName name, Block body, DocComment documentation, IIndexedList<AttributeSymbol> attributes,
        IIndexedList<ParameterInfo> parameters, IIndexedList<Expression> baseArguments)
        : base(modifiers, documentation, attributes)
    {
        this.name = name;
        this.body = SymbolFinder<Block>.SubstituteIn(body, this);
        this.parameters = SymbolFinder<ParameterInfo>.SubstituteAll(parameters, this);
        this.baseArguments = SymbolFinder<Expression>.SubstituteAll(baseArguments, this);
    }

    public override MethodName Name => name;

    /// <summary>A constructor returns nothing.</summary>
    public override TypeSymbol Type => PredefinedType.Void;

    public Block Body => body;

    public IReadOnlyList<ParameterInfo> Parameters => parameters;

    /// <summary>The arguments of the base constructor call; empty when there is none.</summary>
    public ArrayList<Expression> BaseArguments => baseArguments;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new MethodSymbol(Modifiers, name, body, Documentation, (IIndexedList<AttributeSymbol>)Attributes, parameters, baseArguments);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Parameters", null);
        for (int i = 0; i < parameters.Length; i++)
            errors.Set(i, parameters.GetAt(i));
        errors.Unset();
        errors.Set("BaseArguments", null);
        for (int i = 0; i < baseArguments.Length; i++)
            errors.Set(i, baseArguments.GetAt(i));
        errors.Unset();
        errors.Set("Body", body);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        EmitHeader(writer, settings);
        writer.Write(name.ToString(), false);
        SymbolLookup.WriteAttributes(writer, settings, Parameters);
        if (baseArguments.Length > 0)
        {
            writer.Space(true).Colon().Space(true).Write("base", false).OpenParen();
            for (int i = 0; i < baseArguments.Length; i++)
            {
                if (i > 0)
                    writer.Comma(true).Space(true);
                baseArguments.GetAt(i).Emit(writer, settings);
            }
            writer.Close();
        }
        body.EmitBody(writer, settings);
    }
}
