/// <summary>
/// Where a line stands relative to a delimited region of source text.
/// </summary>
internal enum LineState
{
    Outside,
    Begin,
    Inside,
    End
}
