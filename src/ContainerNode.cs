using System;
using System.Collections.Generic;

/// <summary>
/// A documentation content node that holds child nodes in order; children are written as objects
/// after their count and emitted between the node's open and close tags.
/// </summary>
internal abstract class ContainerNode : ContentNode
{
    private readonly List<ContentNode> children = new List<ContentNode>();

    protected ContainerNode(ReadContext schema)
        : base(schema)
    {
    }

    public System.Collections.Generic.IReadOnlyList<ContentNode> Children => children;

    public override int ChildCount => children.Count;

    public override int TotalCount
    {
        get
        {
            int total = 1;
            foreach (ContentNode child in children)
                total += child.TotalCount;
            return total;
        }
    }

    /// <summary>True when every child is empty.</summary>
    public override bool IsEmpty => children.TrueForAll(child => child.IsEmpty);

    public void Add(ContentNode child)
    {
        if (child != null)
            children.Add(child);
    }

    /// <summary>
    /// Has each child accept the visitor: the last one visited with <paramref name="lastState"/>,
    /// the others with <paramref name="state"/>; a filter, when given, picks the children visited.
    /// </summary>
    public void VisitChildren(IContentVisitor visitor, object state, object lastState, Func<ContentNode, bool> filter)
    {
        List<ContentNode> visited = filter == null ? children : children.FindAll(child => filter(child));
        for (int i = 0; i < visited.Count; i++)
            visited[i].Accept(visitor, i == visited.Count - 1 ? lastState : state);
    }

    public override ISerializable Read(int version, BinaryStream2 stream)
    {
        children.Clear();
        int count = stream.ReadInt32();
        for (int i = 0; i < count; i++)
            Add(stream.ReadObject() as ContentNode);
        return this;
    }

    public override void Write(int version, BinaryStream2 stream)
    {
        stream.WriteInt32(children.Count);
        foreach (ContentNode child in children)
            stream.WriteObject(child);
    }

    public override void Validate(ErrorCollector errors)
    {
        foreach (ContentNode child in children)
            child.Validate(errors);
    }

    /// <summary>The tags written around the children; null for none.</summary>
    protected abstract string OpenTag { get; }

    protected abstract string CloseTag { get; }

    public override void EmitSource(CodeWriter writer, ScopedSettings settings)
    {
        if (OpenTag != null)
            writer.Write(OpenTag, false);
        foreach (ContentNode child in children)
            child.EmitSource(writer, settings);
        if (CloseTag != null)
            writer.Write(CloseTag, false);
    }
}
