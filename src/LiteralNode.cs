/// <summary>A literal block of documentation content: text shown as it is, line breaks included.</summary>
internal sealed class LiteralNode : ContentNode, InlineNode
{
    private string text = "";

    public LiteralNode()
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
            visitor.VisitLiteral(this, state);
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
        writer.Write("<code>", false);
        writer.Write(InlineText.Escape(text, false), false);
        writer.Write("</code>", false);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<LiteralNode>("LiteralNode", 1);
}
