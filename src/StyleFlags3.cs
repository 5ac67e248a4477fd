using System;

/// <summary>The display mode of a model element.</summary>
[Flags]
internal enum StyleFlags3 : int
{
    None = 0,
    Hidden = 1,
}
