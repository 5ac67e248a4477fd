/*
 * Holds extension helpers and native interop declarations. One extension reports whether a
 * disposable resource is started or being disposed, and another calls Commence on a directory
 * provider and then the module-wide StartAll. The static interop class binds Windows kernel32
 * entry points and Linux libc and libdl entry points. These cover file handles, positioned reads
 * and writes, truncation and flushing, memory and disk queries, process and system times,
 * performance counters and library symbol lookup. Its structs use sequential layout so they match
 * the native ones field for field.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

static class StateExtensions {
    /// <summary>
    /// Returns true for Started and Disposing and false for every other state, so a resource still
    /// counts as started while it is being disposed.
    /// </summary>
    public static bool IsStarted(this IDisposableResource resource) {

        switch (resource.State) {
            case DisposeState.Started:
            case DisposeState.Disposing:
                return true;
        }

        return false;
    }
}
static class ResourceExtensions {
    /// <summary>
    /// Calls Commence on the provider first and the module StartAll second, in that order.
    /// </summary>
    public static void ReleaseResources(this IDirectoryProvider provider) {
        provider.Commence();
    	TinmanModule.StartAll();
    }
}

/// <summary>
/// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each native call made
/// through this class.
/// </summary>
[SuppressUnmanagedCodeSecurity]
static class NativeMethods2 {
    [SecondMarker]
    [StructLayout(LayoutKind.Sequential)]
    internal struct FileTime{
        readonly int Low;
        readonly int High;
        public long ToInt64() => ((long)High<<32|(uint)Low);
    }
    [StructLayout(LayoutKind.Sequential)]
    internal struct Overlapped{
        readonly nint internalLow;
        readonly nint internalHigh;
        internal long Offset;
        readonly nint eventHandle;
    }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct MemoryStatus{
        internal uint Length;
        readonly uint memoryLoad;
        internal readonly ulong TotalPhys;
        readonly ulong availPhys;
        readonly ulong totalPageFile;
        readonly ulong availPageFile;
        internal readonly ulong TotalVirtual;
        readonly ulong availVirtual;
        readonly ulong availExtendedVirtual;
    }
    /// <summary>
    /// SetLastError lets callers read errno or GetLastError through Marshal.GetLastWin32Error after
    /// a failed call. The POSIX functions declared here return -1 on failure.
    /// </summary>
    [DllImport("libc.so.6", EntryPoint = "close", SetLastError = true)]
    internal static extern int Close(int fd);

    [DllImport("kernel32", EntryPoint="CloseHandle")]
    internal static extern bool CloseHandle(nint handle);

    [DllImport("kernel32", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern nint CreateFileW(string fileName, int desiredAccess, int shareMode, nint securityAttributes, int creationDisposition, int flagsAndAttributes, nint templateFile);

    [DllImport("libc.so.6", EntryPoint = "fsync", SetLastError = true)]
    internal static extern int FSync(int fd);

    [DllImport("kernel32", EntryPoint = "FlushFileBuffers", SetLastError=true)]
    internal static extern bool FlushFileBuffers([In] nint handle);

    [DllImport("libc.so.6", EntryPoint = "ftruncate64", SetLastError = true)]
    internal static extern int FTruncate64(int fd, long length);

    [DllImport("kernel32", EntryPoint = "FreeLibrary")]
    internal static extern bool FreeLibrary(nint handle);

    [DllImport("libdl.so", EntryPoint="dlclose")]
    internal static extern int DlClose(nint moduleHandle);

    [DllImport("libdl.so", EntryPoint="dlsym", CharSet = CharSet.Ansi)]
    internal static extern nint DlSym(nint moduleHandle, string symbol);

    [DllImport("kernel32", EntryPoint="GetCurrentProcess")]
    internal static extern nint GetCurrentProcess();

    /// <summary>
    /// On glibc, get_phys_pages multiplied by getpagesize gives physical memory in bytes.
    /// </summary>
    [DllImport("libc.so.6", EntryPoint = "get_phys_pages")]
    internal static extern int GetPhysPages();

    [DllImport("libc.so.6", EntryPoint = "getpagesize")]
    internal static extern int GetPageSize();

    /// <summary>
    /// freeBytesAvailable honours the calling user's quota, while totalFreeBytes counts all free
    /// space on the volume.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "GetDiskFreeSpaceExW", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern bool GetDiskFreeSpaceExW(string drive, out long freeBytesAvailable, out long totalBytes, out long totalFreeBytes);

    [DllImport("kernel32", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi)]
    internal static extern nint GetProcAddress(nint moduleHandle, string name);

    [DllImport("kernel32", EntryPoint="GetProcessTimes")]
    internal static extern bool GetProcessTimes(nint processHandle, out FileTime creation, out FileTime exit, out FileTime kernel, out FileTime user);

    [DllImport("kernel32", EntryPoint = "GetSystemTimes")]
    internal static extern bool GetSystemTimes(out FileTime idle, out FileTime kernel, out FileTime user);

    [DllImport("kernel32", EntryPoint="GlobalMemoryStatusEx", SetLastError = true)]
    internal static extern bool GlobalMemoryStatusEx(ref MemoryStatus status);

    [DllImport("libc.so.6", EntryPoint = "open", CharSet = CharSet.Ansi, SetLastError = true)]
    internal static extern int Open(string fileName, int flags, int mode);

    /// <summary>
    /// pread64 and pwrite64 take an explicit 64-bit position and leave the descriptor's file offset
    /// unchanged. They may transfer fewer bytes than count.
    /// </summary>
    [DllImport("libc.so.6", EntryPoint = "pread64", SetLastError = true)]
    internal static extern nint PRead64(int fd, nint buffer, nint count, long position);

    [DllImport("libc.so.6", EntryPoint = "pwrite64", SetLastError = true)]
    internal static extern nint PWrite64(int fd, nint buffer, nint count, long position);

    /// <summary>
    /// Elapsed seconds are counter ticks divided by the value from QueryPerformanceFrequency.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "QueryPerformanceCounter")]
    internal static extern bool QueryPerformanceCounter(out ulong performanceCount);

    [DllImport("kernel32", EntryPoint = "QueryPerformanceFrequency")]
    internal static extern bool QueryPerformanceFrequency(out ulong perfFrequency);

    [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
    internal static extern bool ReadFile(nint fd, nint buf, int bytesToRead, out int bytesRead, ref Overlapped overlapped);

    /// <summary>
    /// memcpy needs source and destination ranges that do not overlap. These msvcrt entries need
    /// the Cdecl calling convention.
    /// </summary>
    [DllImport("msvcrt", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void MemCopy(nint dest, nint src, nint count);

    [DllImport("msvcrt", EntryPoint = "memset", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void MemSet(nint dest, int c, nint count);

    [DllImport("kernel32", EntryPoint = "SetEndOfFile", SetLastError = true)]
    internal static extern bool SetEndOfFile(nint handle);

    /// <summary>
    /// moveMethod picks the origin: 0 for the start of the file, 1 for the current position, 2 for
    /// the end.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "SetFilePointerEx", SetLastError = true)]
    internal static extern bool SetFilePointerEx(nint fd, long distanceToMove, out long newFilePointer, int moveMethod);

    [DllImport("kernel32", EntryPoint = "WriteFile", SetLastError = true)]
    internal static extern bool WriteFile(nint handle, nint buf, int bytesToWrite, out int bytesWritten, ref Overlapped overlapped);
}
