/// <summary>
/// Represents an operation on two operand expressions, with the operator kind held in a Stage
/// value. The same operator switch appears in four places. Precedence ranks the operator for source
/// output, ComputeResultType picks a result type from the operand types, EvaluateCore evaluates
/// both operands and combines the values, and WriteSourceCore prints the operator symbol. When
/// either operand has a set type, &amp;, |, ^ and - go through the CombineSets helpers, which build
/// an intersection, union, symmetric difference or difference in the target's element list.
/// </summary>
internal sealed class ConfigBinaryExpression : ConfigExpression
{
    private readonly ConfigExpression left;
    private readonly Stage operation;
    private readonly ConfigExpression right;
    /// <summary>
    /// Constant only when both operands are, which lets ConfigExpression.ResultType cache this
    /// node's type.
    /// </summary>
    public override bool IsConstant => this.left.IsConstant && this.right.IsConstant;

    public override int Precedence
    {
        get
        {
            // Higher numbers bind tighter, from 2 for || up to 12 for power and root. WriteTo
            // parenthesizes a child whose number is below its parent's; e.g. (a + b) * c keeps its
            // parentheses because 11 > 10.
            switch (this.operation)
            {
                case Stage.LogicalOr:
                    return 2;
                case Stage.LogicalAnd:
                    return 3;
                case Stage.Or:
                    return 4;
                case Stage.XOr:
                    return 5;
                case Stage.And:
                    return 6;
                case Stage.Equals:
                case Stage.NotEquals:
                    return 7;
                case Stage.GreaterThan:
                case Stage.GreaterThanOrEqual:
                case Stage.LessThan:
                case Stage.LessThanOrEqual:
                    return 8;
                case Stage.LeftShift:
                case Stage.RightShift:
                    return 9;
                case Stage.Add:
                case Stage.Subtract:
                    return 10;
                case Stage.Multiply:
                case Stage.Divide:
                case Stage.Remainder:
                    return 11;
                case Stage.Power:
                case Stage.Root:
                    return 12;
                default:
                    // An unrecognized operator is reported and ranked 0.
                    TinmanException.ReportUnknownItem("ConfigExpression_Binary.Precedence", "ConfigExpression_BinaryOp", (int)this.operation);
                    return 0;
            }
        }
    }

    public override void CollectNodes(Point point, IMatchTest<ConfigNode> nodes)
    {
        base.CollectNodes(point, nodes);
        this.left.CollectNodes(point, nodes);
        this.right.CollectNodes(point, nodes);
    }

    public override void Validate(ErrorCollector errors)
    {
        // Both operands are validated first, so their errors are reported even when this node's
        // own type is unknown.
        this.left.Validate(errors);
        this.right.Validate(errors);
        ConfigType resultType = base.ResultType;
        if (resultType.IsReadOnly)
        {
            // With an unknown result type there is nothing to check the operands against.
            return;
        }
        // Each operand must be convertible to the computed result type. The two operands are
        // checked separately, so both can be reported.
        if (!this.left.ResultType.IsConvertibleTo(resultType, false))
        {
            errors.Report(CompileErrors.InvalidValue(this.left, this.left.ResultType, resultType));
        }
        if (!this.right.ResultType.IsConvertibleTo(resultType, false))
        {
            errors.Report(CompileErrors.InvalidValue(this.right, this.right.ResultType, resultType));
        }
    }

