/// <summary>
/// Projects points from a rectangular source raster onto a cubemap target. A source position is
/// first projected through the fitted source raster and then through the source map projection. The
/// copied transform turns the result into spherical coordinates, which become a cube vector sized
/// by the target grid's extent.
/// </summary>
internal sealed class RectToCubeProjection : RasterProjectionBase {
    private readonly ICopyable transform;
    private readonly IRangeValue sourceProjection;
    private readonly IOrigin sourceRaster;
    protected override Vector3 ProjectToCube(double x, double y, double z) {
        // The Z argument is not used; the source raster is always projected at zero height.
        Point2 point = ProjectionMethodExtensions.ProjectPoint(sourceProjection, sourceRaster.Project(x, y, 0d));
        // When PixelCentered is set and IsInRange returns true for the (Y, X) pair, the point is
        // rejected as Vector3.Undefined before any transform runs.
        if (PixelCentered && sourceProjection.IsInRange(point.Y, point.X)) {
            return Vector3.Undefined;
        }
        // The projected point is passed to the transform as (Y, X).
        Vector3 result = transform.Transform(point.Y, point.X, 0d);
        return CubemapMath.SphericalToCubeVector(result.X, result.Y, TargetGrid.Extent);
    }
    protected override DoubleVector4 ProjectToCubeWithValue(double x, double y, double z, double height) {
        Point2 point = ProjectionMethodExtensions.ProjectPoint(sourceProjection, sourceRaster.Project(x, y, 0d));
        if (PixelCentered && sourceProjection.IsInRange(point.Y, point.X)) {
            return DoubleVector4.Maximum;
        }
        Vector3 result = transform.Transform(point.Y, point.X, height);
        return Converter.ToVector4(CubemapMath.SphericalToCubeVector(result.X, result.Y, TargetGrid.Extent), result.Z);
    }
    internal RectToCubeProjection(ITransformSource factory, RasterGridPosition sourceGrid, RasterGridPosition targetGrid, IOrigin sourceRaster, IRangeValue sourceProjection, ICopyable transform, bool wrap, bool strict) : base(factory, sourceGrid, targetGrid, true, strict) {
        this.transform = transform;
        this.sourceProjection = sourceProjection;
        // The raster is fitted to the source grid and source projection once, here, and then
        // reused for every point.
        this.sourceRaster = ViewportExtensions.FitToBounds(sourceRaster, sourceGrid, sourceProjection);
        // The wrap flag controls wrapping on the source X axis, not the target.
        if (wrap) {
            SourceXTransform = WrapOrClamp.CreateWrapping(sourceGrid.X);
        }
    }
}
