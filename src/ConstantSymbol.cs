/// <summary>
/// Constant symbol is a named, typed symbol with an optional value.
/// </summary>
internal sealed partial class ConstantSymbol : SymbolNode, PrimitiveType, IKeyedSource, Describable,
    IConverter <TypeSymbol, TypeUsageFlags>, IValueHolder <ResolutionState>, IExpressionFlags, IConverter <Expression, RuleFlags>
{
    private readonly MethodName name;
    private readonly TypeSymbol type;
    /// <summary>
    /// Exposes the declared type as this symbol's key.
    /// </summary>
    TypeSymbol IKeyedSource.Key => type;
    /// <summary>
    /// Holds the state passed to Attach; while it is still the default value, State asks the parent
    /// instead.
    /// </summary>
    private ResolutionState state;
    ResolutionState IValueHolder<ResolutionState>.Value => State;
    private readonly Expression value;

    public MethodName Name
    {
        get
        {
            return name;
        }
    }

    public TypeSymbol Type
    {
        get
        {
            return type;
        }
    }

    /// <summary>
    /// Returns the state from Attach if it is not the default; otherwise asks the parent, if it is
    /// an IDescriptorSource, through GetFlags(this); with no such parent it returns the default.
    /// </summary>
    public ResolutionState State
    {
        get
        {
            if (state != default(ResolutionState))
            {
                return state;
            }

            IDescriptorSource source;

            if ((source = Parent as IDescriptorSource) == null)
            {
                return default(ResolutionState);
            }

            return source.GetFlags (this);
        }
    }

    [Indexed]
    public Expression Value2
    {
        get
        {
            return value;
        }
    }

    public ConstantSymbol(MethodName name, TypeSymbol type, Expression value = null)
    {
        this.name = name;
        // Both the type and the optional value are re-parented onto this symbol; SubstituteIn
        // passes a null value through, so a missing value stays null.
        this.type = SymbolFinder <TypeSymbol>.SubstituteIn (type, this);
        this.value = SymbolFinder <Expression>.SubstituteIn (value, this);
    }

    public override void Accept (IVisitor visitor, object data = null)
    {
        visitor.Visit (this, data);
    }

    /// <summary>
    /// The state is stored before attaching, so State answers from it instead of from the new
    /// parent.
    /// </summary>
    public SymbolNode Attach (SymbolNode parent, ResolutionState resolutionState)
    {
        state = resolutionState;
        return AttachTo (parent);
    }

    /// <summary>
    /// The constructor re-parents the shared type and value onto the clone; the attach state is not
    /// copied, so the clone's State comes from its parent.
    /// </summary>
    public override SymbolNode Clone()
    {
        return new ConstantSymbol (name, type, value);
    }

    /// <summary>
    /// With no value this returns the same instance; otherwise it builds a new symbol, so the type
    /// is re-parented onto that copy.
    /// </summary>
    public ConstantSymbol StripValue()
    {
        if (value == null)
        {
            return this;
        }

        return new ConstantSymbol (name, type, null);
    }

    /// <summary>
    /// Only the expression this symbol holds as its value is marked ConstantValue; any other
    /// expression gets no flags.
    /// </summary>
    public RuleFlags GetFlags (Expression expression)
    {
        if (expression == value)
        {
            return RuleFlags.ConstantValue;
        }

        return default(RuleFlags);
    }

    /// <summary>
    /// Only the declared type is marked DeclaredType.
    /// </summary>
    public TypeUsageFlags GetFlags (TypeSymbol typeSymbol)
    {
        if (typeSymbol == type)
        {
            return TypeUsageFlags.DeclaredType;
        }

        return default(TypeUsageFlags);
    }

    public override void ApplyRules (ErrorCollector errors)
    {
        // Base rules run first, then Type and Value are each required under their own names.
        base.ApplyRules (errors);
        errors.Require ("Type", type);
        errors.Require ("Value", value);
    }

    protected override bool IsTrivial()
    {
        return ExpressionHelper.AreTrivial (type, value, null);
    }
}
