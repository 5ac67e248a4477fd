using System;

/// <summary>
/// The modifiers of a declaration, as flags.
/// </summary>
[Flags]
internal enum Modifiers
{
    None = 0,
    Public = 1,
    Protected = 2,
    Internal = 4,
    New = 8,
    Abstract = 16,
    Virtual = 32,
    Override = 64,
    Sealed = 128,
    Static = 256,
    Readonly = 512,
    Volatile = 1024
}
