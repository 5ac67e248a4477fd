/// <summary>
/// Projects points from one rectangular raster to another. Each point goes through the source
/// raster and source map projection, then the copied transform. The result is then placed on the
/// target grid through the target projection's Interpolate and the fitted target raster. Rejection
/// checks run both before and after the transform. Both rasters are fitted to their grids once, in
/// the constructor.
/// </summary>
internal sealed class RectToRectProjection : RasterProjectionBase {
    private readonly ICopyable transform;
    private readonly IRangeValue sourceProjection;
    private readonly IOrigin sourceRaster;
    private readonly IRangeValue targetProjection;
    private readonly IOrigin targetRaster;
    protected override Vector3 ProjectToCube(double x, double y, double z) {
        // The Z argument is not used; the source raster is projected at zero height.
        Point2 point = ProjectionMethodExtensions.ProjectPoint(sourceProjection, sourceRaster.Project(x, y, 0d));
        if (PixelCentered && sourceProjection.IsInRange(point.Y, point.X)) {
            return Vector3.Undefined;
        }
        // The first rejection check runs before the transform, so rejected points never reach it.
        Vector3 result = transform.Transform(point.Y, point.X, 0d);
        // The second check applies the same rule to the transformed point on the target side.
        if (PixelCentered && targetProjection.IsInRange(result.Y, result.X)) {
            return Vector3.Undefined;
        }
        return ViewportExtensions.ProjectToGeo(targetRaster, targetProjection.Interpolate(result.Y, result.X));
    }
    protected override DoubleVector4 ProjectToCubeWithValue(double x, double y, double z, double height) {
        Point2 point = ProjectionMethodExtensions.ProjectPoint(sourceProjection, sourceRaster.Project(x, y, 0d));
        if (PixelCentered && sourceProjection.IsInRange(point.Y, point.X)) {
            // The four-component variant signals rejection with DoubleVector4.Maximum and carries
            // the transformed height as its fourth component.
            return DoubleVector4.Maximum;
        }
        Vector3 result = transform.Transform(point.Y, point.X, height);
        if (PixelCentered && targetProjection.IsInRange(result.Y, result.X)) {
            return DoubleVector4.Maximum;
        }
        return Converter.ToVector4(ViewportExtensions.ProjectToGeo(targetRaster, targetProjection.Interpolate(result.Y, result.X)), result.Z);
    }
    internal RectToRectProjection(RasterProjectionFactory factory, RasterGridPosition sourceGrid, RasterGridPosition targetGrid, IOrigin sourceRaster, IRangeValue sourceProjection, bool wrapSource, ICopyable transform, IRangeValue targetProjection, IOrigin targetRaster, bool wrapTarget, bool centered, bool strict) : base(factory, sourceGrid, targetGrid, centered, strict) {
        // Both the source and target rasters are replaced by their fitted versions before being
        // stored.
        this.sourceRaster = ViewportExtensions.FitToBounds(sourceRaster, sourceGrid, sourceProjection);
        this.sourceProjection = sourceProjection;
        this.transform = transform;
        this.targetProjection = targetProjection;
        this.targetRaster = ViewportExtensions.FitToBounds(targetRaster, targetGrid, targetProjection);
        // The source and target wrap flags are independent; either axis, both or neither may wrap.
        if (wrapSource) {
            SourceXTransform = WrapOrClamp.CreateWrapping(sourceGrid.X);
        }
        if (wrapTarget) {
            TargetXTransform = WrapOrClamp.CreateWrapping(targetGrid.X);
        }
    }
}
