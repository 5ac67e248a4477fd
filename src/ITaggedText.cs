/// <summary>A widget or item that shows a text.</summary>
internal interface ITaggedText
{
}
