/// <summary>
/// A real literal of the code model: its value and whether it is a double (else a float).
/// </summary>
internal sealed class RealLiteralNode : ReferenceBase
{
    public readonly ReferenceNode.EquatableValueReference<bool> IsDouble;
    public readonly ReferenceNode.EquatableValueReference<double> Value;

    public override int ChildCount => 2;

    public override LookupResult Target => (IsDouble.StoredValue ? Defaults.Double : Defaults.Float).PlacedAt(IsDouble);

    public RealLiteralNode()
    {
        IsDouble = new ReferenceNode.EquatableValueReference<bool>(this);
        Value = new ReferenceNode.EquatableValueReference<double>(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => IsDouble,
            1 => Value,
            _ => null,
        };
    }
}
