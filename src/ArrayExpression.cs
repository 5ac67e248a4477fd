/// <summary>
/// Represents an array literal expression. It either carries a declared array type or, when the
/// element type is to be inferred, derives one from its operands' result types. Inference runs
/// lazily in ComputeResultType and stores the inferred array type back into resultType. Resolve,
/// EvaluateCore and WriteSourceCore then use that type for element coercion, value creation and the
/// element-type prefix. Evaluation fills a fresh array value element by element and copies it into
/// the caller's target.
/// </summary>
internal sealed class ArrayExpression : ConfigExpression
{
    /// <summary>
    /// Resolve replaces the entries of this array in place with coerced expressions, so the array
    /// reference stays fixed while its entries may change.
    /// </summary>
    internal readonly ConfigExpression[] Operands;
    private readonly bool isInfixOperator;
    private ConfigArrayType resultType;
    /// <summary>
    /// Taken from the constructor's resultIsReadonly flag. When true, the element type is inferred
    /// from the operands and no explicit element-type prefix is written.
    /// </summary>
    private readonly bool inferElementType;
    private readonly Point position;
    public override int Precedence => 14;

    public override void CollectNodes(Point point, IMatchTest<ConfigNode> nodes)
    {
        base.CollectNodes(point, nodes);
        ConfigExpression[] array = this.Operands;
        foreach (ConfigExpression operand in array)
        {
            operand.CollectNodes(point, nodes);
        }
    }
    protected override ConfigType ComputeResultType
    {
        get
        {
            // Inference runs only while resultType is still a read-only placeholder, and operands
            // whose type is read-only are skipped. The first known operand type is taken, and a
            // later operand replaces it only when the current type is a subtype of it and not the
            // reverse; e.g. operand types A then B, with A a subtype of B, yield B[].
            if (this.resultType.IsReadOnly && this.inferElementType)
            {
                ConfigType commonType = null;
                ConfigExpression[] array = this.Operands;
                foreach (ConfigExpression operand in array)
                {
                    ConfigType operandType;
                    if (!(operandType = operand.ResultType).IsReadOnly)
                    {
                        if (commonType == null)
                        {
                            commonType = operandType;
                        }
                        else if (!operandType.IsSameOrSubtype(commonType) && commonType.IsSameOrSubtype(operandType))
                        {
                            commonType = operandType;
                        }
                    }
                }
                // If no operand had a known type, resultType stays the placeholder and the next
                // read tries again.
                if (commonType != null)
                {
                    // Stored so that later reads, EvaluateCore and WriteSourceCore all use the
                    // inferred array type.
                    this.resultType = commonType.MakeArrayType();
                }
            }
            return this.resultType;
        }
    }
    protected override ConfigValue EvaluateCore(IStringNode scope, ConfigValue target)
    {
        if (target == null)
        {
            // A null target means the caller wants no value, so the shared empty value is returned
            // without evaluating any operand.
            return ConfigValue.EmptyValue;
        }
        // Each operand is evaluated directly into a new element slot of a fresh instance, and the
        // whole array is then copied into the target.
        ConfigValue arrayValue = this.resultType.CreateValue().NewInstance();
        ConfigExpression[] array = this.Operands;
        foreach (ConfigExpression operand in array)
        {
            operand.Evaluate(scope, arrayValue.Elements.AddNew());
        }
        target.CopyFrom(arrayValue);
        return target;
    }

    protected override void CollectFunctionCalls(IStringNode scope, IIndexedList<VariableDeclaration> calls)
    {
        ConfigExpression[] array = this.Operands;
        foreach (ConfigExpression operand in array)
        {
            operand.CollectCalls(scope, calls);
        }
    }
    protected override bool Resolve()
    {
        bool resolved = ChildrenCheck<ConfigExpression>.Resolve(this.Operands);
        resolved &= ExpressionHelper.Resolve(base.ResultType);
        // Only once the array type is resolved can the element type's Coerce wrap each operand;
        // the wrapped expressions replace the originals.
        if (this.resultType.IsResolved)
        {
            for (int i = 0; i < this.Operands.Length; i++)
            {
                this.Operands[i] = this.resultType.Element.Coerce(this.Operands[i]);
            }
        }
        return resolved;
    }

    protected override void WriteSourceCore(CodeWriter writer, ScopedSettings settings)
    {
        if (this.isInfixOperator)
        {
            // In infix form the array is written as its first operand alone, with no brackets.
            writer.Write(this.Operands[0], settings);
            return;
        }
        writer.OpenBracket().Indent(1);
        if (!this.inferElementType)
        {
            // An explicit element type is written before the elements, followed by a colon and a
            // space.
            writer.Write(this.resultType.Element, settings);
            writer.Write(":", false).Space(true);
        }
        settings.ResetScope();
        // Precedence 0 in a fresh scope keeps WriteTo from parenthesizing elements, which commas
        // already separate. Each element also receives the element type as context.
        settings.SetInt("Precedence", 0);
        for (int i = 0; i < this.Operands.Length; i++)
        {
            if (i > 0)
            {
                writer.Comma(true).Space(true);
            }
            ConfigContextExtensions.SetContext(settings, this.resultType.Element);
            writer.Write(this.Operands[i], settings);
        }
        settings.Pop();
        writer.Outdent(1).Close();
    }
    internal ArrayExpression(ConfigArrayType resultType, Point srcPosition, bool resultIsReadonly, ConfigExpression[] values, bool isInfixOperator)
    {
        this.resultType = resultType;
        this.position = srcPosition;
        this.inferElementType = resultIsReadonly;
        this.Operands = values;
        this.isInfixOperator = isInfixOperator;
    }
}
