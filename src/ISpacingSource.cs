/// <summary>
/// An inline run that tells whether a space stood before or after it (see WordTokenizer.ApplyState).
/// </summary>
internal interface ISpacingSource
{
    BlockKind Spacing { get; }
}
