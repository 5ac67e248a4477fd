internal interface IDocumentSource
{
}
