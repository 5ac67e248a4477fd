using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// NativeMethods2 imports memcpy and memset from "msvcrt", the C runtime of Windows; elsewhere the
/// same functions come from the platform's C library.
/// </summary>
internal static class CrtLibraryResolver
{
    [ModuleInitializer]
    internal static void Register()
    {
        if (OperatingSystem.IsWindows())
            return;
        NativeLibrary.SetDllImportResolver(typeof(CrtLibraryResolver).Assembly, Resolve);
    }

    private static IntPtr Resolve(string name, Assembly assembly, DllImportSearchPath? path)
    {
        if (name != "msvcrt")
            return IntPtr.Zero;
        return NativeLibrary.Load(OperatingSystem.IsMacOS() ? "libc.dylib" : "libc.so.6");
    }
}
