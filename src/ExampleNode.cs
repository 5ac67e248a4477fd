/// <summary>An example block of documentation content; list visitors see it as such, others see its children.</summary>
internal sealed partial class ExampleNode : ContainerNode
{
    public ExampleNode()
        : base(Descriptor)
    {
    }

    protected override string OpenTag => "<example>";

    protected override string CloseTag => "</example>";

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor is IListVisitor list)
            list.VisitExample(this, state);
        else
            VisitChildren(visitor, state, state, null);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<ExampleNode>("ExampleNode", 1);
}
