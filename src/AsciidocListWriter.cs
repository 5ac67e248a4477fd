/// <summary>
/// Tracks list nesting as a bit path in listState and defers list continuations ("+") until the
/// next block decides whether one is needed.
/// </summary>
internal sealed class AsciidocListWriter
{
    private bool pendingContinuation;
    private int listState;
    private WordTokenizer tokenizer;
    private readonly CodeWriter writer;

    public bool IsNested => listState > 1;

    public WordTokenizer CurrentBlock => tokenizer;

    /// <summary>
    /// <para>Outputs any pending list continuation. Used for headings and admonitions.</para>
    /// </summary>
    public void CloseBlock()
    {
        FlushPending();
    }

    /// <summary>
    /// <para>Ends the current paragraph. Inside a nested list, a list continuation is deferred unless <paramref name="endOfList"/> is set.</para>
    /// </summary>
    public void EndListItem(bool endOfList)
    {
        writer.EnsureNewLine();
        // In a nested list a blank line would end the item, so a "+" is queued instead and written
        // only if another block follows.
        if (!endOfList && listState > 1)
            pendingContinuation = true;
        else
        {
            pendingContinuation = false;
            writer.NewLine(1);
        }

        tokenizer.MarkPending();
    }

    /// <summary>
    /// <para>Outputs a thematic break.</para>
    /// </summary>
    public void WriteThematicBreak(bool endOfList)
    {
        CloseBlock();
        writer.WriteText("'''", false);
        EndListItem(endOfList);
    }

    /// <summary>
    /// <para>Outputs a delimited source block, with an optional language.</para>
    /// </summary>
    public void WriteSourceBlock(string code, bool endOfList, string language = null)
    {
        CloseBlock();
        // A null language writes a bare listing block; an empty language writes "[source]" without
        // a language.
        if (language != null)
        {
            writer.OpenBracket().WriteText("source", false);
            if (language.Length > 0)
                writer.WriteText(",", false).WriteText(language, false);
            writer.Close().NewLine(1);
        }

        writer.WriteText("----", false).NewLine(1);
        writer.Write(code, WriteMode.Verbatim);
        writer.EnsureNewLine().WriteText("----", false);
        EndListItem(endOfList);
    }

    /// <summary>
    /// <para>Discards any pending list continuation and releases the current block.</para>
    /// </summary>
    public void ResetBlockState()
    {
        FlushPending(false);
        tokenizer = null;
    }

    /// <summary>
    /// <para>Outputs an inline link anchor.</para>
    /// </summary>
    public void WriteAnchor(string id)
    {
        FlushPending();
        writer.WriteText("anchor:", false).WriteText(id, false).WriteText("[]", false);
    }

    /// <summary>
    /// <para>Outputs a list continuation, unless <paramref name="suppress"/> is set.</para>
    /// </summary>
    public void WriteListContinuation(bool suppress)
    {
        if (suppress)
            return;
        StartBlock(BlockKind.SpaceBefore);
        writer.WriteText("+", false).NewLine(1);
        tokenizer.MarkPending();
    }

    /// <summary>
    /// <para>Outputs a cross reference to an anchor ID, with the given text.</para>
    /// </summary>
    public void WriteCrossReference(string id, string text, BlockKind flags)
    {
        StartBlock(flags);
        writer.Open("<<", ">>").WriteText(id, false).Comma(false).WriteText(text, false).Close();
    }

    /// <summary>
    /// <para>Outputs any pending list continuation and applies the spacing flags to the current block.</para>
    /// </summary>
    public void StartBlock(BlockKind flags = BlockKind.None)
    {
        FlushPending();
        if (tokenizer != null && tokenizer.ApplyFlags(flags))
            writer.TextSpace();
    }

