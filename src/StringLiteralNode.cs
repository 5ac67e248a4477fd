/// <summary>
/// A string literal of the code model, holding its escaped text.
/// </summary>
internal sealed class StringLiteralNode : ReferenceBase
{
    public readonly ReferenceNode.ClassReference<string>.SetClassReference Text;

    public override int ChildCount => 1;

    public override LookupResult Target => new TypeReference(WellKnownNames.StringName).PlacedAt(Text);

    public StringLiteralNode()
    {
        Text = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
    }

    public override void Accept(ICodeModelVisitor visitor, object state = null)
    {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }

    public override Child GetChild(int index)
    {
        return index == 0 ? Text : null;
    }
}
