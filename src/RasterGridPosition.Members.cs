using System;

partial struct RasterGridPosition
{
    /// <summary>The grid shape (cube or flat), as Shape.</summary>
    public SwitchState State => Shape;

    public SwitchState Mode => Shape;

    public SwitchState MapType => Shape;

    public SwitchState tel => Shape;
}
