using System;

/// <summary>Unicode character classes (the major general categories) as flags.</summary>
[Flags]
internal enum CharClassFlags
{
    None = 0,
    Letter = 1,
    Mark = 2,
    Number = 4,
    Punctuation = 8,
    Symbol = 16,
    Separator = 32,
    /// <summary>Other (C*): controls, format characters, surrogates, private use, unassigned.</summary>
    Other = 64,
    /// <summary>Control characters (Cc); these are also <see cref="Other"/>.</summary>
    Control = 128,
    All = 255
}
