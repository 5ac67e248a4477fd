/// <summary>Turns an image of a document into the key its rendered page is loaded under.</summary>
internal interface IPageKeyConverter
{
    IComparableKey Convert(DocumentView view, ImageNode node);
}
