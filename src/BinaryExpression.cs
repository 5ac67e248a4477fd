/// <summary>
/// Models an infix operator applied to two operands and writes it back as source text, using
/// numeric precedence to decide where parentheses go. The constructor adopts both operands and sets
/// the node's span to the union of the operand spans. Emit writes the left operand at the
/// operator's precedence. It writes the right operand one level higher whenever IsLeftAssociative
/// is false, so Expression.WriteOperand wraps a right operand of equal precedence. GetFlags tags
/// each child as BinaryLeft or BinaryRight, which Expression.NeedsParentheses uses for the same
/// test. ComputeResultType derives the type from the operator and the operand types.
/// </summary>
internal sealed class BinaryExpression : Expression, IExpressionFlags, IConverter<Expression, RuleFlags>
{
    private readonly Expression left;
    private Level op;
    private readonly Expression right;

    [Indexed]
    public bool IsLeftAssociative
    {
        get
        {
            // True only for the assignment operators; Add, Subtract and every other operator
            // report false. With a = b = c, the right side is also at precedence 1, and 1 is not
            // greater than 1, so it is written without parentheses.
            Level localOp = op;
            switch (localOp)
            {
            case Level.Assign:
            case Level.AddAssign:
            case Level.DivideAssign:
            case Level.AndAssign:
            case Level.OrAssign:
            case Level.XorAssign:
            case Level.ModuloAssign:
            case Level.MultiplyAssign:
            case Level.ShiftLeftAssign:
            case Level.ShiftRightAssign:
            case Level.SubtractAssign:
                return true;

            default:
                return false;
            }
        }
    }

    [Indexed]
    public Expression Left
    {
        get
        {
            return left;
        }
    }

    public Level Operator
    {
        get
        {
            return op;
        }
    }

    public override int Precedence
    {
        get
        {
            // Higher numbers bind tighter: multiplicative 12, additive 11, shifts 10, relational
            // with as and is 9, equality 8, then &, ^ and | at 7, 6 and 5, && at 4, || at 3, and
            // assignments at 1. As the left operand of *, a + b (11 < 12) is written as (a + b) *
            // c, while a + b * c needs none.
            switch (op)
            {
            case Level.Assign:
            case Level.AddAssign:
            case Level.DivideAssign:
            case Level.AndAssign:
            case Level.OrAssign:
            case Level.XorAssign:
            case Level.ModuloAssign:
            case Level.MultiplyAssign:
            case Level.ShiftLeftAssign:
            case Level.ShiftRightAssign:
            case Level.SubtractAssign:
                return 1;

            case Level.Equal:
            case Level.NotEqual:
                return 8;

            case Level.Greater:
            case Level.GreaterOrEqual:
            case Level.Less:
            case Level.LessOrEqual:
            case Level.As:
            case Level.Is:
                return 9;

            case Level.LogicalAnd:
                return 4;

            case Level.LogicalOr:
                return 3;

            case Level.BitwiseAnd:
                return 7;

            case Level.BitwiseOr:
                return 5;

            case Level.BitwiseXor:
                return 6;

            case Level.Add:
            case Level.Subtract:
                return 11;

            case Level.Divide:
            case Level.Modulo:
            case Level.Multiply:
                return 12;

            case Level.ShiftLeft:
            case Level.ShiftRight:
                return 10;

            default:
                // An operator outside these cases is passed to TinmanException.ReportUnknownItem;
                // if that call returns, precedence 0 is used.
                TinmanException.ReportUnknownItem("CxExpressionBinary.Precedence", "CxBinary", (int)op);
                return 0;
            }
        }
    }

    [Indexed]
    public Expression Right
    {
        get
        {
            return right;
        }
    }

    public BinaryExpression(Expression leftOperand, Level binaryOperator, Expression rightOperand)
    {
        left = SymbolFinder<Expression>.SubstituteIn(leftOperand, this);
        op = binaryOperator;
        right = SymbolFinder<Expression>.SubstituteIn(rightOperand, this);
        // Both operands must be non-null, because their Span is read to build this node's span.
        base.SetSpan(leftOperand.Span.Union(rightOperand.Span));
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        // Clone rebuilds from the current operands and operator, and the constructor adopts the
        // operands again through SubstituteIn.
        return new BinaryExpression(left, op, right);
    }

