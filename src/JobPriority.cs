using System;

[Flags]
internal enum JobPriority
{
    Normal = 0,
    Low = 1,
    High = 2,
    /// <summary>Flag: nobody waits for the result.</summary>
    FireAndForget = 4
}
