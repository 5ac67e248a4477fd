/// <summary>
/// Writes the blocks of documentation content as Asciidoc: paragraphs, list items, sections and
/// nested blocks, with list continuations handled by <see cref="AsciidocListWriter"/>.
/// </summary>
internal sealed class AsciidocContentWriter
{
    private readonly CodeWriter output;
    private readonly AsciidocListWriter blocks;

    internal AsciidocContentWriter(CodeWriter output)
    {
        this.output = output;
        blocks = new AsciidocListWriter(output);
    }

    /// <summary>Applies the spacing flags of an inline element about to be written.</summary>
    public void BeginBlock(BlockKind kind) => blocks.StartBlock(kind);

    /// <summary>Writes a literal block: the text as it is, in a listing.</summary>
    public void WriteLiteral(string text) => blocks.WriteSourceBlock(text, false);

    /// <summary>Writes a separator line between blocks.</summary>
    public void WriteSeparator(bool last) => blocks.WriteThematicBreak(last);

    /// <summary>Writes a link to an outside address, as address[text].</summary>
    public void WriteLink(string address, string text, BlockKind kind)
    {
        blocks.StartBlock(kind);
        output.Write(address, false).OpenBracket().Write(text, false).Close();
    }

    /// <summary>Starts a section: a run of blocks, set apart from what came before.</summary>
    public void BeginSection() => blocks.CloseBlock();

    /// <summary>Ends a section; unless it is the last block, a blank line or list continuation follows.</summary>
    public void EndSection(bool last) => blocks.EndListItem(last);

    /// <summary>Starts a list item: a one-item list of the kind, with its marker.</summary>
    public void BeginListItem(bool ordered)
    {
        blocks.BeginList(ordered);
        blocks.WriteListMarker();
    }

    /// <summary>Ends a list item; the last item of its parent gets no continuation.</summary>
    public void EndListItem(bool last) => blocks.EndList(last);

    /// <summary>Starts a paragraph, writing any pending list continuation.</summary>
    public void BeginParagraph() => blocks.CloseBlock();

    /// <summary>Ends a paragraph (see <see cref="AsciidocListWriter.EndListItem"/>).</summary>
    public void EndParagraph(bool last) => blocks.EndListItem(last);

    /// <summary>Writes a line break; a break that ends its paragraph needs none.</summary>
    public void WriteLineBreak(bool last)
    {
        if (!last)
            blocks.WriteLineBreak();
    }

    /// <summary>Writes monospace text as a listing, with an optional language.</summary>
    public void WriteMonospace(string text, bool last, string language) => blocks.WriteSourceBlock(text, last, language);

    /// <summary>Starts a nested block (quote, sidebar, example): inside a list it is attached with a continuation.</summary>
    public void BeginNested() => blocks.WriteListContinuation(!blocks.IsNested);

    /// <summary>Writes a run of text with its emphasis and spacing.</summary>
    public void WriteText(string text, EmphasisKind style, BlockKind flags) => blocks.WriteFormattedText(text, style, flags);
}
