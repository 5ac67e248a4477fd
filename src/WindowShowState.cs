/// <summary>Show state of a top-level window.</summary>
internal enum WindowShowState
{
    Normal = 0,
    Minimized = 1,
    Maximized = 2,
    FullScreen = 3
}
