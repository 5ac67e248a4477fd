/// <summary>An image in documentation content, given by the path of its file.</summary>
internal sealed class ImageContentNode : ContentNode, InlineNode
{
    private string source = "";

    public ImageContentNode()
        : base(Descriptor)
    {
    }

    /// <summary>The path of the image file, relative to the document.</summary>
    public string Source
    {
        get { return source; }
        set { source = value ?? ""; }
    }

    public override bool IsEmpty => source.Length == 0;

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor != null)
            visitor.VisitImage(this, state);
    }

    public override ISerializable Read(int version, BinaryStream2 stream)
    {
        source = stream.ReadString() ?? "";
        return this;
    }

    public override void Write(int version, BinaryStream2 stream)
    {
        stream.WriteString(source);
    }

    public override void EmitSource(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write("<img src=\"", false);
        writer.Write(InlineText.Escape(source, true), false);
        writer.Write("\"/>", false);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<ImageContentNode>("ImageNode", 1);
}
