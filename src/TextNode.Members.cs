internal sealed partial class TextNode
{
    /// <summary>Same as <see cref="Flags"/>: the spaces trimmed at either end of the run.</summary>
    BlockKind ISpacingSource.Spacing => flags;
}
