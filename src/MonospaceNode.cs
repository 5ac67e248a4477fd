/// <summary>A run of inline documentation text in a monospace font.</summary>
internal sealed class MonospaceNode : ContentNode, InlineNode
{
    private string text = "";

    public MonospaceNode()
        : base(Descriptor)
    {
    }

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; }
    }

    public override bool IsEmpty => text.Length == 0;

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor != null)
            visitor.VisitMonospace(this, state);
    }

    public override ISerializable Read(int version, BinaryStream2 stream)
    {
        text = stream.ReadString() ?? "";
        return this;
    }

    public override void Write(int version, BinaryStream2 stream)
    {
        stream.WriteString(text);
    }

    public override void EmitSource(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write("<c>", false);
        writer.Write(InlineText.Escape(text, false), false);
        writer.Write("</c>", false);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<MonospaceNode>("MonospaceNode", 1);
}
