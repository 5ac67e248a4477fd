using System;

internal abstract partial class ProjectionMethodBase
{
    /// <summary>Whether the projection wraps around (cube-face tiles and flipping wrappers).</summary>
    public bool IsOpen => IsWrapping;
}
