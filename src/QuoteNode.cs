/// <summary>A quoted block of documentation content.</summary>
internal sealed partial class QuoteNode : ContainerNode
{
    public QuoteNode()
        : base(Descriptor)
    {
    }

    protected override string OpenTag => "<blockquote>";

    protected override string CloseTag => "</blockquote>";

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor != null)
            visitor.VisitQuote(this, state);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<QuoteNode>("QuoteNode", 1);
}