    protected override ConfigType ComputeResultType
    {
        get
        {
            ConfigType leftType = this.left.ResultType;
            ConfigType rightType = this.right.ResultType;
            // Any unknown operand type makes the whole result unknown rather than a guess.
            if (leftType.IsReadOnly || rightType.IsReadOnly)
            {
                return ConfigType.UnknownType;
            }
            switch (this.operation)
            {
                case Stage.Add:
                    // For +, a composite operand wins (left before right), then a path operand
                    // makes a path, then a string operand makes a string. Only operands that are
                    // neither composite, path nor string give a number; e.g. string + number is a
                    // string.
                    if (leftType.IsComposite)
                    {
                        return leftType;
                    }
                    if (rightType.IsComposite)
                    {
                        return rightType;
                    }
                    if (!leftType.IsPath && !rightType.IsPath)
                    {
                        if (!leftType.IsString && !rightType.IsString)
                        {
                            return ConfigType.NumberType;
                        }
                        return ConfigType.StringType;
                    }
                    return ConfigType.PathType;
                case Stage.Multiply:
                case Stage.Remainder:
                case Stage.Power:
                case Stage.Root:
                case Stage.LeftShift:
                case Stage.RightShift:
                case Stage.Divide:
                    return ConfigType.NumberType;
                case Stage.Subtract:
                    // For -, a set type on either side keeps that set type. Otherwise only the
                    // left operand decides between path and number.
                    if (ConfigContextExtensions.IsSetType(leftType))
                    {
                        return leftType;
                    }
                    if (ConfigContextExtensions.IsSetType(rightType))
                    {
                        return rightType;
                    }
                    if (!leftType.IsPath)
                    {
                        return ConfigType.NumberType;
                    }
                    return ConfigType.PathType;
                case Stage.And:
                case Stage.Or:
                case Stage.XOr:
                    if (ConfigContextExtensions.IsSetType(leftType))
                    {
                        return leftType;
                    }
                    if (ConfigContextExtensions.IsSetType(rightType))
                    {
                        return rightType;
                    }
                    // Bitwise operators give a number only when an operand's type is the
                    // NumberType instance itself, compared by reference. Otherwise the result is
                    // boolean.
                    if ((object)leftType != (object)ConfigType.NumberType && (object)rightType != (object)ConfigType.NumberType)
                    {
                        return ConfigType.BoolType;
                    }
                    return ConfigType.NumberType;
                case Stage.LessThan:
                case Stage.LessThanOrEqual:
                case Stage.GreaterThan:
                case Stage.GreaterThanOrEqual:
                case Stage.Equals:
                case Stage.NotEquals:
                case Stage.LogicalAnd:
                case Stage.LogicalOr:
                    return ConfigType.BoolType;
                default:
                    TinmanException.ReportUnknownItem("ConfigExpression_Binary.DoExpressionType", "ConfigExpression_BinaryOp", (int)this.operation);
                    // An unknown operator is reported, and null is returned as its type.
                    return null;
            }
        }
    }

