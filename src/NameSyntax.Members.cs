internal partial class NameSyntax
{
    /// <summary>
    /// A node made by a capture; the rule is kept when it is a grammar symbol.
    /// </summary>
    public NameSyntax(GrammarRule rule, Grammar grammar, string kind, int start, int end, int childCount) : this(rule as GrammarSymbol, grammar, kind, start, end, childCount)
    {
    }

    public IReadOnlyList<NameSyntax> Children => new ArrayList<NameSyntax>(children.ToArray(), children.Count, null);

    /// <summary>The first child, or null when there is none.</summary>
    public NameSyntax Head => children.Count > 0 ? children[0] : null;

    /// <summary>The last child, or null when there is none.</summary>
    public NameSyntax Tail => children.Count > 0 ? children[children.Count - 1] : null;

    public Point Span => Range;

    /// <summary>
    /// Makes the object for this node with the creator its grammar binds to its kind.
    /// </summary>
    public object Evaluate(SourceText source, ScopedSettings settings)
    {
        return Grammar.CreatePsi(source, this, settings);
    }
}

/// <summary>The short-named NameSyntax calls of the documentation and label grammars.</summary>
internal partial class NameSyntax
{
}
