/// <summary>The NameSyntax calls of the C# parser (CodeUnit) and of qualified names: children by position or kind.</summary>
internal partial class NameSyntax
{
    /// <summary>The first child, or null when there is none.</summary>
    public NameSyntax Chunk => children.Count > 0 ? children[0] : null;

    /// <summary>The second child, or null when there are fewer.</summary>
    public NameSyntax ChunkB => children.Count > 1 ? children[1] : null;

    /// <summary>The third child, or null when there are fewer.</summary>
    public NameSyntax ChunkC => children.Count > 2 ? children[2] : null;

    /// <summary>The last child, or null when there is none.</summary>
    public NameSyntax LastChunk => children.Count > 0 ? children[children.Count - 1] : null;

    public int OperandCount => children.Count;

    public NameSyntax Operand(int index) => children[index];

    /// <summary>The first child of the kind <paramref name="kind"/> (such as "PARAMS"), or null when there is none.</summary>
    public NameSyntax Operand(string kind)
    {
        foreach (NameSyntax child in children)
            if (child.Kind == kind)
                return child;
        return null;
    }

    /// <summary>The source range of the node.</summary>
    public Point Location => Range;

    /// <summary>The source text of the node.</summary>
    public string Consume(SourceText source) => GetText(source);

    /// <summary>The number of parts of a qualified name: its children.</summary>
    public int PartCount => children.Count;

    public NameSyntax GetPart(int index) => children[index];

    /// <summary>The leading part of a qualified name, which is "GLOBAL" for a name rooted at the global namespace.</summary>
    public NameSyntax Qualifier => children.Count > 0 ? children[0] : null;

    /// <summary>The kind of the node as text, as a qualifier's "GLOBAL".</summary>
    public string Text => Kind;
}
