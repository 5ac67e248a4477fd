/// <summary>
/// The inline styles of documentation text.
/// </summary>
internal enum TextStyle
{
    Bold,
    Italic,
    Monospaced,
    Underline
}
