/// <summary>
/// Maps a point on one cubemap grid to the matching point on another cubemap grid. The source point
/// becomes face UV coordinates on the source grid's extent. The copied transform carries them
/// across, and the result is rebuilt as a cube vector sized by the target grid's extent.
/// </summary>
internal sealed class CubeToCubeProjection : RasterProjectionBase {
    private readonly ICopyable transform;
    protected override Vector3 ProjectToCube(double x, double y, double z) {
        Point2 uv = CubemapMath.PointToFaceUv(x, y, z, SourceGrid.Extent);
        // The UV pair goes into the transform as (Y, X), with height fixed at zero. The result's X
        // and Y are then read back as the two inputs of SphericalToCubeVector.
        Vector3 result = transform.Transform(uv.Y, uv.X, 0d);
        return CubemapMath.SphericalToCubeVector(result.X, result.Y, TargetGrid.Extent);
    }
    protected override DoubleVector4 ProjectToCubeWithValue(double x, double y, double z, double height) {
        Point2 uv = CubemapMath.PointToFaceUv(x, y, z, SourceGrid.Extent);
        Vector3 result = transform.Transform(uv.Y, uv.X, height);
        // The height passed in comes back transformed as the result's Z and is appended as the
        // fourth component of the cube vector.
        return Converter.ToVector4(CubemapMath.SphericalToCubeVector(result.X, result.Y, TargetGrid.Extent), result.Z);
    }
    internal CubeToCubeProjection(ITransformSource factory, RasterGridPosition sourceGrid, RasterGridPosition targetGrid, ICopyable transform, bool centered) : base(factory, sourceGrid, targetGrid, centered, false) {
        this.transform = transform;
    }
}
