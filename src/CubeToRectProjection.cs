/// <summary>
/// Maps points on a cubemap grid to a rectangular target raster. It turns the cube point into face
/// UV, applies the copied transform, and passes the result through the target projection's
/// Interpolate. The raster transform, fitted to the target grid in the constructor, then turns that
/// into a grid position. Both entry points share the same steps; only the height and the sentinel
/// they return differ.
/// </summary>
internal sealed class CubeToRectProjection : RasterProjectionBase {
    private readonly IRangeValue targetProjection;
    private readonly ICopyable transform;
    private readonly IOrigin targetRaster;
    protected override Vector3 ProjectToCube(double x, double y, double z) {
        Point2 uv = CubemapMath.PointToFaceUv(x, y, z, SourceGrid.Extent);
        Vector3 point = transform.Transform(uv.Y, uv.X, 0d);
        // When PixelCentered is set and IsInRange returns true for the transformed (Y, X) pair,
        // the point is not mapped and Vector3.Undefined is returned.
        if (PixelCentered && targetProjection.IsInRange(point.Y, point.X)) {
            return Vector3.Undefined;
        }
        return ViewportExtensions.ProjectToGeo(targetRaster, targetProjection.Interpolate(point.Y, point.X));
    }
    protected override DoubleVector4 ProjectToCubeWithValue(double x, double y, double z, double height) {
        Point2 uv = CubemapMath.PointToFaceUv(x, y, z, SourceGrid.Extent);
        Vector3 point = transform.Transform(uv.Y, uv.X, height);
        if (PixelCentered && targetProjection.IsInRange(point.Y, point.X)) {
            // The four-component variant signals the same rejected case with DoubleVector4.Maximum
            // rather than an undefined vector.
            return DoubleVector4.Maximum;
        }
        return Converter.ToVector4(ViewportExtensions.ProjectToGeo(targetRaster, targetProjection.Interpolate(point.Y, point.X)), point.Z);
    }
    internal CubeToRectProjection(ITransformSource factory, RasterGridPosition sourceGrid, RasterGridPosition targetGrid, ICopyable transform, IOrigin targetRaster, IRangeValue targetProjection, bool wrap, bool strict) : base(factory, sourceGrid, targetGrid, true, strict) {
        this.transform = transform;
        this.targetProjection = targetProjection;
        // The stored raster is the fitted result from FitToBounds, not the instance the caller
        // passed in.
        this.targetRaster = ViewportExtensions.FitToBounds(targetRaster, targetGrid, targetProjection);
        // With wrap set, target X coordinates go through a wrapping transform built from the
        // target grid's X size.
        if (wrap) {
            TargetXTransform = WrapOrClamp.CreateWrapping(targetGrid.X);
        }
    }
}
