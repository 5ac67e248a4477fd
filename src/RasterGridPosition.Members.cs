using System;

partial struct RasterGridPosition
{
    /// <summary>The grid shape (cube or flat), as Shape.</summary>
    public SwitchState State => Shape;

    public SwitchState Mode => Shape;

    public SwitchState MapType => Shape;
}

partial struct RasterGridPosition
{
    /// <summary>The first and second faces of the grid's layer pair.</summary>
    public Orientation First => PrimaryFace;

    public Orientation Second => SecondaryFace;
}

partial struct RasterGridPosition
{
    /// <summary>The inclusive range of faces the grid covers.</summary>
    public Orientation MinFace => PrimaryFace;

    public Orientation MaxFace => SecondaryFace;
}

partial struct RasterGridPosition
{
    /// <summary>The power-of-two size bound of the grid, from which the zoom level is computed.</summary>
    public int ZoomIndex => Extent;
}
