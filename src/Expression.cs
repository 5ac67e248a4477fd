/// <summary>
/// Represents a general <c>EXPR</c> in the CX syntax tree.
/// </summary>
/// <seealso cref="RuleFlags"/>
internal abstract class Expression : SymbolNode, IValueHolder<RuleFlags>, IRootProvider
{
    private TypeSymbol resultType;

    private RuleFlags role;
    RuleFlags IValueHolder<RuleFlags>.Value => Role;
    SymbolNode IRootProvider.Root => Node;

    /// <summary>
    /// Gets the precedence of this expression. Larger numbers have higher precedence, ensuring the correct order of operations in expressions which do not use parenthesis for grouping.
    /// </summary>
    [Indexed]
    public abstract int Precedence { get; }

    /// <summary>
    /// When overridden in a derived class, computes the type of this expression.
    /// </summary>
    /// <returns>The <see cref="TypeSymbol"/> for this expression, or <c>null</c> if the type cannot be inferred.</returns>
    protected abstract TypeSymbol ComputeResultType();

    /// <summary>
    /// The type for this expression.
    /// </summary>
    /// <returns>The type of this expression. This is <see cref="PredefinedType.Void"/> if the type of the expression
    /// cannot be resolved.</returns>
    public TypeSymbol ResultType
    {
        get
        {
            EnsureComputed();
            // A null computed type is reported as Void. Because of the caching below, a null
            // result is computed again on every read.
            if (resultType == null)
            {
                return PredefinedType.Void;
            }

            return resultType;
        }
    }

    /// <summary>
    /// Gets a value indicating whether or not this expression requires a parenthetical expression in context.
    /// </summary>
    /// <remarks>This value is encapsulated by the code which writes out the source code - no parenthesis are needed in the model.</remarks>
    /// <value><c>true</c> if this expression requires a parenthetical expression in context; otherwise, <c>false</c>.</value>
    public bool NeedsParentheses
    {
        get
        {
            int density;
            switch (Role)
            {
            case RuleFlags.BinaryLeft:
            case RuleFlags.InvocationTarget:
            case RuleFlags.CastOperand:
            case RuleFlags.Conditional:
            case RuleFlags.IndexTarget:
            case RuleFlags.MemberTarget:
            case RuleFlags.UnaryOperand:
                // For these roles the child must bind at least as tightly as its parent, or the
                // parent's precedence forces parentheses.
                density = ((Expression)Parent).Precedence;
                break;

            // The right operand of an operator that IsLeftAssociative reports as false gets one
            // extra level. For Add (11), a right child with precedence 11 then needs parentheses,
            // as in a - (b - c).
            case RuleFlags.BinaryRight:
                {
                    BinaryExpression binary = (BinaryExpression)Parent;
                    density = binary.Precedence;
                    if (!binary.IsLeftAssociative)
                    {
                        density++;
                    }
                    break;
                }

            default:
                return false;
            }

            // This must agree with WriteOperand, which applies the same comparison when the source
            // is written.
            return density > Precedence;
        }
    }

    public virtual SymbolNode Node
    {
        get
        {
            return ResultType.FindImplementation(this);
        }
    }

    public RuleFlags Role
    {
        get
        {
            // A role set by Attach takes priority. Otherwise the role is asked of the parent each
            // time, which only works if the parent implements IExpressionFlags.
            if (role != RuleFlags.None)
            {
                return role;
            }

            {
                IExpressionFlags element = Parent as IExpressionFlags;
                if (element != null)
                {
                    return element.GetFlags(this);
                }
                else
                {
                    return RuleFlags.None;
                }
            }
        }
    }

    /// <summary>
    /// Creates a <see cref="Expression"/> instance based on the specified source code.
    /// </summary>
    /// <param name="source">The source code for the expression.</param>
    /// <returns>A <see cref="Expression"/> instance.</returns>
    [Factory]
    public static Expression Parse(string source)
    {
        // The text is parsed with the grammar's "expr" rule. The cast fails if that rule yields
        // anything other than an Expression.
        return (Expression)ParserExtensions.ParseToObject(CodeUnit.Grammar.GetInstance().GetRule("expr"), source);
    }

    public SymbolNode Attach(SymbolNode parent, RuleFlags newRole)
    {
        // The role is stored before attaching, so Role is already correct while AttachTo runs.
        role = newRole;
        return AttachTo(parent);
    }

    /// <summary>
    /// Writes this expression, enclosed in parentheses when the parent's precedence is higher.
    /// </summary>
    /// <param name="writer">The output destination.</param>
    /// <param name="settings">Conversion options, or <c>null</c> to use the default conversion options.</param>
    /// <param name="parentPrecedence">The parent expression's precedence value.</param>
    public void WriteOperand(CodeWriter writer, ScopedSettings settings, int parentPrecedence)
    {
        // Parentheses are added only when the parent binds strictly tighter. Equal precedence
        // writes the operand bare, for example a + b inside c + d.
        bool parens = parentPrecedence > Precedence;
        if (parens)
        {
            // (expr)
            writer.OpenParen();
        }

        Emit(writer, settings);

        if (parens)
        {
            // (expr)
            writer.Close();
        }
    }

    /// <summary>
    /// Gets the type of the specified AST element.
    /// </summary>
    /// <param name="node">The AST element to get the type of.</param>
    /// <returns>The <see cref="TypeSymbol"/> instance for the specified element, or <c>null</c>.</returns>
    [HotPath]
    protected static TypeSymbol ResolveType(SymbolNode node)
    {
        if (node == null)
        {
            return null;
        }

        IKeyedSource haveType;
        SymbolModifier haveVariable;

        // A SymbolModifier is checked before IKeyedSource, so a node that is both is typed through
        // GetSymbolType.
        if ((haveVariable = node as SymbolModifier) != null)
        {
            return haveVariable.GetSymbolType();
        }
        else if ((haveType = node as IKeyedSource) != null)
        {
            return haveType.Key;
        }

        ParameterSymbol haveResolved = node as ParameterSymbol;
        if (haveResolved != null)
        {
            // A ParameterSymbol contributes a type only through its alias. Without one the result
            // is null.
            if ((haveVariable = haveResolved.AsAlias) != null)
            {
                return haveVariable.GetSymbolType();
            }
        }

        return null;
    }

    /// <summary>
    /// Caches the result of <see cref="ComputeResultType()"/>.
    /// </summary>
    protected override void EnsureComputed()
    {
        // The cache only holds non-null results, so an expression that does not resolve is
        // recomputed on every access.
        if (resultType == null)
        {
            resultType = ComputeResultType();
        }
    }
}
