internal sealed partial class NamedCallExpression : Expression, PrimitiveType, IBufferedSource, Describable, IConverter<TypeSymbol, TypeUsageFlags>
{
    private MethodName symbolName;

    [ExpressionAttribute]
    private SymbolNode node;

    /// <summary>
    /// These are the type arguments, written as &lt;A, B&gt; after the name when there are any.
    /// </summary>
    private readonly IIndexedList<TypeSymbol> arguments;
    IReadOnlyList<TypeSymbol> IBufferedSource.Buffer => arguments;

    public MethodName SymbolName
    {
        get
        {
            return symbolName;
        }
    }

    public override int Precedence
    {
        get
        {
            return 14;
        }
    }

    public override SymbolNode Node
    {
        get
        {
            return node;
        }
    }

    public IReadOnlyList<TypeSymbol> Arguments
    {
        get
        {
            return arguments;
        }
    }

    public NamedCallExpression(MethodName name, ISequence<TypeSymbol> typeArguments = null)
    {
        symbolName = name;
        arguments = SymbolFinder<TypeSymbol>.SubstituteAll(typeArguments, this);
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new NamedCallExpression(symbolName, arguments);
    }

    public TypeUsageFlags GetFlags(TypeSymbol child)
    {
        // Any type in the argument list is tagged TypeArgument; anything else gets None.
        if (arguments.Contains(child))
        {
            return TypeUsageFlags.TypeArgument;
        }

        return TypeUsageFlags.None;
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.AtMember("Arguments", null);
        for (int i = 0; i < arguments.Length; i++)
        {
            errors.AtItem(i, arguments.GetAt(i));
        }

        errors.EndItems();
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.BeginGroup(true);
        writer.Write(SymbolName.DisplayText, false);
        // Angle brackets are written only when type arguments exist, so the output is either Foo
        // or Foo<int, string>.
        if (arguments.Length > 0)
        {
            writer.OpenAngle();
            for (int i = 0; i < arguments.Length; i++)
            {
                if (i > 0)
                {
                    writer.Comma(true)
                        .Space(true);
                }

                arguments.GetAt(i).Emit(writer, settings);
            }

            writer.Close();
        }

        writer.EndGroup();
    }

    protected override TypeSymbol ComputeResultType()
    {
        // ResolveType(null) returns null, so a member name whose node has been cleared has no type
        // of its own and ResultType reports Void.
        return ResolveType(Node);
    }

    protected override bool IsPure()
    {
        bool result = ChildrenCheck<TypeSymbol>.AllPure(arguments);
        // As the name part of a MemberAccessExpression, this node does not resolve itself. Its
        // node is cleared, and MemberAccessExpression.IsPure resolves the member and stores it on
        // the access node instead.
        if (Role == RuleFlags.MemberName)
        {
            node = null;
            return result;
        }

        // Otherwise the name and type arguments are looked up in scope from this node. A miss
        // leaves node null and returns false, even if the type arguments were pure.
        if ((node = SymbolLookup.LookupInScope(symbolName, arguments, this)) != null)
        {
            return result;
        }

        return false;
    }
}
