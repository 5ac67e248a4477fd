/// <summary>
/// Exposes one Rect, Content; IDocumentNode and IPanel both inherit it.
/// </summary>
internal interface IContentHolder
{
	Rect Content { get; }
}
