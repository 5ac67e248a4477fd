/// <summary>
/// Wraps a single Literal and writes it unchanged, with precedence 14. ComputeResultType treats
/// three LiteralValues entries specially: Null gives PredefinedType.Unknown, Value takes the type
/// of the SymbolModifier in AsAlias, and This takes the ThisType of the ClassSymbol in AsAlias.
/// Every other literal reports its own Kind.
/// </summary>
internal sealed class LiteralExpression : Expression
{
    private Literal literal;

    public Literal Literal
    {
        get
        {
            return literal;
        }
    }

    public override int Precedence
    {
        get
        {
            return 14;
        }
    }

    public LiteralExpression(Literal value)
    {
        literal = SymbolFinder<Literal>.SubstituteIn(value, this);
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new LiteralExpression(literal);
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.AtMember("Literal", literal);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        literal.Emit(writer, settings);
    }

    protected override TypeSymbol ComputeResultType()
    {
        if (literal == LiteralValues.Null)
        {
            return PredefinedType.Unknown;
        }
        else if (literal == LiteralValues.Value)
        {
            SymbolModifier haveVariable = AsAlias;
            if (haveVariable != null)
            {
                return haveVariable.GetSymbolType();
            }

            // With no alias the type is null, so ResultType reports Void and the lookup is
            // repeated on each later read.
            return null;
        }
        else if (literal == LiteralValues.This)
        {
            ClassSymbol functionParam = AsAlias as ClassSymbol;
            if (functionParam != null)
            {
                return functionParam.ThisType;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return literal.Kind;
        }
    }

    protected override bool IsPure()
    {
        return ExpressionHelper.AllPure(literal);
    }
}
