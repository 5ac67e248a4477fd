/// <summary>A line break inside a paragraph of documentation content.</summary>
internal sealed class LineBreakNode : ContentNode, InlineNode
{
    public LineBreakNode()
        : base(Descriptor)
    {
    }

    /// <summary>A mark carries no text, but is never empty.</summary>
    public override bool IsEmpty => false;

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor != null)
            visitor.VisitLineBreak(this, state);
    }

    public override ISerializable Read(int version, BinaryStream2 stream)
    {
        return this;
    }

    public override void Write(int version, BinaryStream2 stream)
    {
    }

    public override void EmitSource(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write("<br/>", false);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<LineBreakNode>("LineBreakNode", 1);
}
