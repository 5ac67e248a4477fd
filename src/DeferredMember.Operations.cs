internal sealed partial class TernaryOperation
{
    /// <summary>The type of the branch taken when the condition holds (ElsePart, as the converter fills it), unless that branch is null (no type); the other branch converts to it.</summary>
    protected override LookupResult ComputeReturnType()
    {
        CallableSymbol branch = ElsePart.IsNotDefault && ElsePart.Target.ReturnType?.IsEmpty != true ? ElsePart.Target : ThenPart.RawValue;
        return branch?.ReturnType;
    }
}

internal sealed partial class BinaryOperation
{
    /// <summary>The element type of the indexed array (the right operand; the left one is the index).</summary>
    protected override LookupResult ComputeReturnType()
    {
        return (RightOperand.RawValue?.ReturnType as ArrayTypeReference)?.Element.RawValue;
    }
}
