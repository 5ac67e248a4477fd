/// <summary>The NameSyntax calls of the shader-specification grammar.</summary>
internal partial class NameSyntax
{
    /// <summary>The kind of the node, such as "VS" for a vertex shader.</summary>
    public string Label => Kind;

    /// <summary>The middle child (of three), or null when there are fewer than two.</summary>
    public NameSyntax Middle => children.Count > 1 ? children[children.Count / 2] : null;

    /// <summary>The last child, or null when there is none.</summary>
    public NameSyntax Last => children.Count > 0 ? children[children.Count - 1] : null;

    /// <summary>The text this node matched in <paramref name="source"/>.</summary>
    public string TextOf(string source) => source.Substring(Range.Start, Range.End - Range.Start);
}
