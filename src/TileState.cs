/// <summary>
/// Caches, for one geometry, what GeometryCache reads to fit tiles to it: a projector for its
/// coordinate system, the quad matrix from its four corner points and that matrix's inverse, nine
/// model points on a 3x3 grid, and the cube-face coverage at the current level. Update returns true
/// at once when the corners and system are unchanged. Otherwise it rebuilds the projector and quad
/// as needed and always rebuilds the coverage. On an invalid corner or grid point, a null system or
/// a GeorefException, Invalidate clears pending tiles and corners and Update returns false.
/// </summary>
internal sealed class TileState {
    public readonly IIndexedList<CellEntry> pendingTiles;
    public readonly IColumnSpec geometry;
    public readonly Vector3[] corners;
    public CubeBounds coverage;
    public Matrix3 boundingQuad;
    public Matrix3 expandedQuad;
    public IPointEvaluator projector;
    public Point2 FirstCorner;
    public Point2 SecondCorner;
    public Point2 ThirdCorner;
    public Point2 FourthCorner;
    private CoordinateSystem coordinateSystem;
    private double scale;
    public void ResetCorners() {
        FirstCorner = Point2.Undefined;
        SecondCorner = Point2.Undefined;
        ThirdCorner = Point2.Undefined;
        FourthCorner = Point2.Undefined;
        coordinateSystem = null;
    }
    [HotPath]
    public Point2 SampleAt(double x, double y, Orientation face) {
        return expandedQuad.Transform(projector.Project(x / scale, y / scale, face), 1d);
    }
    public bool Update(ILayerCanvas canvas, IMathModel model) {
        Point2 first = geometry.GetValue(0);
        Point2 second = geometry.GetValue(1);
        Point2 third = geometry.GetValue(2);
        Point2 fourth = geometry.GetValue(3);
        CoordinateSystem system;
        bool cornersChanged = !FirstCorner.Equals(first) || !SecondCorner.Equals(second) || !ThirdCorner.Equals(third) || !FourthCorner.Equals(fourth);
        bool systemChanged = !EqualityHelper<INamedItem>.AreEqual(coordinateSystem, system = geometry.Type);
        if (!cornersChanged && !systemChanged) {
            return true;
        }
        coordinateSystem = system;
        FirstCorner = first;
        SecondCorner = second;
        ThirdCorner = third;
        FourthCorner = fourth;
        if (first.IsInvalid || second.IsInvalid || third.IsInvalid || fourth.IsInvalid) {
            Invalidate();
            return false;
        }
        if (system == null) {
            Invalidate();
            return false;
        }
        if (systemChanged || projector == null) {
            try {
                projector = ZoomLevelExtensions.CreateView(canvas, system, Rect2d.Unbounded, null);
            } catch (GeorefException) {
                Invalidate();
                return false;
            }
        }
        int level;
        if (cornersChanged || systemChanged || boundingQuad.Equals(Matrix3.Empty)) {
            boundingQuad = Matrix3.FromCorners(FirstCorner, SecondCorner, ThirdCorner, FourthCorner);
            expandedQuad = boundingQuad.Inverse;
            for (int i = 0; i < 9; i++) {
                int column = i % 3;
                int row = i / 3;
                corners[i] = MathModelExtensions.SampleAt(model, GridExtensions.FromGridPoint(projector, boundingQuad.Map(column / 2d, row / 2d, 1d)), 0d);
            }
        }
        level = ProjectionMath.ComputeLevel(projector.Source.Layer.ZoomIndex);
        scale = 1 << level;
        coverage = CubeBounds.Empty;
        for (int row = 0; row <= 2; row++) {
            for (int column = 0; column <= 2; column++) {
                double u = column / 2d;
                double v = row / 2d;
                Point2 point = GeometryUtil.Lerp(GeometryUtil.Lerp(first, second, u), GeometryUtil.Lerp(fourth, third, u), v);
                Vector3 position = GridExtensions.FromGridPoint(projector, point);
                if (position.IsInvalid) {
                    Invalidate();
                    return false;
                }
                coverage = coverage.Include(Converter.ToEdge(position).ShiftRight(level));
            }
        }
        return true;
    }
    internal TileState(IColumnSpec geometry) {
        this.geometry = geometry;
        pendingTiles = new ArrayList<CellEntry>(12);
        corners = new Vector3[9];
        coverage = CubeBounds.Empty;
        boundingQuad = Matrix3.Empty;
        expandedQuad = Matrix3.Empty;
        FirstCorner = Point2.Zero;
        SecondCorner = Point2.Zero;
        ThirdCorner = Point2.Zero;
        FourthCorner = Point2.Zero;
        ResetCorners();
    }
    private void Invalidate() {
        pendingTiles.Clear();
        boundingQuad = Matrix3.Empty;
        projector = null;
        FirstCorner = Point2.Undefined;
        SecondCorner = Point2.Undefined;
        ThirdCorner = Point2.Undefined;
        FourthCorner = Point2.Undefined;
    }
}
