/// <summary>Whether a documentation paragraph is plain text or a heading, and of which level.</summary>
internal enum HeadingLevel
{
    Paragraph = 0,
    Header1 = 1,
    Header2 = 2,
    Header3 = 3
}
