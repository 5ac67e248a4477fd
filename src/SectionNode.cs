/// <summary>A section of documentation content: a run of blocks.</summary>
internal sealed partial class SectionNode : ContainerNode
{
    public SectionNode()
        : base(Descriptor)
    {
    }

    protected override string OpenTag => "<section>";

    protected override string CloseTag => "</section>";

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor != null)
            visitor.VisitSection(this, state);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<SectionNode>("SectionNode", 1);
}
