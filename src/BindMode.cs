using System;

/// <summary>The axes a widget stretches or binds along.</summary>
[Flags]
internal enum BindMode
{
    None = 0,
    Horizontal = 1,
    AxisHorisontal = 1,
    Vertical = 2,
    AxisVertical = 2,
    Both = 3,
    Stretch = 3,
    Fill = 3
}
