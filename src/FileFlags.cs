using System;

/// <summary>
/// How a file is opened: the creation mode (the values under MaskCreation, Read being none of
/// them; every writing mode includes Write) plus independent option bits.
/// </summary>
[Flags]
internal enum FileFlags
{
    None = 0,
    Read = 0,
    Write = 1,
    /// <summary>Opens an existing file, creating it when missing.</summary>
    Update = Write | 2,
    Create = Write | 4,
    Temporary = Write | 8,
    MaskCreation = 15,
    Sequential = 32,
    Shared = 64,
    Share = Shared,
    NoShare = 128,
    /// <summary>Keeps an existing file to write on (a resumed copy): the Update mode.</summary>
    Support = Update
}
