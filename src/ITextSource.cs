/// <summary>
/// A node that stands for a piece of text.
/// </summary>
internal interface ITextSource
{
    string Text2 { get; }
}
