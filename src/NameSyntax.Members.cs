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
    public int ajfe => children.Count;

    /// <summary>Same as <see cref="Kind"/>.</summary>
    public string ajfm => Kind;

    /// <summary>Same as <see cref="Range"/>.</summary>
    public Point ajfi => Range;

    /// <summary>The first child, or null when there is none.</summary>
    public NameSyntax ajfg => children.Count > 0 ? children[0] : null;

    /// <summary>The second child, or null when there is none.</summary>
    public NameSyntax ajfj => children.Count > 1 ? children[1] : null;

    /// <summary>The last child, or null when there is none.</summary>
    public NameSyntax ajfh => children.Count > 0 ? children[children.Count - 1] : null;

    public NameSyntax lox(int index) => children[index];

    /// <summary>The first child of the kind <paramref name="kind"/>, or null when there is none.</summary>
    public NameSyntax lox(string kind) => Operand(kind);

    /// <summary>The text this node matched in <paramref name="source"/>.</summary>
    public string lox(SourceText source) => GetText(source);

    /// <summary>Same as <see cref="Evaluate"/>.</summary>
    public object lox(SourceText source, ScopedSettings settings) => Evaluate(source, settings);
}
