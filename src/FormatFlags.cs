using System;

[Flags]
internal enum FormatFlags
{
    None = 0,
    /// <summary>Writes captures without their braces and names.</summary>
    OmitNames = 1
}
