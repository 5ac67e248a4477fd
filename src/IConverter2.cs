/// <summary>Turns an image of a document into the key its rendered page is loaded under.</summary>
internal interface IConverter2
{
    IComparableKey Convert(DocumentView view, ImageNode node);
}
