using System;

/// <summary>The display mode of a model element.</summary>
[Flags]
internal enum ElementDisplayFlags : int
{
    None = 0,
    Hidden = 1,
}
