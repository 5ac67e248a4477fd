using System;

/// <summary>
/// How a file is opened: the creation mode (the values under MaskCreation, Read being none of
/// them) plus independent option bits. Write | Update, as the writers of whole files ask, is Create.
/// </summary>
[Flags]
internal enum FileFlags
{
    None = 0,
    Read = 0,
    Write = 1,
    /// <summary>Opens an existing file, creating it when missing.</summary>
    Update = 2,
    /// <summary>Creates the file, or empties an existing one.</summary>
    Create = Write | Update,
    Temporary = Write | 8,
    MaskCreation = 15,
    Sequential = 32,
    Shared = 64,
    Share = Shared,
    NoShare = 128,
    /// <summary>Keeps an existing file to write on (a resumed copy): the Update mode.</summary>
    Support = Update
}