    /// <summary>
    /// <para>Outputs text with a style applied.</para>
    /// </summary>
    public void WriteFormattedText(string text, EmphasisKind emphasis = EmphasisKind.None, BlockKind flags = BlockKind.None)
    {
        // Leading or trailing whitespace is removed from the text and turned into a spacing flag;
        // the flags are added to those supplied by the caller.
        var trimmedStart = text.TrimStart();
        if (trimmedStart != text)
        {
            text = trimmedStart;
            flags |= BlockKind.SpaceBefore;
        }

        var trimmedEnd = text.TrimEnd();
        if (trimmedEnd != text)
        {
            text = trimmedEnd;
            flags |= BlockKind.SpaceAfter;
        }

        StartBlock(flags);
        var closers = 1;
        // Braces, brackets, paired inline markup characters, replacement sequences such as (C) or
        // "->", and a lone "<" or ">" would be interpreted by AsciiDoc, so such text goes through
        // a passthrough instead of being written as is.
        var needsPassthrough = text.Contains("{") || text.Contains("[") || (text.Length > 1 && (IsStandaloneMatch(text, "**") || IsStandaloneMatch(text, "*") || IsStandaloneMatch(text, "__") || IsStandaloneMatch(text, "_") || IsStandaloneMatch(text, "``") || IsStandaloneMatch(text, "`") || IsStandaloneMatch(text, "##") || IsStandaloneMatch(text, "#") || IsStandaloneMatch(text, "^", false) || IsStandaloneMatch(text, "~", false) || (emphasis == EmphasisKind.Monospace && text.EndsWith("'")))) || (text.Contains("(TM)") || text.Contains("(C)") || text.Contains("(R)")) || (text.Length >= 2 && (text.Contains("--") || text.Contains("<=") || text.Contains("<-") || text.Contains("=>") || text.Contains("->"))) || text == "<" || text == ">";
        switch (emphasis)
        {
            case EmphasisKind.None:
                closers = 0;
                break;
            case EmphasisKind.Bold:
                // Passthrough text is wrapped in plus signs, so the constrained single delimiter
                // is enough; plain text uses the unconstrained double form so it can sit inside
                // words.
                writer.Open(needsPassthrough ? "*" : "**");
                break;
            case EmphasisKind.Italic:
                writer.Open(needsPassthrough ? "_" : "__");
                break;
            case EmphasisKind.Monospace:
                writer.Open(needsPassthrough ? "`" : "``");
                break;
            case EmphasisKind.Underline:
                writer.Open(needsPassthrough ? "[.underline]#" : "[.underline]##", needsPassthrough ? "#" : "##");
                break;
        }

        if (needsPassthrough)
        {
            // The passthrough delimiter must be longer than any run of plus signs in the text, so
            // text containing "++" is wrapped in "+++".
            if (text.Contains("+"))
            {
                if (text.Contains("++"))
                    writer.Open("+++");
                else
                    writer.Open("++");
            }
            else if (tokenizer.Flags != BlockKind.SpaceAround)
                writer.Open("++");
            else
                writer.Open("+");
            ++closers;
        }
        else
        {
            // Without a passthrough, a literal asterisk is written as a character reference so it
            // cannot open or close bold text.
            text = text.Replace("*", "&#42;");
        }

        writer.WriteText(text, false);
        // Closes the passthrough first, then the emphasis, in the reverse order they were opened.
        for (; closers-- > 0;)
            writer.Close();
    }

    /// <summary>
    /// <para>Begins a new list. This method supports nesting, and the 'EndList' method must be eventually called.</para>
    /// </summary>
    public void BeginList(bool ordered)
    {
        FlushPending(false);
        // Shifting pushes one nesting level; starting from 1, the leading bit marks depth and each
        // lower bit says whether that level is ordered.
        listState <<= 1;
        if (ordered)
            listState |= 1;
        // Example: an unordered list inside an ordered one gives 1 -> 3 -> 6, marker "**";
        // combinations with no entry in ListMarkers are rejected.
        if ((listState >= ListMarkers.Length) || (ListMarkers[listState] == null))
            throw new System.Exception("Unsupported list nesting: " + listState);
    }

