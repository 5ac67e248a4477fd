/// <summary>
/// Chooses and builds the geometry model for a coordinate system, a georeferenced raster, or
/// anything that supplies one. The three factory methods funnel into ForCoordinateSystem, which
/// picks a direct, viewport or tiled projection from the kind of coordinate system. Unsupported
/// combinations raise GeorefException. The two constructors fix the grid shape as cubemap for a
/// single size, or rectangular for width and height.
/// </summary>
internal abstract class ProjectedGeometryFactory : ProjectedGeometry {
    public override Axis Kind {
        get {
            return Axis.Default;
        }
    }
    [Factory]
    public static IMathModel ForCoordinateSystem(CoordinateSystem coordSys, RasterGridPosition grid, IOrigin raster = null) {
        // A geographic system is checked first and needs no raster transform, but it does need a
        // cubemap grid. A rectangular grid is rejected.
        if (coordSys.IsGeographic) {
            if (grid.Shape == SwitchState.Rectangular) {
                throw GeorefException.Create("Geometry.ForCoordinateSystem", "cubemap required for geographic coordinate system");
            }
            return new DirectProjection(grid.Extent + 1, GeocentricTransform.Create(coordSys.Geographic));
        }
        // Every branch after the geographic one requires a raster transform.
        if (raster == null) {
            throw GeorefException.Create("Geometry.ForCoordinateSystem", "no raster transform");
        }
        // For an empty coordinate system, a viewport model is used when the raster reports bounds;
        // otherwise a tiled model is built from the raster itself.
        if (coordSys.IsEmpty) {
            Point2 min, max;
            if (ViewportExtensions.TryGetBounds(raster, false, true, out min, out max)) {
                return new ViewportProjection(grid.AsPoint.X, grid.AsPoint.Y, min.X, -max.X, -max.Y, coordSys.LocalUnit);
            }
            return new TiledProjection(grid.AsPoint.X, grid.AsPoint.Y, raster, coordSys.LocalUnit);
        }
        // A projected system gets a tiled model carrying both its map transform and a geocentric
        // transform of its geographic part. Any other kind falls through to the exception below.
        if (coordSys.IsProjected) {
            IRangeValue projection = coordSys.CreateTransform();
            return new TiledProjection(grid.AsPoint.X, grid.AsPoint.Y, raster, projection, GeocentricTransform.Create(coordSys.Geographic));
        }
        throw GeorefException.Create("Geometry.ForCoordinateSystem", "invalid coordinate system");
    }
    [Factory]
    public static IMathModel ForGeoref(ISourced georef) {
        Raster raster = georef.Source;
        // A source with no Raster raises GeorefException before any grid is read.
        if (raster == null) {
            throw GeorefException.Create("Geometry.ForGeoref", "no geo-reference");
        }
        return ForGeoreference(raster, georef.Layer);
    }
    [Factory]
    public static IMathModel ForGeoreference(Raster raster, RasterGridPosition grid) {
        // A cubemap raster passes no raster transform. That works only when its coordinate system
        // is geographic; otherwise ForCoordinateSystem throws "no raster transform".
        if (raster.Dimension == SwitchState.Cubemap) {
            return ForCoordinateSystem(raster.CoordSystem, grid, (IOrigin)null);
        }
        return ForCoordinateSystem(raster.CoordSystem, grid, raster.Transform);
    }
    protected ProjectedGeometryFactory(int size) : base(size, size, SwitchState.Cubemap) {
    }
    protected ProjectedGeometryFactory(int width, int height) : base(width, height, SwitchState.Rectangular) {
    }
}
