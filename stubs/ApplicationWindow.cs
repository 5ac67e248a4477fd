using System.Threading;

/// <summary>
/// STAND-IN for the operating-system window (a host outside this program), the layer between
/// WindowBase and TopLevelWindow. It opens nothing on a screen: the handle is a number it hands out
/// itself, and the client area, pointer, clip rectangle and cursor live in memory, so the window
/// code runs without a display.
/// </summary>
internal abstract class ApplicationWindow : WindowBase
{
    /// <summary>The open windows by handle.</summary>
    public static readonly ConfigHashMap<nint, ApplicationWindow> WindowsByHandle = new ConfigHashMap<nint, ApplicationWindow>(8);

    private static long lastHandle;

    protected nint windowHandle;

    private Rect clientBounds;

    private Rect cursorClip;

    private Size2 cursorPosition;

    private bool cursorVisible;

    private ChangeKind cursorShape;

    private bool leaveTracked;

    protected ApplicationWindow()
    {
        windowHandle = (nint)Interlocked.Increment(ref lastHandle);
        clientBounds = Rect.FromSize(0, 0, 1024, 768);
        cursorClip = Rect.Infinite;
        cursorVisible = true;
        WindowsByHandle.SetValue(windowHandle, this);
    }

    /// <summary>Captures the pointer for dragging; possible while the window is open.</summary>
    public override bool Undo()
    {
        return windowHandle != 0;
    }

    /// <summary>The client area in screen coordinates.</summary>
    protected override Rect CurrentBounds => clientBounds;

    /// <summary>The buttons held (1 left, 2 right, 4 middle): with no pointer device, none.</summary>
    protected override int StyleFlags => 0;

    /// <summary>The rectangle the pointer is kept in.</summary>
    protected override Rect WindowBounds
    {
        get { return cursorClip; }
        set { cursorClip = value; }
    }

    /// <summary>The pointer in screen coordinates, held inside the clip rectangle.</summary>
    protected override Size2 WindowPosition
    {
        get { return cursorPosition; }
        set { cursorPosition = cursorClip.IsEmpty ? value : cursorClip.Clamp(value); }
    }

    /// <summary>Shows (true) or hides the pointer.</summary>
    protected override bool SuppressLayout
    {
        set { cursorVisible = value; }
    }

    protected override void ApplyCursor(ChangeKind cursor)
    {
        cursorShape = cursor;
    }

    /// <summary>Asks to be told when the pointer leaves the client area (it never does without a screen).</summary>
    protected override void OnShown()
    {
        leaveTracked = true;
    }
}
