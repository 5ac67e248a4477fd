/// <summary>A sidebar block of documentation content; list visitors see it as such, others see its children.</summary>
internal sealed partial class SidebarNode : ContainerNode
{
    public SidebarNode()
        : base(Descriptor)
    {
    }

    protected override string OpenTag => "<sidebar>";

    protected override string CloseTag => "</sidebar>";

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor is IListVisitor list)
            list.VisitSidebar(this, state);
        else
            VisitChildren(visitor, state, state, null);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<SidebarNode>("SidebarNode", 1);
}
