/// <summary>
/// The pair's names for the source and target grids and their X and Y bounds.
/// </summary>
abstract partial class ProjectionBase
{
    public RasterGridPosition Left => Source;

    public WrapOrClamp LeftBound => SourceX;

    public WrapOrClamp RightBound => SourceY;

    public RasterGridPosition Right => Target;

    public WrapOrClamp UpperBound => TargetX;

    public WrapOrClamp LowerBound => TargetY;
}
