using System;

/// <summary>
/// Build and runtime traits of the running process.
/// </summary>
[Flags]
internal enum PlatformFlags
{
    None = 0,
    Debug = 1,
    Release = 2,
    Debugger = 4,
    Emulated = 8,
    Restricted = 16
}
