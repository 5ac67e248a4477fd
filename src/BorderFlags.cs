using System;

/// <summary>Rounded corners of a box; the edge names are the two corners of that edge.</summary>
[Flags]
internal enum BorderFlags
{
    None = 0,
    TopLeft = 1,
    TopRight = 2,
    BottomLeft = 4,
    BottomRight = 8,
    Top = TopLeft | TopRight,
    Bottom = BottomLeft | BottomRight,
    Left = TopLeft | BottomLeft,
    Right = TopRight | BottomRight,
    All = 15
}
