using System;

/// <summary>Modifier keys and mouse buttons held during an input event.</summary>
[Flags]
internal enum CodeFlags
{
    /// <summary>No modifiers; Pressed, Primary and Up ask for a plain (unmodified) input.</summary>
    None = 0,
    Pressed = 0,
    Primary = 0,
    Up = 0,
    Control = 1,
    FlagOne = 1,
    Shift = 2,
    FlagTwo = 2,
    Alt = 4,
    FlagFour = 4,
    ModifierMask = 7,
    LeftButton = 8,
    PrimaryButton = 8,
    Down = 8,
    RightButton = 16,
    MiddleButton = 32,
    ButtonMask = 56,
    Dragging = 64,
    Forwarded = 128,
    Wheel = 256,
    /// <summary>Everything but the modifier keys.</summary>
    SymbolMask = ~ModifierMask
}
