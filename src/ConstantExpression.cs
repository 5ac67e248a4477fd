/*
 * Symbol node carrying one integer value. It reports itself as visible outside, not delegated and
 * not overridable, and it has no type parameters.
 */
using System.Collections.Generic;

internal sealed class ConstantExpression : Symbol
{
    public readonly ReferenceNode.EquatableValueReference<int> IntValue;
    public override int NodeKind => 6;
    public override bool IsVisibleOutside => true;
    public override bool IsDelegated => false;
    public bool IsOverrideable => false;
    public override IEnumerable<ParameterDeclaration> TypeParameters
    {
        get
        {
            yield break;
        }
    }
    public ConstantExpression()
    {
        IntValue = new ReferenceNode.EquatableValueReference<int>(this);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    /// <summary>
    /// Indices 0 to 4 return the shared symbol slots and index 5 returns the integer value; any
    /// other index yields null.
    /// </summary>
    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
                return Attributes;
            case 1:
                return Declarations;
            case 2:
                return Scope4;
            case 3:
                return Modifiers;
            case 4:
                return Name;
            case 5:
                return IntValue;
            default:
                return null;
        }
    }

    /// <summary>
    /// Adds nothing, so collectors see none of this node's slots, IntValue included.
    /// </summary>
    public override void CollectChildren(ChildCollector collector)
    {
    }

    protected override bool CanBeOverridden => false;
}
