using System;

internal enum BlendMode4
{
    Normal,
    Replace,
    Add,
    Subtract,
    Multiply,
    Divide,
    Mask,
    Intersect,
    Erase,
    Alpha,
    SourceOver,
    // Source-over blending is the default op: the colour-operation table (PackedColor.ColorOperations)
    // registers it as "Blend" and config defaults name it Normal.
    Blend = Normal,
}
