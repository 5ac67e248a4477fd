/*
 * Win32 entry points from user32, kernel32 and gdi32 for windows, the message loop, cursor, focus,
 * clipboard, device contexts and pixel formats, plus structs laid out like their native
 * counterparts and passed by ref or out. Several calls come in pairs that callers must keep in
 * order: OpenClipboard before the other clipboard calls and CloseClipboard after, GlobalLock
 * before GlobalUnlock, GetDC before ReleaseDC. Entries marked SetLastError let callers read the
 * Win32 error through Marshal.GetLastWin32Error after a failure.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressUnmanagedCodeSecurity]
internal static class NativeMethods {
    /// <summary>
    /// Window procedure signature; nint keeps handles and message parameters pointer-sized in both
    /// 32- and 64-bit processes.
    /// </summary>
    public delegate nint WndProc(nint hWnd, int message, nint wParam, nint lParam);

    /// <summary>
    /// Held in a static field so the delegate stays reachable; a callback handed to native code
    /// must not be collected while it can still be called.
    /// </summary>
    internal static readonly WndProc DefaultWindowProc = new WndProc(DefWindowProc);

    /// <summary>
    /// Returns 0 on failure; the explicit W entry point matches the Unicode string marshalling.
    /// </summary>
    [DllImport("user32", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CreateWindowExW")]
    public static extern nint CreateWindowEx(uint exStyle, string className, string windowName, uint style, int x, int y, int width, int height, nint parent, nint menu, nint instance, nint param);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool AdjustWindowRect(ref NativeRect rect, uint style, bool hasMenu);
    [DllImport("user32")]
    internal static extern bool ClientToScreen(nint hWnd, out NativePoint point);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool ClipCursor(ref NativeRect rect);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool CloseClipboard();
    [DllImport("user32", CharSet = CharSet.Unicode)]
    internal static extern bool DispatchMessage(ref NativeMessage message);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool EmptyClipboard();
    [DllImport("user32", SetLastError = true)]
    internal static extern nint GetClipboardData(uint format);
    /// <summary>
    /// DefaultWindowProc wraps this, so messages a window does not handle can fall through to
    /// default handling.
    /// </summary>
    [DllImport("user32", CharSet = CharSet.Unicode, EntryPoint = "DefWindowProcW")]
    public static extern nint DefWindowProc(nint hWnd, int message, nint wParam, nint lParam);
    [DllImport("user32", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "DestroyWindow")]
    public static extern bool DestroyWindow(nint hWnd);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool GetClipCursor(out NativeRect rect);
    [DllImport("user32", SetLastError = true)]
    public static extern bool GetClientRect(nint hWnd, out NativeRect rect);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool GetCursorPos(out NativePoint point);
    [DllImport("user32", SetLastError = true)]
    internal static extern nint GetDC(nint hWnd);
    /// <summary>
    /// A null name returns the handle of the executable that started the process.
    /// </summary>
    [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "GetModuleHandleW")]
    public static extern nint GetModuleHandle(string moduleName);
    [DllImport("user32", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "UnregisterClassW")]
    public static extern bool UnregisterClass(string className, nint instance);
    [DllImport("user32")]
    internal static extern nint GetFocus();
    /// <summary>
    /// A negative result means the key is down; the low bit reports toggle state such as Caps Lock.
    /// </summary>
    [DllImport("user32")]
    internal static extern short GetKeyState(int virtualKey);
    [DllImport("user32")]
    internal static extern int GetSystemMetrics(int index);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool GetWindowInfo(nint hWnd, ref WindowInfo info);
    /// <summary>
    /// maxCount includes the terminating null, so the builder needs GetWindowTextLength plus one
    /// characters.
    /// </summary>
    [DllImport("user32", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern int GetWindowText(nint hWnd, StringBuilder text, int maxCount);
    [DllImport("user32", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern int GetWindowTextLength(nint hWnd);
    /// <summary>
    /// The returned pointer is valid only until the matching GlobalUnlock.
    /// </summary>
    [DllImport("kernel32", SetLastError = true)]
    internal static extern nint GlobalLock(nint handle);
    [DllImport("kernel32", SetLastError = true)]
    internal static extern bool GlobalUnlock(nint handle);
    /// <summary>
    /// cursorName is nint so a predefined cursor identifier can be passed as an integer with a zero
    /// instance.
    /// </summary>
    [DllImport("user32", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern nint LoadCursor(nint instance, nint cursorName);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool OpenClipboard(nint owner);
    /// <summary>
    /// Returns false at once when no message is waiting, so a loop can keep working; calling
    /// TranslateMessage before DispatchMessage produces character messages.
    /// </summary>
    [DllImport("user32", CharSet = CharSet.Unicode)]
    internal static extern bool PeekMessage(out NativeMessage message, nint hWnd, uint filterMin, uint filterMax, uint removeFlags);
    [DllImport("user32", SetLastError = true)]
    internal static extern int ReleaseDC(nint hWnd, nint hDC);
    /// <summary>
    /// On success the system owns the handle, and the caller must not free it.
    /// </summary>
    [DllImport("user32", SetLastError = true)]
    internal static extern nint SetClipboardData(uint format, nint data);
    [DllImport("user32")]
    internal static extern nint SetCursor(nint cursor);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool SetCursorPos(int x, int y);
    [DllImport("user32", SetLastError = true)]
    internal static extern nint SetFocus(nint hWnd);
    [DllImport("gdi32", SetLastError = true)]
    internal static extern bool SetPixelFormat(nint hDC, int format, nint descriptor);
    [DllImport("gdi32", SetLastError = true)]
    public static extern bool SwapBuffers(nint hDC);
    [DllImport("user32", SetLastError = true, CharSet = CharSet.Unicode)]
    internal static extern nint SetWindowLongPtr(nint hWnd, int index, nint value);
    [DllImport("user32", SetLastError = true)]
    internal static extern bool SetWindowPos(nint hWnd, nint insertAfter, int x, int y, int width, int height, uint flags);
    [DllImport("user32", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "SetWindowTextW")]
    internal static extern bool SetWindowText(nint hWnd, string text);
    /// <summary>
    /// Adjusts a display counter and returns it; the cursor shows only while the counter is zero or
    /// more.
    /// </summary>
    [DllImport("user32")]
    internal static extern int ShowCursor(bool show);
    [DllImport("user32")]
    internal static extern bool ShowWindow(nint hWnd, int command);
    /// <summary>
    /// Size must hold the struct size before the call.
    /// </summary>
    [DllImport("user32", SetLastError = true)]
    internal static extern bool TrackMouseEvent(ref TrackMouseEventInfo info);
    [DllImport("user32")]
    internal static extern bool TranslateMessage(ref NativeMessage message);

    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Global")]
    public struct NativeRect {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    [SuppressMessage("ReSharper", "NotAccessedField.Local")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public struct NativeMessage {
        private readonly nint Window;
        private readonly uint Message;
        private readonly nint WParam;
        private readonly nint LParam;
        private readonly uint Time;
        private readonly NativePoint Point;
        private readonly uint Private;
    }

    [SuppressMessage("ReSharper", "NotAccessedField.Local")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Global")]
    internal struct NativePoint {
        public readonly int X;
        public readonly int Y;
    }

    [SuppressMessage("ReSharper", "NotAccessedField.Local")]
    internal struct TrackMouseEventInfo {
        public uint Size;
        public uint Flags;
        public nint TrackWindow;
        public uint HoverTime;
    }

    [SuppressMessage("ReSharper", "NotAccessedField.Local")]
    internal struct WindowInfo {
        /// <summary>
        /// Must be set to the struct size before GetWindowInfo fills the rest.
        /// </summary>
        public uint Size;
        public readonly NativeRect WindowRect;
        public readonly NativeRect ClientRect;
        public readonly uint Style;
        public readonly uint ExStyle;
        public readonly uint WindowStatus;
        public readonly uint BorderWidth;
        public readonly uint BorderHeight;
        /// <summary>
        /// The field order follows WINDOWINFO, whose atomWindowType is a 16-bit ATOM; the ushort here
        /// matches the native layout.
        /// </summary>
        public readonly ushort WindowType;
        public readonly ushort CreatorVersion;
    }
}
