using System;
using System.Runtime.InteropServices;

/// <summary>Display names of keys and mouse buttons, their modifier flags, and the clipboard text.</summary>
internal static class InputNames
{
    public static readonly LogChannel CurrentInputs = LogFactory.GetLog("Solvedex.Engine.Input");

    private const uint UnicodeTextFormat = 13;

    private static string clipboard = "";

    /// <summary>The modifier flag a key sets while held (0 for other keys).</summary>
    public static CodeFlags KeyModifierFlag(KeyCode key)
    {
        switch (key)
        {
            case KeyCode.Control:
                return CodeFlags.Control;
            case KeyCode.Shift:
                return CodeFlags.Shift;
            case KeyCode.Alt:
                return CodeFlags.Alt;
            default:
                return CodeFlags.None;
        }
    }

    /// <summary>The button flag a mouse button sets while held (0 for no button).</summary>
    public static CodeFlags MouseButtonFlag(SearchDirection button)
    {
        switch (button)
        {
            case SearchDirection.Left:
                return CodeFlags.LeftButton;
            case SearchDirection.Right:
                return CodeFlags.RightButton;
            case SearchDirection.Middle:
                return CodeFlags.MiddleButton;
            default:
                return CodeFlags.None;
        }
    }

    public static string KeyName(KeyCode key)
    {
        if (key >= KeyCode.D0 && key <= KeyCode.D9)
            return ((char)('0' + (key - KeyCode.D0))).ToString();
        if (key >= KeyCode.NumPad0 && key <= KeyCode.NumPad9)
            return "Num " + (key - KeyCode.NumPad0);
        switch (key)
        {
            case KeyCode.Control:
                return "Ctrl";
            case KeyCode.Escape:
                return "Esc";
            case KeyCode.Delete:
                return "Del";
            case KeyCode.Insert:
                return "Ins";
            case KeyCode.PageUp:
                return "PgUp";
            case KeyCode.PageDown:
                return "PgDn";
            default:
                return key.ToString();
        }
    }

    public static string ButtonName(SearchDirection button)
    {
        switch (button)
        {
            case SearchDirection.Left:
                return "Left Click";
            case SearchDirection.Right:
                return "Right Click";
            case SearchDirection.Middle:
                return "Middle Click";
            case SearchDirection.DoubleClick:
                return "Double Click";
            default:
                return "";
        }
    }

    /// <summary>The system clipboard on Windows; elsewhere a clipboard of this process.</summary>
    public static string ClipboardText
    {
        get
        {
            if (PlatformInfo.IsWindowsApi && NativeMethods.OpenClipboard(0))
            {
                try
                {
                    nint data = NativeMethods.GetClipboardData(UnicodeTextFormat);
                    nint text = data != 0 ? NativeMethods.GlobalLock(data) : 0;
                    if (text == 0)
                        return "";
                    string result = Marshal.PtrToStringUni(text);
                    NativeMethods.GlobalUnlock(data);
                    return result ?? "";
                }
                finally
                {
                    NativeMethods.CloseClipboard();
                }
            }
            return clipboard;
        }
        set
        {
            value = value ?? "";
            if (PlatformInfo.IsWindowsApi && NativeMethods.OpenClipboard(0))
            {
                try
                {
                    NativeMethods.EmptyClipboard();
                    // The clipboard owns the memory once SetClipboardData succeeds.
                    nint data = Marshal.StringToHGlobalUni(value);
                    if (NativeMethods.SetClipboardData(UnicodeTextFormat, data) == 0)
                        Marshal.FreeHGlobal(data);
                }
                finally
                {
                    NativeMethods.CloseClipboard();
                }
                return;
            }
            clipboard = value;
        }
    }
}
