using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Main window built on a native Win32 handle. It supports title, maximize, full-screen and
/// restore, and pumps its own messages.
/// </summary>
[ApiId("45CDDAE8-BD79-4FA6-B5A7-33B178FE8207")]
internal sealed class TopLevelWindow : ApplicationWindow
{
    public override bool IsTopLevel
    {
        get { return true; }
    }

    public override WindowShowState WindowState
    {
        get { return state; }
    }

    public override string Title
    {
        get
        {
            string a = null;
            if (StateExtensions.IsStarted(this))
            {
                if (PlatformInfo.IsWindowsApi)
                {
                    int b = NativeMethods.GetWindowTextLength(this.windowHandle);
                    if (b > 0)
                    {
                        StringBuilder c = new StringBuilder(b);
                        // The text is accepted only when the copied length equals the reported
                        // length; otherwise the default title is used.
                        if (NativeMethods.GetWindowText(this.windowHandle, c, b + 1) == b)
                        {
                            a = c.ToString();
                        }
                    }
                }
                else
                {
                    throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.Title");
                }
            }

            return TopLevelWindow.NormalizeTitle(a);
        }
        set
        {
            if (!StateExtensions.IsStarted(this))
            {
                return;
            }

            string a = TopLevelWindow.NormalizeTitle(value);
            if (PlatformInfo.IsWindowsApi)
            {
                NativeMethods.SetWindowText(this.windowHandle, a);
            }
            else
            {
                throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.Title");
            }
        }
    }

    /// <summary>
    /// Runs the update callback, then drains every queued message for this handle before the base
    /// repeat and invalidation check.
    /// </summary>
    public override bool Redo()
    {
        if (this.updateCallback != null)
        {
            this.updateCallback(this);
        }

        if (PlatformInfo.IsWindowsApi)
        {
            while (true)
            {
                NativeMethods.NativeMessage a;
                if (!NativeMethods.PeekMessage(out a, this.windowHandle, 0, 0, 1))
                {
                    break;
                }

                NativeMethods.TranslateMessage(ref a);
                NativeMethods.DispatchMessage(ref a);
            }
        }
        else
        {
            throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.ProcessSystemMessages");
        }

        return base.Redo();
    }

    /// <summary>
    /// A negative dimension means maximize and a zero dimension means full-screen; any other size
    /// restores to the saved normal bounds. A request that matches the current state does nothing.
    /// </summary>
    public override void Resize(Size2 a)
    {
        WindowShowState b = this.WindowState;
        bool fullScreen;
        bool maximize = a.X < 0 || a.Y < 0;
        if (maximize && b == WindowShowState.Maximized)
        {
            return;
        }

        fullScreen = !maximize && (a.X == 0 || a.Y == 0);
        if (fullScreen && b == WindowShowState.FullScreen)
        {
            return;
        }

        if (PlatformInfo.IsWindowsApi)
        {
            if (fullScreen)
            {
                // Style 0 removes the border and caption, and show command 3 maximizes, so the
                // borderless window fills the screen.
                NativeMethods.SetWindowLongPtr(this.windowHandle, -16, (nint) 0);
                NativeMethods.ShowWindow(this.windowHandle, 3);
                return;
            }

            NativeMethods.NativeRect e;
            e.Left = this.savedBounds.Left;
            e.Top = this.savedBounds.Top;
            // The saved rect is treated as inclusive, so 1 is added to reach Win32's exclusive
            // right and bottom edges.
            e.Right = this.savedBounds.Right + 1;
            e.Bottom = this.savedBounds.Bottom + 1;
            // Client bounds are grown to outer bounds using the same style that is then applied.
            NativeMethods.AdjustWindowRect(ref e, 0x0cf0000, false);
            NativeMethods.SetWindowLongPtr(this.windowHandle, -16, (nint) 0x0cf0000);
            NativeMethods.SetWindowPos(this.windowHandle, IntPtr.Zero, e.Left, e.Top, e.Right - e.Left,
                e.Bottom - e.Top, 1032);

            NativeMethods.ShowWindow(this.windowHandle, maximize ? 3 : 1);
        }
        else
        {
            throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.Resize");
        }
    }

