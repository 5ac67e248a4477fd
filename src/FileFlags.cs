using System;

[Flags]
internal enum FileFlags
{
    None = 0,
    Read = 1,
    Write = 2,
    /// <summary>Opens an existing file, creating it when missing.</summary>
    Update = 4,
    Create = 8,
    MaskCreation = Update | Create,
    Temporary = 16,
    Sequential = 32,
    Shared = 64,
    Share = Shared,
    NoShare = 128,
    Support = 256
}
