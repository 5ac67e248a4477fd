using System;

partial struct CubeCoord
{
    /// <summary>The (u, v) position on the face.</summary>
    public Size2 Position => new Size2(X, Y);
}