    /// <summary>
    /// Leaves full-screen for the last normal or maximized state. A maximized window is restored to
    /// normal. A window that is already normal does nothing.
    /// </summary>
    public override void Save()
    {
        WindowShowState a = this.WindowState;
        if (a == WindowShowState.FullScreen)
        {
            if (this.savedState == WindowShowState.Maximized)
            {
                this.Resize(new Size2(-1, -1));
                return;
            }

            if (this.savedState != WindowShowState.Normal)
            {
                return;
            }
        }
        else if (a == WindowShowState.Normal)
        {
            return;
        }

        this.Resize(this.savedBounds.Size);
    }

    protected override void ReleaseResources()
    {
        ApplicationWindow.WindowsByHandle.Remove(this.windowHandle, null);
        if (PlatformInfo.IsWindowsApi)
        {
            if (this.windowHandle != 0)
            {
                NativeMethods.DestroyWindow(this.windowHandle);
            }

            // The window class is unregistered only when no handles remain registered.
            if (ApplicationWindow.WindowsByHandle.Count == 0)
            {
                NativeMethods.UnregisterClass("Solvedex.Engine.Application.ApplicationWindow",
                    NativeMethods.GetModuleHandle((string) null));
            }
        }
        else
        {
            throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.DisposeResources");
        }

        this.windowHandle = 0;
        this.updateCallback = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Normal bounds and state are saved only while not full-screen or minimized, so Save can
    /// return to them.
    /// </summary>
    protected override void OnWindowPosChanging()
    {
        base.OnWindowPosChanging();
        this.state = this.QueryState();
        if (this.state == WindowShowState.Normal)
        {
            this.savedBounds = this.CurrentBounds;
        }

        if (this.state == WindowShowState.Normal || this.state == WindowShowState.Maximized)
        {
            this.savedState = this.state;
        }
    }

    /// <summary>
    /// The replacement window is created from the old style and rect before the old handle is
    /// destroyed, so a failed create leaves the current window intact.
    /// </summary>
    protected override void RecreateNativeWindow()
    {
        if (PlatformInfo.IsWindowsApi)
        {
            nint a;
            NativeMethods.WindowInfo b = new NativeMethods.WindowInfo();
            b.Size = (uint) Marshal.SizeOf<NativeMethods.WindowInfo>();
            NativeMethods.GetWindowInfo(this.windowHandle, ref b);
            a = NativeMethods.CreateWindowEx(0, "Solvedex.Engine.Application.ApplicationWindow",
                this.Title, b.Style, b.WindowRect.Left, b.WindowRect.Top, b.WindowRect.Right - b.WindowRect.Left,
                b.WindowRect.Bottom - b.WindowRect.Top, 0, 0, NativeMethods.GetModuleHandle((string) null),
                IntPtr.Zero);

            if (a == 0)
            {
                throw GraphicsException.Create("ApplicationWindow_TopLevel.RecreateNativeWindow",
                    "CreateWindowEx");
            }

            NativeMethods.DestroyWindow(this.windowHandle);
            ApplicationWindow.WindowsByHandle.Remove(this.windowHandle, null);
            this.windowHandle = a;
            ApplicationWindow.WindowsByHandle.SetValue(this.windowHandle, this);
        }
        else
        {
            throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.RecreateNativeWindow");
        }
    }

    private static string NormalizeTitle(string a)
    {
        if (StringUtil.IsNullOrEmpty(a))
        {
            return EngineInfo.Instance.ToString();
        }

        return a;
    }

    private WindowShowState QueryState()
    {
        if (PlatformInfo.IsWindowsApi)
        {
            NativeMethods.WindowInfo a = new NativeMethods.WindowInfo();
            a.Size = (uint) Marshal.SizeOf<NativeMethods.WindowInfo>();
            if (NativeMethods.GetWindowInfo(this.windowHandle, ref a))
            {
                // Without a caption bit the window is treated as full-screen. This check comes
                // before the maximized and minimized checks.
                if ((a.Style & 8388608) == 0)
                {
                    return WindowShowState.FullScreen;
                }

                if ((a.Style & 16777216) != 0)
                {
                    return WindowShowState.Maximized;
                }

                if ((a.Style & 536870912) != 0)
                {
                    return WindowShowState.Minimized;
                }
            }

            return WindowShowState.Normal;
        }

        throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.State");
    }

    public static readonly LogChannel Log =
        LogFactory.GetLog("Solvedex.Engine.Application.ApplicationWindow_TopLevel");

    [Skip] private Rect savedBounds;
    [Skip] private WindowShowState savedState;
    private TypedCallback<IDocumentModel> updateCallback;
    private WindowShowState state;
}
