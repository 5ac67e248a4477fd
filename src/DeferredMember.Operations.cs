internal sealed partial class TernaryOperation
{
    /// <summary>The type of the branch taken when the condition holds; the other branch converts to it.</summary>
    protected override LookupResult ComputeReturnType()
    {
        CallableSymbol branch = ThenPart.IsNotDefault ? ThenPart.Target : ElsePart.RawValue;
        return branch?.ReturnType;
    }
}

internal sealed partial class BinaryOperation
{
    /// <summary>The type of the left operand; the right operand converts to it.</summary>
    protected override LookupResult ComputeReturnType()
    {
        CallableSymbol operand = LeftOperand.IsNotDefault ? LeftOperand.Target : RightOperand.RawValue;
        return operand?.ReturnType;
    }
}
