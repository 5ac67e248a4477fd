/// <summary>
/// A link in documentation content: its text and the address it goes to, which is an external URL,
/// the name of a config type or member, or a path to another document.
/// </summary>
internal sealed class LinkNode : ContentNode, InlineNode
{
    private string text = "";
    private string address = "";
    private BlockKind kind;
    private bool isConfigReference;

    public LinkNode()
        : base(Descriptor)
    {
    }

    public string Text
    {
        get { return text; }
        set { text = value ?? ""; }
    }

    public string Address
    {
        get { return address; }
        set { address = value ?? ""; }
    }

    /// <summary>The spacing of the link inside its paragraph.</summary>
    public BlockKind Kind
    {
        get { return kind; }
        set { kind = value; }
    }

    /// <summary>The address names a config type or member.</summary>
    public bool IsConfigReference
    {
        get { return isConfigReference; }
        set { isConfigReference = value; }
    }

    /// <summary>The address has a URL scheme, such as "https://" or "mailto:".</summary>
    public bool IsExternal => !isConfigReference && (address.Contains("://") || address.StartsWith("mailto:"));

    public override bool IsEmpty => text.Length == 0 && address.Length == 0;

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor != null)
            visitor.VisitLink(this, state);
    }

    public override ISerializable Read(int version, BinaryStream2 stream)
    {
        text = stream.ReadString() ?? "";
        address = stream.ReadString() ?? "";
        kind = (BlockKind)stream.ReadUInt8();
        isConfigReference = stream.ReadUInt8() != 0;
        return this;
    }

    public override void Write(int version, BinaryStream2 stream)
    {
        stream.WriteString(text);
        stream.WriteString(address);
        stream.WriteByte((sbyte)kind);
        stream.WriteByte((sbyte)(isConfigReference ? 1 : 0));
    }

    public override void EmitSource(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write(isConfigReference ? "<see cref=\"" : "<see href=\"", false);
        writer.Write(InlineText.Escape(address, true), false);
        writer.Write("\">", false);
        writer.Write(InlineText.Escape(text, false), false);
        writer.Write("</see>", false);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<LinkNode>("LinkNode", 1);
}
