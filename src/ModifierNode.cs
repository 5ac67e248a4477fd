internal sealed partial class ModifierNode : ReferenceBase
{
    /// <summary>
    /// Two boolean flags and a long timestamp, each stored in its own value slot.
    /// </summary>
    public readonly ReferenceNode.EquatableValueReference<bool> IsReadOnly;
    public readonly ReferenceNode.EquatableValueReference<bool> IsStatic;
    public readonly ReferenceNode.EquatableValueReference<long> Timestamp;
    public override int NodeKind => 3;
    public ModifierNode()
    {
        Timestamp = new ReferenceNode.EquatableValueReference<long>(this);
        IsStatic = new ReferenceNode.EquatableValueReference<bool>(this);
        IsReadOnly = new ReferenceNode.EquatableValueReference<bool>(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    /// <summary>
    /// Returns IsReadOnly, IsStatic and Timestamp at indices 0 to 2, the reverse of the
    /// constructor's order, and null beyond index 2.
    /// </summary>
    public override Child GetChild(int index)
    {
        return index switch
        {
            0 => IsReadOnly,
            1 => IsStatic,
            2 => Timestamp,
            _ => null,
        };
    }
}
