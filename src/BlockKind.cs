using System;

/// <summary>
/// The spacing of an inline run: whether a space stood (or is wanted) before or after it. The
/// several names of one flag come from the writers that use it.
/// </summary>
[Flags]
internal enum BlockKind
{
    None = 0,
    StartSpaced = 1,
    LeadingSpace = 1,
    SpaceBefore = 1,
    TrimStart = 1,
    EndSpaced = 2,
    TrailingSpace = 2,
    SpaceAfter = 2,
    TrimEnd = 2,
    SpaceAround = 3,
    /// <summary>Text that runs on inside a paragraph; asks for no space of its own.</summary>
    Inline = 4
}
