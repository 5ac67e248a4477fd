/// <summary>A paragraph of inline documentation content, or a heading of the given level.</summary>
internal sealed class ParagraphNode : ContainerNode, InlineContainer<InlineNode>
{
    private HeadingLevel level;

    public ParagraphNode()
        : base(Descriptor)
    {
    }

    public HeadingLevel Level
    {
        get { return level; }
        set { level = value; }
    }

    /// <summary>The inline children of the paragraph, in order.</summary>
    public IReadOnlyArray<InlineNode> Items
    {
        get
        {
            ArrayList<InlineNode> items = new ArrayList<InlineNode>(Children.Count);
            foreach (ContentNode child in Children)
            {
                if (child is InlineNode inline)
                    items.Add(inline);
            }
            return items;
        }
    }

    protected override string OpenTag => level == HeadingLevel.Paragraph ? "<para>" : "<h" + (int)level + ">";

    protected override string CloseTag => level == HeadingLevel.Paragraph ? "</para>" : "</h" + (int)level + ">";

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor != null)
            visitor.VisitParagraph(this, state);
    }

    public override ISerializable Read(int version, BinaryStream2 stream)
    {
        level = (HeadingLevel)stream.ReadUInt8();
        return base.Read(version, stream);
    }

    public override void Write(int version, BinaryStream2 stream)
    {
        stream.WriteByte((sbyte)level);
        base.Write(version, stream);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<ParagraphNode>("ParagraphNode", 1);
}
