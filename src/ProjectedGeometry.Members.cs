/// <summary>
/// The model's axis, frame, unit and grid under the names of <see cref="IMathModel"/>.
/// </summary>
internal abstract partial class ProjectedGeometry
{
    public Axis Axis => Kind;

    public GeocentricTransform Frame => Projection;

    public UnitOfMeasure Options => Unit;

    public RasterGridPosition Layer => Bounds;
}
