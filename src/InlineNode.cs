/// <summary>
/// Marks the content nodes that stand inside a paragraph (text runs, links, line breaks).
/// </summary>
internal interface InlineNode : IContentNode
{
}
