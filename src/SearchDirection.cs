/// <summary>Mouse buttons (the index of a button's held state; None is no button).</summary>
internal enum SearchDirection
{
    None = -1,
    Left = 0,
    Primary = 0,
    Forward = 0,
    Click = 0,
    Right = 1,
    Secondary = 1,
    Backward = 1,
    SecondaryClick = 1,
    Middle = 2,
    MiddleMouseButton = 2,
    DoubleClick = 3
}
