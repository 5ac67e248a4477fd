using System.Collections.Generic;

/// <summary>A node of a concrete syntax tree: the rule that matched, its kind, its range of the source and its children.</summary>
internal partial class NameSyntax
{
    private readonly List<NameSyntax> children;
    public readonly GrammarSymbol Rule;
    public readonly Grammar Grammar;

    public NameSyntax(GrammarSymbol rule, Grammar grammar, string kind, int start, int end, int childCount)
    {
        Rule = rule;
        Grammar = grammar;
        Kind = kind;
        Range = Point.Create(start, end);
        children = new List<NameSyntax>(childCount);
    }

    /// <summary>Name of the token or rule that produced this node.</summary>
    public string Kind { get; }

    public string RuleName => Kind;

    /// <summary>Offsets of the matched text: start inclusive, end exclusive.</summary>
    public Point Range { get; }

    public int ChildCount => children.Count;

    public void AddChild(NameSyntax child) => children.Add(child);

    public NameSyntax GetChild(int index) => children[index];

    public NameSyntax Child(int index) => children[index];

    /// <summary>The text this node matched in <paramref name="source"/>.</summary>
    public string GetText(SourceText source) => source.GetText(Range);

    public override string ToString() => Kind + Range;
}
