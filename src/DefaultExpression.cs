/// <summary>
/// Represents default(Type): Emit writes the keyword and then the type in parentheses.
/// ComputeResultType and IKeyedSource.Key both give that type, so Expression.ResolveType returns it
/// for this node. The type child is tagged DefaultType for type-usage checks, and purity depends
/// only on that type.
/// </summary>
internal sealed class DefaultExpression : Expression, IKeyedSource, Describable, IConverter<TypeSymbol, TypeUsageFlags>
{
    private readonly TypeSymbol type;
    TypeSymbol IKeyedSource.Key => type;

    public override int Precedence
    {
        get
        {
            return 14;
        }
    }

    public TypeSymbol Type
    {
        get
        {
            return type;
        }
    }

    public DefaultExpression(TypeSymbol valueType)
    {
        type = SymbolFinder<TypeSymbol>.SubstituteIn(valueType, this);
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new DefaultExpression(type);
    }

    public TypeUsageFlags GetFlags(TypeSymbol child)
    {
        if (child == type)
        {
            return TypeUsageFlags.DefaultType;
        }

        return TypeUsageFlags.None;
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.AtMember("Type", type);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write("default", false)
            .OpenParen();

        // The type is emitted directly inside the parentheses, with no precedence check.
        type.Emit(writer, settings);

        writer.Close();
    }

    protected override TypeSymbol ComputeResultType()
    {
        return type;
    }

    protected override bool IsPure()
    {
        return ExpressionHelper.AllPure(type);
    }
}
