using System;

/// <summary>Alignment of text and docking of widgets (horizontal and vertical parts), plus the fill kind of an axis.</summary>
[Flags]
internal enum TextFlags
{
    None = 0,
    Left = 1,
    Right = 2,
    Center = 3,
    HorizontalMask = 3,
    Top = 4,
    Bottom = 8,
    Middle = 12,
    VCenter = 12,
    VerticalMask = 12,
    Default = Left | Top,
    Baseline = 16,
    Expand = 32,
    AxisMeasureFillAmountFixed = 0x100,
    AxisMeasureFillAmountFractional = 0x200,
    AxisMeasureFillAmountIndependant = 0x300,
    AxisMeasureFillAmountParent = 0x400,
    AxisMeasureFillAmountCombined = 0x500,
    AxisHorisontalMask = 0x700,
    AxisVerticalMask = 0x700
}
