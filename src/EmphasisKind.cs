/// <summary>
/// The style of an inline text run.
/// </summary>
internal enum EmphasisKind
{
    None = 0,
    Normal = 0,
    Bold = 1,
    Italic = 2,
    Monospace = 3,
    Code = 3,
    Underline = 4
}
