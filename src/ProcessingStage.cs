/// <summary>The kind of an input event.</summary>
internal enum ProcessingStage
{
    None = 0,
    Start = 1,
    Terminator = 2,
    Separator = 3,
    /// <summary>A typed character.</summary>
    Symbol = 4,
    Typed = 4,
    CharInput = 4,
    /// <summary>A click (press and release).</summary>
    Single = 5,
    Click = 5,
    /// <summary>The click phase under CameraController's name: a click of a slot or of Escape leaves free mode.</summary>
    Wheel = 5,
    /// <summary>A key or button went down.</summary>
    Alt = 6,
    Pressed = 6,
    Press = 6,
    KeyDown = 6,
    PointerDown = 6,
    /// <summary>A key or button went up.</summary>
    Wide = 7,
    Released = 7,
    Release = 7,
    /// <summary>A key repeat.</summary>
    Final = 8,
    KeyRepeat = 8,
    /// <summary>A wheel scroll.</summary>
    Range = 9,
    Scrolled = 9,
    /// <summary>The pointer entered.</summary>
    First = 10,
    Entered = 10,
    PointerEnter = 10,
    /// <summary>The pointer left.</summary>
    Second = 11,
    PointerLeave = 11,
    PointerExit = 11,
    Leave = 11,
    Moved = 12,
    Move = 12,
    PointerMove = 12,
    IdentityChange = 13,
    IdentitySynchronize = 14,
    /// <summary>The window is asked to close.</summary>
    Close = 15,
    /// <summary>A worker is asked to stop.</summary>
    Exit = 16
}
