/// <summary>A separator line between blocks of documentation content.</summary>
internal sealed class SeparatorNode : ContentNode
{
    public SeparatorNode()
        : base(Descriptor)
    {
    }

    /// <summary>A mark carries no text, but is never empty.</summary>
    public override bool IsEmpty => false;

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor != null)
            visitor.VisitSeparator(this, state);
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
        writer.Write("<hr/>", false);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<SeparatorNode>("SeparatorNode", 1);
}