    public RuleFlags GetFlags(Expression child)
    {
        if (child == left)
        {
            return RuleFlags.BinaryLeft;
        }

        if (child == right)
        {
            return RuleFlags.BinaryRight;
        }

        return RuleFlags.None;
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.AtMember("Left", left);
        errors.AtMember("Right", right);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        // The left operand is wrapped only when it binds more loosely than this operator.
        left.WriteOperand(writer, settings, Precedence);
        writer.Space(true);

        switch (op)
        {
        case Level.Assign:
            writer.Write("=", false);
            break;

        case Level.AddAssign:
            writer.Write("+=", false);
            break;

        case Level.DivideAssign:
            writer.Write("/=", false);
            break;

        case Level.AndAssign:
            writer.Write("&=", false);
            break;

        case Level.OrAssign:
            writer.Write("|=", false);
            break;

        case Level.XorAssign:
            writer.Write("^=", false);
            break;

        case Level.ModuloAssign:
            writer.Write("%=", false);
            break;

        case Level.MultiplyAssign:
            writer.Write("*=", false);
            break;

        case Level.ShiftLeftAssign:
            writer.Write("<<=", false);
            break;

        case Level.ShiftRightAssign:
            writer.Write(">>=", false);
            break;

        case Level.SubtractAssign:
            writer.Write("-=", false);
            break;

        case Level.Equal:
            writer.Write("==", false);
            break;

        case Level.Greater:
            writer.Write(">", false);
            break;

        case Level.GreaterOrEqual:
            writer.Write(">=", false);
            break;

        case Level.Less:
            writer.Write("<", false);
            break;

        case Level.LessOrEqual:
            writer.Write("<=", false);
            break;

        case Level.NotEqual:
            writer.Write("!=", false);
            break;

        case Level.LogicalAnd:
            writer.Write("&&", false);
            break;

        case Level.LogicalOr:
            writer.Write("||", false);
            break;

        case Level.BitwiseAnd:
            writer.Write("&", false);
            break;

        case Level.BitwiseOr:
            writer.Write("|", false);
            break;

        case Level.BitwiseXor:
            writer.Write("^", false);
            break;

        case Level.As:
            writer.Write("as", false);
            break;

        case Level.Is:
            writer.Write("is", false);
            break;

        case Level.Add:
            writer.Write("+", false);
            break;

        case Level.Divide:
            writer.Write("/", false);
            break;

        case Level.Modulo:
            writer.Write("%", false);
            break;

        case Level.Multiply:
            writer.Write("*", false);
            break;

        case Level.ShiftLeft:
            writer.Write("<<", false);
            break;

        case Level.ShiftRight:
            writer.Write(">>", false);
            break;

        case Level.Subtract:
            writer.Write("-", false);
            break;

        // An unknown operator is reported and no operator text is written between the two
        // operands.
        default:
            TinmanException.ReportUnknownItem("CxExpressionBinary.WriteSourceCode", "CxBinary", (int)op);
            break;
        }

        writer.Space(true);

        // For a - (b - c), density is 11 + 1 = 12, which exceeds the inner Subtract's 11, so the
        // parentheses are kept. For assignments nothing is added.
        int density = Precedence + (!IsLeftAssociative ? 1 : 0);
        right.WriteOperand(writer, settings, density);
    }

    protected override TypeSymbol ComputeResultType()
    {
        Level local_op = op;
        // Assignments and shifts take the left operand's type; comparisons, &&, || and is give
        // bool; as takes the right operand's ResultType.
        switch (local_op)
        {
        case Level.Assign:
        case Level.AddAssign:
        case Level.DivideAssign:
        case Level.AndAssign:
        case Level.OrAssign:
        case Level.XorAssign:
        case Level.ModuloAssign:
        case Level.MultiplyAssign:
        case Level.ShiftLeftAssign:
        case Level.ShiftRightAssign:
        case Level.SubtractAssign:
        case Level.ShiftLeft:
        case Level.ShiftRight:
            return left.ResultType;

        case Level.Equal:
        case Level.Greater:
        case Level.GreaterOrEqual:
        case Level.Less:
        case Level.LessOrEqual:
        case Level.NotEqual:
        case Level.LogicalAnd:
        case Level.LogicalOr:
        case Level.Is:
            return PredefinedType.Bool;

        case Level.As:
            return right.ResultType;

        case Level.Add:
        case Level.Divide:
        case Level.Modulo:
        case Level.Multiply:
        case Level.Subtract:
            {
                TypeSymbol leftType = left.ResultType;
                TypeSymbol rightType = right.ResultType;
                // Identical types are returned as they are, and an addition with a string operand
                // gives string. Otherwise the widest of double, float and long wins, and everything
                // else falls back to int, so byte + short gives int.
                if (leftType.IsExactly(rightType))
                {
                    return leftType;
                }

                // The string test comes before the numeric ladder, so "x" + 1.0 gives string
                // rather than double. Within the ladder the order decides mixed cases, so float +
                // long gives float because the float test runs first.
                if (local_op == Level.Add && (leftType == PredefinedType.String || rightType == PredefinedType.String))
                {
                    return PredefinedType.String;
                }

                if (leftType == PredefinedType.Double || rightType == PredefinedType.Double)
                {
                    return PredefinedType.Double;
                }
                else if (leftType == PredefinedType.Float || rightType == PredefinedType.Float)
                {
                    return PredefinedType.Float;
                }
                else if (leftType == PredefinedType.Long || rightType == PredefinedType.Long)
                {
                    return PredefinedType.Long;
                }

                return PredefinedType.Int;
            }

        case Level.BitwiseAnd:
        case Level.BitwiseOr:
        case Level.BitwiseXor:
            {
                TypeSymbol leftType = left.ResultType;
                TypeSymbol rightType = right.ResultType;
                // For &, | and ^, operands that IsExactly matches keep their shared type, any long
                // operand gives long, and everything else gives int, so int & short gives int.
                if (leftType.IsExactly(rightType))
                {
                    return leftType;
                }

                if (leftType == PredefinedType.Long || rightType == PredefinedType.Long)
                {
                    return PredefinedType.Long;
                }

                return PredefinedType.Int;
            }

        default:
            // A null result makes ResultType report Void. EnsureComputed only caches non-null
            // results, so this switch runs again on every ResultType read.
            return null;
        }
    }

    protected override bool IsPure()
    {
        return ExpressionHelper.AllPure(left, right, null);
    }
}
