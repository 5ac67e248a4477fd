/// <summary>Visitor of documentation content nodes.</summary>
internal interface IContentVisitor
{
    void VisitText(TextNode text, object state);
}