    protected override ConfigValue EvaluateCore(IStringNode scope, ConfigValue target)
    {
        // A null target means no value is wanted, so neither operand is evaluated.
        if (target == null)
        {
            return ConfigValue.EmptyValue;
        }
        // Both operands are evaluated into their own new values before the operator is applied, so
        // || and && do not skip the right side.
        ConfigValue leftValue = this.left.Evaluate(scope, null);
        ConfigValue rightValue = this.right.Evaluate(scope, null);
        switch (this.operation)
        {
            case Stage.Add:
                // Two paths are joined with FilePath.Combine.
                if (leftValue.ValueType.IsPath && rightValue.ValueType.IsPath)
                {
                    target.AsPath = FilePath.Combine(leftValue.AsPath, rightValue.AsPath);
                }
                else if (leftValue.ValueType.IsPath || rightValue.ValueType.IsPath)
                {
                    // With exactly one path operand, a null or empty side yields the other side as
                    // a path.
                    if (leftValue.IsNull || StringUtil.IsNullOrEmpty(leftValue.AsString))
                    {
                        target.AsPath = rightValue.AsPath;
                    }
                    else if (rightValue.IsNull || StringUtil.IsNullOrEmpty(rightValue.AsString))
                    {
                        target.AsPath = leftValue.AsPath;
                    }
                    else
                    {
                        FilePath leftPath = leftValue.AsPath;
                        FilePath rightPath = rightValue.AsPath;
                        // Otherwise the right value is appended as a path segment. The exception
                        // is when the left path is not a file, the right path is not absolute and
                        // the right string passes FilePath.IsExtension; then WithExtension uses
                        // that string as the path's extension.
                        if (leftPath.IsFile || rightPath.IsAbsolute || !(FilePath.IsExtension(rightValue.AsString)))
                        {
                            target.AsPath = leftPath.Append(rightValue.AsPath);
                        }
                        else
                        {
                            target.AsPath = leftPath.WithExtension(rightValue.AsString);
                        }
                    }
                }
                else if (leftValue.ValueType.IsComposite || rightValue.ValueType.IsComposite)
                {
                    // For concatenation the target is reset to a new instance. A composite operand
                    // contributes all its elements in order, and a scalar operand contributes
                    // itself as one element; e.g. [1, 2] + 3 gives [1, 2, 3].
                    target.NewInstance();
                    if (leftValue.ValueType.IsComposite)
                    {
                        ConfigList leftElements = leftValue.Elements;
                        for (int i = 0; i < leftElements.Count; i++)
                        {
                            target.Elements.AddNew().CopyFrom(leftElements.GetAt(i));
                        }
                    }
                    else
                    {
                        target.Elements.AddNew().CopyFrom(leftValue);
                    }
                    if (rightValue.ValueType.IsComposite)
                    {
                        ConfigList rightElements = rightValue.Elements;
                        for (int j = 0; j < rightElements.Count; j++)
                        {
                            target.Elements.AddNew().CopyFrom(rightElements.GetAt(j));
                        }
                    }
                    else
                    {
                        target.Elements.AddNew().CopyFrom(rightValue);
                    }
                }
                else if (leftValue.ValueType.IsString || rightValue.ValueType.IsString)
                {
                    // Any string operand turns + into concatenation of both values' string forms.
                    target.AsString = TextBuilder.Concat(leftValue.AsString, rightValue.AsString);
                }
                else
                {
                    target.AsNumber = leftValue.AsNumber + rightValue.AsNumber;
                }
                break;
            case Stage.Subtract:
                if (ConfigContextExtensions.IsSetType(leftValue.ValueType) || ConfigContextExtensions.IsSetType(rightValue.ValueType))
                {
                    // Mode 3 is set difference: the left elements not found in the right.
                    ConfigBinaryExpression.CombineSets(leftValue, rightValue, target, 3);
                }
                else if (leftValue.ValueType.IsPath)
                {
                    string suffix = rightValue.AsString;
                    // A path minus a string passes the string's first character, or '.' when the
                    // string is empty, to TrimAfter. A null left path leaves a null path in the
                    // target.
                    target.AsPath = leftValue.AsPath?.TrimAfter(((suffix.Length > 0) ? suffix[0] : '.'));
                }
                else
                {
                    target.AsNumber = leftValue.AsNumber - rightValue.AsNumber;
                }
                break;
            case Stage.Multiply:
                target.AsNumber = leftValue.AsNumber * rightValue.AsNumber;
                break;
            case Stage.Divide:
                target.AsNumber = leftValue.AsNumber / rightValue.AsNumber;
                break;
            case Stage.Remainder:
                target.AsNumber = MathUtil.Mod(leftValue.AsNumber, rightValue.AsNumber);
                break;
            case Stage.LogicalAnd:
                target.AsBool = (leftValue.AsBool && rightValue.AsBool);
                break;
            case Stage.LogicalOr:
                target.AsBool = (leftValue.AsBool || rightValue.AsBool);
                break;
            case Stage.Equals:
                // Equality is delegated to ConfigValue.Equals on the two evaluated values.
                target.AsBool = leftValue.Equals(rightValue);
                break;
            case Stage.NotEquals:
                target.AsBool = !(leftValue.Equals(rightValue));
                break;
            case Stage.GreaterThan:
                // All ordering comparisons read both sides as numbers, whatever their declared
                // types.
                target.AsBool = (leftValue.AsNumber > rightValue.AsNumber);
                break;
            case Stage.GreaterThanOrEqual:
                target.AsBool = (leftValue.AsNumber >= rightValue.AsNumber);
                break;
            case Stage.LessThan:
                target.AsBool = (leftValue.AsNumber < rightValue.AsNumber);
                break;
            case Stage.LessThanOrEqual:
                target.AsBool = (leftValue.AsNumber <= rightValue.AsNumber);
                break;
            case Stage.And:
                if (ConfigContextExtensions.IsSetType(leftValue.ValueType) || ConfigContextExtensions.IsSetType(rightValue.ValueType))
                {
                    // Mode 0 is intersection: the left elements that the right also contains.
                    ConfigBinaryExpression.CombineSets(leftValue, rightValue, target, 0);
                }
                else if (leftValue.ValueType.IsInteger || rightValue.ValueType.IsInteger)
                {
                    // If either side is an integer type, both values are truncated to long and
                    // combined bitwise. Otherwise both are read as booleans and combined with the
                    // non-short-circuit operator.
                    target.AsNumber = ((long)leftValue.AsNumber & (long)rightValue.AsNumber);
                }
                else
                {
                    target.AsBool = (leftValue.AsBool & rightValue.AsBool);
                }
                break;
            case Stage.Or:
                if (ConfigContextExtensions.IsSetType(leftValue.ValueType) || ConfigContextExtensions.IsSetType(rightValue.ValueType))
                {
                    // Mode 1 is union, without duplicates.
                    ConfigBinaryExpression.CombineSets(leftValue, rightValue, target, 1);
                }
                else if (leftValue.ValueType.IsInteger || rightValue.ValueType.IsInteger)
                {
                    target.AsNumber = ((long)leftValue.AsNumber | (long)rightValue.AsNumber);
                }
                else
                {
                    target.AsBool = (leftValue.AsBool | rightValue.AsBool);
                }
                break;
            case Stage.XOr:
                if (ConfigContextExtensions.IsSetType(leftValue.ValueType) || ConfigContextExtensions.IsSetType(rightValue.ValueType))
                {
                    // Mode 2 is symmetric difference.
                    ConfigBinaryExpression.CombineSets(leftValue, rightValue, target, 2);
                }
                else if (leftValue.ValueType.IsInteger || rightValue.ValueType.IsInteger)
                {
                    target.AsNumber = ((long)leftValue.AsNumber ^ (long)rightValue.AsNumber);
                }
                else
                {
                    target.AsBool = (leftValue.AsBool ^ rightValue.AsBool);
                }
                break;
            case Stage.LeftShift:
                // The shift count is cast to int, and by C# rules for long only its low six bits
                // are used, so shifting by 64 leaves the value unchanged.
                target.AsNumber = (long)leftValue.AsNumber << (int)rightValue.AsNumber;
                break;
            case Stage.RightShift:
                target.AsNumber = (long)leftValue.AsNumber >> (int)rightValue.AsNumber;
                break;
            case Stage.Power:
                target.AsNumber = MathUtil.Pow(leftValue.AsNumber, rightValue.AsNumber);
                break;
            case Stage.Root:
                // Root raises to the reciprocal exponent; e.g. a root of 27 by 3 computes Pow(27,
                // 1/3), about 3.
                target.AsNumber = MathUtil.Pow(leftValue.AsNumber, 1.0 / rightValue.AsNumber);
                break;
            default:
                TinmanException.ReportUnknownItem("ConfigExpression_Binary.DoEvaluate", "ConfigExpression_BinaryOp", (int)this.operation);
                // An unknown operator is reported, and null is returned instead of the target.
                return null;
        }
        return target;
    }

