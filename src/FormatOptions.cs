using System;

/// <summary>Text output options.</summary>
[Flags]
internal enum FormatOptions
{
    None = 0,
    Default = 0,
    Compact = 1,
    Multiline = 2,
    LineBreaks = 4,
    NewLine = 8,
    Cr = 16,
    CrLf = 32,
    TrimIndent = 64,
    Ascii85 = 128,
}