    /// <summary>
    /// <para>Ends the most recent list created with the 'BeginList' method.</para>
    /// </summary>
    public void EndList(bool suppressContinuation)
    {
        // Popping a level drops the lowest bit; after the outermost list ends, listState is back
        // to 1.
        listState >>= 1;
        if (!suppressContinuation && listState > 1)
        {
            // Writes one "+" per remaining nesting level so the text after the inner list attaches
            // to each enclosing list item; for listState 6 that is two lines.
            for (var level = 1; (listState >> level) > 0; ++level)
            {
                writer.WriteText("+", false).NewLine(1);
                tokenizer.MarkPending();
            }
        }
    }
    /// <summary>
    /// <para>Outputs a new list item marker for the current list.</para>
    /// </summary>
    public void WriteListMarker()
    {
        EnsureInList();
        FlushPending(false);
        writer.WriteText(ListMarkers[listState], false).TextSpace();
        tokenizer.MarkPending();
    }

    public void CheckInList(bool value)
    {
        EnsureInList();
    }

    /// <summary>
    /// <para>Clears any state set by previous method calls.</para>
    /// </summary>
    public void ResetList()
    {
        pendingContinuation = false;
        // 1 is the empty nesting path; BeginList builds on that sentinel bit.
        listState = 1;
        tokenizer.Reset();
    }

    /// <summary>
    /// <para>Outputs any pending list continuation, followed by a line break.</para>
    /// </summary>
    public void WriteLineBreak()
    {
        FlushPending();
        writer.TextSpace();
        tokenizer.MarkPending();
    }

    internal AsciidocListWriter(CodeWriter codeWriter)
    {
        writer = codeWriter;
        tokenizer = new WordTokenizer();
        ResetList();
    }

    internal static bool IsStandaloneMatch(string text, string delimiter, bool checkBoundaries = true)
    {
        // Boundary checks only apply to one-character delimiters, which AsciiDoc treats as
        // constrained markup needing non-word characters around them.
        checkBoundaries &= delimiter.Length == 1;
        var first = text.IndexOf(delimiter);
        if ((first < 0) || (checkBoundaries && IsWordChar(text, first - 1)))
            return false;
        var last = text.LastIndexOf(delimiter);
        // A delimiter that appears only once cannot form a pair, so it counts as no match.
        if ((last < 0) || (first == last) || (checkBoundaries && IsWordChar(text, last + delimiter.Length)))
            return false;
        return true;
    }

    private static bool IsWordChar(string text, int index)
    {
        if ((index < 0) || (index >= text.Length))
            return false;
        // Index positions outside the string count as non-word characters, so a delimiter at
        // either end of the text passes the boundary check.
        return !char.IsWhiteSpace(text[index]) && !char.IsPunctuation(text[index]);
    }

    /// <summary>
    /// Writes the deferred continuation once and clears it; pass false to emit only the line break,
    /// when a new list or item makes the "+" unnecessary.
    /// </summary>
    private void FlushPending(bool withPlus = true)
    {
        if (!pendingContinuation)
            return;
        pendingContinuation = false;
        if (withPlus)
            writer.WriteText("+", false);
        writer.NewLine(1);
        tokenizer.MarkPending();
    }

    private void EnsureInList()
    {
        // Value 1 means no list is open, because of the sentinel bit.
        if (listState == 1)
            throw new System.Exception("ListBegin() has not been called.");
    }

    #region Static Data

    // Each nesting level adds one index bit; a set bit marks an ordered list.
    private static readonly string[] ListMarkers = {
        null, null,
        "*", ".",
        "**", ".",
        "*", "..",
        "***", null, null, null, null, null, "*", "...",
        "****", null, null, null, null, null, null, null, null, null, null, null, null, null, null, "...."
    };

    #endregion
}