    protected override void CollectFunctionCalls(IStringNode scope, IIndexedList<VariableDeclaration> calls)
    {
        this.left.CollectCalls(scope, calls);
        this.right.CollectCalls(scope, calls);
    }
    protected override bool Resolve()
    {
        return ExpressionHelper.Resolve(this.left, this.right, null);
    }

    protected override void WriteSourceCore(CodeWriter writer, ScopedSettings settings)
    {
        // The left operand gets no extra parentheses: at equal precedence WriteTo leaves it bare,
        // which matches left-to-right grouping.
        writer.Write(this.left, settings).Space(true);
        switch (this.operation)
        {
            case Stage.LogicalOr:
                writer.Write("||");
                break;
            case Stage.LogicalAnd:
                writer.Write("&&");
                break;
            case Stage.Or:
                writer.Write("|");
                break;
            case Stage.XOr:
                writer.Write("^");
                break;
            case Stage.And:
                writer.Write("&");
                break;
            case Stage.Equals:
                writer.Write("==");
                break;
            case Stage.NotEquals:
                writer.Write("!=");
                break;
            case Stage.LessThan:
                writer.Write("<");
                break;
            case Stage.LessThanOrEqual:
                writer.Write("<=");
                break;
            case Stage.GreaterThan:
                writer.Write(">");
                break;
            case Stage.GreaterThanOrEqual:
                writer.Write(">=");
                break;
            case Stage.LeftShift:
                writer.Write("<<");
                break;
            case Stage.RightShift:
                writer.Write(">>");
                break;
            case Stage.Add:
                writer.Write("+");
                break;
            case Stage.Subtract:
                writer.Write("-");
                break;
            case Stage.Multiply:
                writer.Write("*");
                break;
            case Stage.Divide:
                writer.Write("/");
                break;
            case Stage.Remainder:
                writer.Write("%");
                break;
            case Stage.Power:
                writer.Write("**");
                break;
            case Stage.Root:
                // Root is written as two backslash characters.
                writer.Write("\\\\");
                break;
            default:
                TinmanException.ReportUnknownItem("ConfigExpression_Binary.DoWriteSourceCode", "ConfigExpression_BinaryOp", (int)this.operation);
                return;
        }
        writer.Space(true);
        bool parenthesize = false;
        // A right operand of equal precedence is parenthesized for operators where regrouping
        // changes the meaning, e.g. a - (b - c). For +, *, &, |, ^, && and || no parentheses are
        // added.
        if (this.Precedence == this.right.Precedence)
        {
            switch (this.operation)
            {
                case Stage.Equals:
                case Stage.NotEquals:
                case Stage.LessThan:
                case Stage.LessThanOrEqual:
                case Stage.GreaterThan:
                case Stage.GreaterThanOrEqual:
                case Stage.LeftShift:
                case Stage.RightShift:
                case Stage.Subtract:
                case Stage.Divide:
                case Stage.Remainder:
                case Stage.Power:
                case Stage.Root:
                    parenthesize = true;
                    break;
            }
        }
        if (parenthesize)
        {
            // WriteTo on the right operand then sees an equal precedence and adds none itself, so
            // the parentheses appear only once.
            writer.OpenParen();
        }
        writer.Write(this.right, settings);
        if (parenthesize)
        {
            writer.Close();
        }
    }

