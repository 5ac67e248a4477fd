using System;

internal abstract partial class ProjectionBase2
{
    /// <summary>Whether the projection wraps around (cube-face tiles and flipping wrappers).</summary>
    public bool IsOpen => IsWrapping;
}
