/// <summary>A property or indexer declaration of a Cx type: "T Name { get { } set { } }" or "T this[int i] { get; }".</summary>
internal sealed partial class PropertySymbol : MemberEntry
{
    private readonly TypeSymbol type;
    private readonly MethodName name;
    private readonly int access;
    private readonly Block getter;
    private readonly Block setter;
    private readonly ConstantSymbol parameter;

    /// <param name="access">0 for a getter and a setter, 1 for a getter only, -1 for a setter only.</param>
    /// <param name="getter">The getter body; null for "get;" or no getter.</param>
    /// <param name="parameter">The parameter of an indexer; null for a property.</param>
    public PropertySymbol(RenderFlags modifiers, TypeSymbol type, MethodName name, DocComment documentation, IIndexedList<AttributeSymbol> attributes,
        int access, Block getter, Block setter, ConstantSymbol parameter)
        : base(modifiers, documentation, attributes)
    {
        this.type = SymbolFinder<TypeSymbol>.SubstituteIn(type, this);
        this.name = name;
        this.access = access;
        this.getter = SymbolFinder<Block>.SubstituteIn(getter, this);
        this.setter = SymbolFinder<Block>.SubstituteIn(setter, this);
        this.parameter = SymbolFinder<ConstantSymbol>.SubstituteIn(parameter, this);
    }

    public override MethodName Name => name;

    public override TypeSymbol Type => type;

    /// <summary>0 for a getter and a setter, 1 for a getter only, -1 for a setter only.</summary>
    public int Access => access;

    public Block GetterBody => getter;

    public Block SetterBody => setter;

    /// <summary>The parameter of an indexer (its name, type and default); null for a property.</summary>
    public ConstantSymbol Initializer => parameter;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new PropertySymbol(Modifiers, type, name, Documentation, (IIndexedList<AttributeSymbol>)Attributes, access, getter, setter, parameter);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Type", type);
        errors.Set("Parameter", parameter);
        errors.Set("Getter", getter);
        errors.Set("Setter", setter);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        EmitHeader(writer, settings);
        type.Emit(writer, settings);
        writer.Space(true).Write(name.ToString(), false);
        if (parameter != null)
        {
            writer.Write("[", false);
            parameter.Emit(writer, settings);
            writer.Write("]", false);
        }
        writer.NewLine(1).OpenBrace().Indent(1);
        if (access >= 0)
            EmitAccessor(writer, settings, "get", getter);
        if (access <= 0)
            EmitAccessor(writer, settings, "set", setter);
        writer.Unindent(1).NewLine(1).Close();
    }

    private static void EmitAccessor(CodeWriter writer, ScopedSettings settings, string keyword, Block body)
    {
        writer.BeginLine().Write(keyword, false);
        if (body == null)
            writer.Semicolon(true);
        else
            body.EmitBody(writer, settings);
    }
}
