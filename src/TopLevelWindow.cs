/*
 * Top-level ApplicationWindow backed by a Win32 window handle; each native operation throws an
 * unsupported-platform error when PlatformInfo.IsWindowsApi is false. OnWindowPosChanging caches
 * the queried window state, along with the last normal bounds and the last normal-or-maximized
 * state. Resize and Save use these records to switch between full-screen, maximized and normal.
 * Redo pumps this window's pending messages before the base handling runs, and WindowsByHandle is
 * kept in step with windowHandle on recreation and release.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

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
        // Native text is read only once the window is started. The buffer call passes length + 1,
        // and the text is kept only if the copied count equals length; otherwise NormalizeTitle's
        // fallback is returned.
        get
        {
            string text = null;
            if (StateExtensions.IsStarted(this))
            {
                if (PlatformInfo.IsWindowsApi)
                {
                    int length = NativeMethods.GetWindowTextLength(this.windowHandle);
                    if (length > 0)
                    {
                        StringBuilder buffer = new StringBuilder(length);
                        if (NativeMethods.GetWindowText(this.windowHandle, buffer, length + 1) == length)
                        {
                            text = buffer.ToString();
                        }
                    }
                }
                else
                {
                    throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.Title");
                }
            }

            return TopLevelWindow.NormalizeTitle(text);
        }
        set
        {
            // Before the window is started, a new title is dropped rather than stored for later.
            if (!StateExtensions.IsStarted(this))
            {
                return;
            }

            string text = TopLevelWindow.NormalizeTitle(value);
            if (PlatformInfo.IsWindowsApi)
            {
                NativeMethods.SetWindowText(this.windowHandle, text);
            }
            else
            {
                throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.Title");
            }
        }
    }

    /// <summary>
    /// Runs updateCallback first, then removes and dispatches every message queued for this handle
    /// until PeekMessage reports none, and finally returns the base result.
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
                NativeMethods.NativeMessage message;
                if (!NativeMethods.PeekMessage(out message, this.windowHandle, 0, 0, 1))
                {
                    break;
                }

                NativeMethods.TranslateMessage(ref message);
                NativeMethods.DispatchMessage(ref message);
            }
        }
        else
        {
            throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.ProcessSystemMessages");
        }

        return base.Redo();
    }

    /// <summary>
    /// The size only selects the mode. Any negative component maximizes; otherwise any zero
    /// component goes full screen. A positive size restores normal mode at savedBounds, not at the
    /// given size, so (-1, -1) maximizes and (0, 600) goes full screen. The maximize and
    /// full-screen requests return early when the window is already in that state; the normal
    /// request always reapplies.
    /// </summary>
    public override void Resize(Size2 size)
    {
        WindowShowState current = this.WindowState;
        bool fullScreen;
        bool maximize = size.X < 0 || size.Y < 0;
        if (maximize && current == WindowShowState.Maximized)
        {
            return;
        }

        fullScreen = !maximize && (size.X == 0 || size.Y == 0);
        if (fullScreen && current == WindowShowState.FullScreen)
        {
            return;
        }

        if (PlatformInfo.IsWindowsApi)
        {
            if (fullScreen)
            {
                // Full screen writes zero where the normal path writes 0x0cf0000, then shows the
                // window with the same command the maximize path uses.
                NativeMethods.SetWindowLongPtr(this.windowHandle, -16, (nint) 0);
                NativeMethods.ShowWindow(this.windowHandle, 3);
                return;
            }

            NativeMethods.NativeRect rect;
            rect.Left = this.savedBounds.Left;
            rect.Top = this.savedBounds.Top;
            // One is added to Right and Bottom, so a savedBounds Right of 639 becomes 640.
            // AdjustWindowRect then grows the rectangle by the frame for the given style, and
            // SetWindowPos receives the resulting width and height.
            rect.Right = this.savedBounds.Right + 1;
            rect.Bottom = this.savedBounds.Bottom + 1;
            NativeMethods.AdjustWindowRect(ref rect, 0x0cf0000, false);
            NativeMethods.SetWindowLongPtr(this.windowHandle, -16, (nint) 0x0cf0000);
            NativeMethods.SetWindowPos(this.windowHandle, IntPtr.Zero, rect.Left, rect.Top, rect.Right - rect.Left,
                rect.Bottom - rect.Top, 1032);

            NativeMethods.ShowWindow(this.windowHandle, maximize ? 3 : 1);
        }
        else
        {
            throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.Resize");
        }
    }

    /// <summary>
    /// From full screen, restores maximized or normal according to savedState. From maximized or
    /// minimized, resizes to savedBounds.Size, which Resize treats as normal when both sides are
    /// positive. In normal state, or full screen with any other savedState, it does nothing.
    /// </summary>
    public override void Save()
    {
        WindowShowState current = this.WindowState;
        if (current == WindowShowState.FullScreen)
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
        else if (current == WindowShowState.Normal)
        {
            return;
        }

        this.Resize(this.savedBounds.Size);
    }

    /// <summary>
    /// The handle leaves WindowsByHandle first, so the count check shows whether any other window
    /// still needs the shared class before it is unregistered.
    /// </summary>
    protected override void ReleaseResources()
    {
        ApplicationWindow.WindowsByHandle.Remove(this.windowHandle, null);
        if (PlatformInfo.IsWindowsApi)
        {
            if (this.windowHandle != 0)
            {
                NativeMethods.DestroyWindow(this.windowHandle);
            }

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
    /// The base runs first, then the queried state is cached for WindowState. savedBounds follows
    /// only normal-state moves, and savedState ignores full screen and minimized, so Resize and
    /// Save can return to the last normal layout.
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
    /// The replacement is created before the old window is destroyed, using the old style, outer
    /// rectangle and current Title. If creation fails, the exception leaves the old handle and its
    /// map entry untouched; only after success is the old window destroyed and the map entry moved
    /// to the new handle.
    /// </summary>
    protected override void RecreateNativeWindow()
    {
        if (PlatformInfo.IsWindowsApi)
        {
            nint handle;
            NativeMethods.WindowInfo info = new NativeMethods.WindowInfo();
            info.Size = (uint) Marshal.SizeOf<NativeMethods.WindowInfo>();
            NativeMethods.GetWindowInfo(this.windowHandle, ref info);
            handle = NativeMethods.CreateWindowEx(0, "Solvedex.Engine.Application.ApplicationWindow",
                this.Title, info.Style, info.WindowRect.Left, info.WindowRect.Top, info.WindowRect.Right - info.WindowRect.Left,
                info.WindowRect.Bottom - info.WindowRect.Top, 0, 0, NativeMethods.GetModuleHandle((string) null),
                IntPtr.Zero);

            if (handle == 0)
            {
                throw GraphicsException.Create("ApplicationWindow_TopLevel.RecreateNativeWindow",
                    "CreateWindowEx");
            }

            NativeMethods.DestroyWindow(this.windowHandle);
            ApplicationWindow.WindowsByHandle.Remove(this.windowHandle, null);
            this.windowHandle = handle;
            ApplicationWindow.WindowsByHandle.SetValue(this.windowHandle, this);
        }
        else
        {
            throw PlatformInfo.UnsupportedPlatformError("ApplicationWindow_TopLevel.RecreateNativeWindow");
        }
    }

    /// <summary>
    /// Null or empty titles become the engine info string, so Title never returns an empty value.
    /// </summary>
    private static string NormalizeTitle(string title)
    {
        if (StringUtil.IsNullOrEmpty(title))
        {
            return EngineInfo.Instance.ToString();
        }

        return title;
    }

    /// <summary>
    /// Three style bits are tested in fixed order, and the first match wins. A missing first bit
    /// means FullScreen, then a set second bit means Maximized, then a set third bit means
    /// Minimized. When no test matches, or GetWindowInfo fails, the state is Normal.
    /// </summary>
    private WindowShowState QueryState()
    {
        if (PlatformInfo.IsWindowsApi)
        {
            NativeMethods.WindowInfo info = new NativeMethods.WindowInfo();
            info.Size = (uint) Marshal.SizeOf<NativeMethods.WindowInfo>();
            if (NativeMethods.GetWindowInfo(this.windowHandle, ref info))
            {
                if ((info.Style & 8388608) == 0)
                {
                    return WindowShowState.FullScreen;
                }

                if ((info.Style & 16777216) != 0)
                {
                    return WindowShowState.Maximized;
                }

                if ((info.Style & 536870912) != 0)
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
    /// <summary>
    /// Invoked with this window at the start of each Redo; cleared on release.
    /// </summary>
    private TypedCallback<IDocumentModel> updateCallback;
    /// <summary>
    /// Cached by OnWindowPosChanging and returned by WindowState without a native query.
    /// </summary>
    private WindowShowState state;
}
