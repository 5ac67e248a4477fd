using System;

internal sealed partial class ParserContext
{
    /// <summary>
    /// For each open transaction, by its depth in the position stack: the output length when it
    /// began, shifted left once, with the low bit set when a capture should take the previous
    /// node as its first child.
    /// </summary>
    private int[] _marks = new int[64];

    /// <summary>
    /// Opens a transaction: saves the reader position and marks the output. Commit keeps what was
    /// read, Rollback undoes it.
    /// </summary>
    public void Begin(bool promote)
    {
        int depth = _posStack.Count;
        Save();
        if (depth >= _marks.Length)
        {
            Array.Resize(ref _marks, depth * 2);
        }
        _marks[depth] = (_outs.Count << 1) | (promote ? 1 : 0);
    }

    /// <summary>
    /// Closes the current transaction, restoring the reader position and dropping its output.
    /// </summary>
    public void Rollback()
    {
        Restore();
        int mark = _marks[_posStack.Count] >> 1;
        _outs.RemoveRange(mark, _outs.Count - mark);
    }

    /// <summary>
    /// Wraps the output of the transaction just committed in a node of the given type.
    /// </summary>
    public void AddCapture(GrammarRule rule, string tokenType, int start, int end)
    {
        int mark = _marks[_posStack.Count];
        int at = mark >> 1;
        // The opening marker goes where the transaction began; everything written since then
        // becomes the node's children.
        _outs.Add(0);
        int[] items = _outs.Items;
        Array.Copy(items, at, items, at + 1, _outs.Count - 1 - at);
        items[at] = mark & 1;
        _outs.Add(2);
        AddNode(rule, tokenType, start, end);
    }

    /// <summary>
    /// Records that the rule was expected at the position; failures inside the implicit "#" rule
    /// are not reported.
    /// </summary>
    public void ReportExpected(int position, GrammarRule rule)
    {
        if (_rulesWithNodes.Count > 0 && _rulesWithNodes.Peek().RuleName != "#")
        {
            AddRecord(position, rule);
        }
    }
}

/// <summary>The short-named ParserContext calls of the documentation grammar.</summary>
internal sealed partial class ParserContext
{
    /// <summary>Same as <see cref="FromSettings"/>.</summary>
    internal static ParserContext Create(ScopedSettings settings) => FromSettings(settings);

    /// <summary>Same as <see cref="Reset"/>: the context, ready to parse <paramref name="input"/> with <paramref name="grammar"/>.</summary>
    public ParserContext WithSource(Grammar grammar, SourceText input) => Reset(grammar, input);
}
