/// <summary>
/// Base of the nodes of a documentation content tree: a node reads and writes itself with the
/// version of its schema, checks its values and writes itself as documentation source.
/// </summary>
internal abstract class ContentNode : IContentNode, ISerializable
{
    private readonly ReadContext schema;

    protected ContentNode(ReadContext schema)
    {
        this.schema = schema;
    }

    /// <summary>The format this node is read and written with.</summary>
    public ReadContext Schema => schema;

    /// <summary>The number of child nodes; none for a leaf.</summary>
    public virtual int ChildCount => 0;

    /// <summary>The number of nodes in the subtree of this node, itself included.</summary>
    public virtual int TotalCount => 1;

    /// <summary>True when the node holds nothing to show.</summary>
    public abstract bool IsEmpty { get; }

    public abstract void Accept(IContentVisitor visitor, object state);

    /// <summary>Reads the values of this node from <paramref name="stream"/>; returns the node read.</summary>
    public abstract ISerializable Read(int version, BinaryStream2 stream);

    public abstract void Write(int version, BinaryStream2 stream);

    /// <summary>Reports what is wrong with the values of this node.</summary>
    public virtual void Validate(ErrorCollector errors)
    {
    }

    /// <summary>Writes this node as documentation source.</summary>
    public abstract void EmitSource(CodeWriter writer, ScopedSettings settings);

    /// <summary>Same as <see cref="EmitSource"/> (the <see cref="CodeNode"/> name).</summary>
    public void WriteTo(CodeWriter writer, ScopedSettings settings) => EmitSource(writer, settings);

    ISerializable ISerializable.Decode(int version, BinaryStream2 stream) => Read(version, stream);

    void ISerializable.Encode(int version, BinaryStream2 stream) => Write(version, stream);
}
