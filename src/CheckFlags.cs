using System;

/// <summary>
/// Per-draw options of a model submitted to the render surfaces.
/// </summary>
[Flags]
internal enum CheckFlags
{
    None = 0,
    Highlight = 1,
    NoShadow = 2,
    Unshaded = 4,
    Animated = 8,
}
