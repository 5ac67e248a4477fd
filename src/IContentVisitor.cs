/// <summary>Visitor of documentation content nodes.</summary>
internal interface IContentVisitor
{
    void VisitText(TextNode text, object state);

    void VisitLiteral(LiteralNode literal, object state);

    void VisitSeparator(SeparatorNode separator, object state);

    void VisitImage(ImageContentNode image, object state);

    void VisitLink(LinkNode link, object state);

    void VisitSection(SectionNode section, object state);

    void VisitListItem(ListItemNode item, object state);

    void VisitParagraph(ParagraphNode paragraph, object state);

    void VisitLineBreak(LineBreakNode lineBreak, object state);

    void VisitMonospace(MonospaceNode monospace, object state);

    void VisitQuote(QuoteNode quote, object state);
}
