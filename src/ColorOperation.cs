using System;

internal enum ColorOperation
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
    SourceOver,
    // Source-over blending is the default op: the colour-operation table (PackedColor.ColorOperations)
    // registers it as "Blend", config defaults name it Normal and pyramid blends Alpha.
    Blend = Normal,
    Alpha = Normal,
}
