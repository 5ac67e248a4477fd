/// <summary>A document window.</summary>
internal interface IDocumentModel
{
}