    internal ConfigBinaryExpression(ConfigExpression left, Stage operation, ConfigExpression right)
    {
        this.left = left;
        this.operation = operation;
        this.right = right;
    }

    /// <summary>
    /// Copies each source element into destination when it passes the filter and destination does
    /// not already contain it, so destination never gains duplicates. With keepContained true, only
    /// elements the filter contains are kept; with false, only those it does not contain. Without a
    /// filter, every element is copied.
    /// </summary>
    private static void CombineSets(ConfigList source, ConfigList destination, ConfigList filter = null, bool keepContained = false)
    {
        for (int i = 0; i < source.Count; i++)
        {
            ConfigValue item = source.GetAt(i);
            if (filter == null || !((filter.Contains(item)) ^ keepContained))
            {
                if (!destination.Contains(item))
                {
                    destination.AddNew().CopyFrom(item);
                }
            }
        }
    }

    private static void CombineSets(ConfigValue leftValue, ConfigValue rightValue, ConfigValue target, int mode)
    {
        // A null operand is treated as an empty collection of the target's type.
        if (leftValue.IsNull)
        {
            ConfigBinaryExpression.CombineSets(target.ValueType.CreateValue().NewInstance(), rightValue, target, mode);
            return;
        }
        if (rightValue.IsNull)
        {
            ConfigBinaryExpression.CombineSets(leftValue, target.ValueType.CreateValue().NewInstance(), target, mode);
            return;
        }
        // A scalar operand is wrapped as a one-element collection, so {a, b} - a behaves like {a,
        // b} - {a}.
        if (!leftValue.ValueType.IsComposite)
        {
            ConfigValue wrapped = target.ValueType.CreateValue().NewInstance();
            wrapped.Elements.AddNew().CopyFrom(leftValue);
            ConfigBinaryExpression.CombineSets(wrapped, rightValue, target, mode);
            return;
        }
        if (!rightValue.ValueType.IsComposite)
        {
            ConfigValue wrapped = target.ValueType.CreateValue().NewInstance();
            wrapped.Elements.AddNew().CopyFrom(rightValue);
            ConfigBinaryExpression.CombineSets(leftValue, wrapped, target, mode);
            return;
        }
        ConfigList leftElements = leftValue.Elements;
        ConfigList rightElements = rightValue.Elements;
        // The target is reset to a new instance, and the mode decides how its element list is
        // filled, with left elements placed before right ones.
        ConfigList targetElements = target.NewInstance().Elements;
        switch (mode)
        {
            case 0:
                ConfigBinaryExpression.CombineSets(leftElements, targetElements, rightElements, true);
                return;
            case 1:
                ConfigBinaryExpression.CombineSets(leftElements, targetElements, null, false);
                ConfigBinaryExpression.CombineSets(rightElements, targetElements, null, false);
                return;
            case 2:
                // Takes the left elements absent from the right, then the right elements absent
                // from the left.
                ConfigBinaryExpression.CombineSets(leftElements, targetElements, rightElements);
                ConfigBinaryExpression.CombineSets(rightElements, targetElements, leftElements);
                return;
            case 3:
                ConfigBinaryExpression.CombineSets(leftElements, targetElements, rightElements, false);
                return;
            default:
                // Any other mode leaves the target as the freshly reset, empty instance.
                return;
        }
    }
}
