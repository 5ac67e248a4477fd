/// <summary>An item of a documentation list, marked by a bullet or by its number.</summary>
internal sealed class ListItemNode : ContainerNode
{
    private ListKind kind;

    public ListItemNode()
        : base(Descriptor)
    {
    }

    public ListKind Kind
    {
        get { return kind; }
        set { kind = value; }
    }

    protected override string OpenTag => "<item>";

    protected override string CloseTag => "</item>";

    public override void Accept(IContentVisitor visitor, object state)
    {
        if (visitor != null)
            visitor.VisitListItem(this, state);
    }

    public override ISerializable Read(int version, BinaryStream2 stream)
    {
        kind = (ListKind)stream.ReadUInt8();
        return base.Read(version, stream);
    }

    public override void Write(int version, BinaryStream2 stream)
    {
        stream.WriteByte((sbyte)kind);
        base.Write(version, stream);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<ListItemNode>("ListItemNode", 1);
}
