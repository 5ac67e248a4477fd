using System;

internal enum BlendMode4
{
    Normal,
    Replace,
    Add,
    Subtract,
    Multiply,
    Divide,
    Blend,
    Mask,
    Intersect,
    Erase,
    Alpha,
    SourceOver,
}
