using System;

/// <summary>Options of a model reader.</summary>
[Flags]
internal enum ParseOptions : int
{
    None = 0,
}
