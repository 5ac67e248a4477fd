using System;

/// <summary>Options of a model reader.</summary>
[Flags]
internal enum ParseOptions : int
{
    None = 0,
    /// <summary>OBJ: faces outside any smoothing group share normals instead of being faceted.</summary>
    SmoothUngrouped = 1,
}
