/// <summary>A loop in the object model; visitors see it as a loop before its own kind.</summary>
internal abstract class LoopStatement : Statement2
{
    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
}
