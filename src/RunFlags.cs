using System;

/// <summary>A thread priority (low bits) combined with run options (flag bits).</summary>
[Flags]
internal enum RunFlags
{
    Normal = 0,
    Lowest = 1,
    BelowNormal = 2,
    AboveNormal = 3,
    Highest = 4,
    Background = 8,
    Cancellable = 16,
    LongRunning = 32,
    Continues = 64
}
