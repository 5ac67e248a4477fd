/// <summary>The NameSyntax calls of the config-script grammar: children by position, and building the node's object.</summary>
internal partial class NameSyntax
{
    /// <summary>The first child, or null when there is none.</summary>
    public NameSyntax First => children.Count > 0 ? children[0] : null;

    /// <summary>The second child, or null when there are fewer.</summary>
    public NameSyntax Second => children.Count > 1 ? children[1] : null;

    /// <summary>The third child, or null when there are fewer.</summary>
    public NameSyntax Third => children.Count > 2 ? children[2] : null;

    /// <summary>The kind of the node, as the grammar names it.</summary>
    public string Name => Kind;

    /// <summary>The kind of token or rule the node was read as, such as "GT" or "SUB".</summary>
    public string Token => Kind;

    public int StartOffset => Range.Start;

    public int EndOffset => Range.End;

    /// <summary>Makes the object for this node, as <see cref="Evaluate"/> does.</summary>
    public object Consume(SourceText source, ScopedSettings settings) => Evaluate(source, settings);

    public object Build(SourceText source, ScopedSettings settings) => Evaluate(source, settings);
}
