
/// <summary>
/// A node holding a single Context value in Operand, exposed as child index 0 and visited without
/// calling the base Accept. ChildCount of 1 matches the single GetChild case; any other index gives
/// null.
/// </summary>
internal sealed class TypeOperand : DeferredMember
{
    public readonly ReferenceNode.ClassReference<Context>.SetClassReference Operand;
    public override int ChildCount
    {
        get { return 1; }
    }

    public TypeOperand()
    {
        Operand = new ReferenceNode.ClassReference<Context>.SetClassReference(this, null);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        switch (index)
        {
            case 0:
                return Operand;
            default:
                return null;
        }
    }
}
