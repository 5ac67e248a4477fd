/// <summary>An attribute of a Cx declaration: its type and arguments, as in "Obsolete("use X")".</summary>
internal sealed partial class AttributeSymbol : SymbolNode
{
    private readonly ValueTypeNode attributeType;
    private readonly IIndexedList<Expression> arguments;

    public AttributeSymbol(ValueTypeNode attributeType, IIndexedList<Expression> arguments)
    {
        this.attributeType = SymbolFinder<ValueTypeNode>.SubstituteIn(attributeType, this);
        this.arguments = SymbolFinder<Expression>.SubstituteAll(arguments, this);
    }

    /// <summary>The attribute's type as written; its lookup also tries the name with the Attribute suffix.</summary>
    public ValueTypeNode AttributeType => attributeType;

    public QualifiedName Name => attributeType.Name;

    public IReadOnlyList<Expression> Arguments => arguments;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new AttributeSymbol(attributeType, arguments);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("AttributeType", attributeType);
        errors.Set("Arguments", null);
        for (int i = 0; i < arguments.Length; i++)
            errors.Set(i, arguments.GetAt(i));
        errors.Unset();
    }

    /// <summary>The type, then the arguments in parentheses when there are any.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        attributeType.Emit(writer, settings);
        if (arguments.Length == 0)
            return;
        writer.OpenParen();
        for (int i = 0; i < arguments.Length; i++)
        {
            if (i > 0)
                writer.Comma(true).Space(true);
            arguments.GetAt(i).Emit(writer, settings);
        }
        writer.Close();
    }
}
