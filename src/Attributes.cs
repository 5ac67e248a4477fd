using System;

/// <summary>
/// The interpolation and storage qualifiers a shader field or parameter takes from its "With"
/// attribute; the names are those the attribute spells.
/// </summary>
[Flags]
internal enum Attributes
{
    None = 0,
    Linear = 1,
    Centroid = 2,
    NoPerspective = 4,
    Sample = 8,
    GroupShared = 16
}
