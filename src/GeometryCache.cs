internal sealed partial class GeometryCache : BatchedElementBase<CellEntry>, IFloatScalar, IPathHolder, IHasPrimary, IHasTertiary {
    /// <summary>
    /// Face coordinates span 2^30 units per side; ComputeTransform divides this by a rect's width
    /// to get the integer tile scale.
    /// </summary>
    private const int FaceResolution = 1073741824;
    /// <summary>
    /// Holds two floats per node; Select reads only the even slot at index &lt;&lt; 1.
    /// </summary>
    private float[] errorMetrics;
    private ViewFrame frame;
    private IntVec3 cellCoordinates;
    private readonly IIndexedList<IColumnSpec> geometries;
    private readonly IIndexedList<TileState> tileStates;
    /// <summary>
    /// ValidateState sets currentState and currentIndex before each traversal, and Select, Move and
    /// EnqueueTile read them, so they always refer to the geometry being processed.
    /// </summary>
    private TileState currentState;
    private int currentIndex;
    /// <summary>
    /// TryEnterCell fills faceSize and the two face axes for the face being entered, and
    /// EnqueueTile uses them for every entry.
    /// </summary>
    private Size2 faceSize;
    private Edge faceAxisU;
    private Edge faceAxisV;
    private float tolerance;
    private float toleranceSquared;
    private DoubleVec3 positions;
    private int layerScale;
    private CameraSettings camera;
    public ViewFrame Projection {
        get {
            return frame;
        }
        set {
            frame = value;
        }
    }
    public float Tolerance {
        get {
            return tolerance;
        }
        set {
            tolerance = value;
            toleranceSquared = tolerance * tolerance;
        }
    }
    public CameraSettings DistanceMetric {
        get {
            return camera;
        }
        set {
            camera = value;
        }
    }
    public GeometryCache() {
        geometries = new ArrayList<IColumnSpec>(12);
        tileStates = new ArrayList<TileState>(12);
        faceSize = Size2.Empty;
        faceAxisU = Edge.Zero;
        faceAxisV = Edge.Zero;
        Tolerance = 256f;
    }
    /// <summary>
    /// geometries and tileStates are added and cleared together, so one index, currentIndex,
    /// addresses both lists.
    /// </summary>
    public void AddGeometry(IColumnSpec geometry) {
        geometries.Add(geometry);
        tileStates.Add(new TileState(geometry));
    }
    public void ClearGeometries() {
        geometries.Clear();
        tileStates.Clear();
    }
    public override void Attach(IDataSource source) {
        base.Attach(source);
        layerScale = LayerSet.ScaleForCount(source.Layout.Count);
        cellCoordinates = (IntVec3)source.Cache.GetAttribute(VertexAttribute.CellCoordinate);
        positions = (DoubleVec3)materialSource.GetAttribute(VertexAttribute.Position);
        errorMetrics = materialSource.GetFloats(VertexAttribute.ErrorMetric);
    }
    public override void Detach() {
        cellCoordinates = null;
        positions = null;
        errorMetrics = null;
        base.Detach();
    }
    /// <summary>
    /// Enqueues the quadrant named by side as its own tile: the bounds run from the node's
    /// coordinate to one of its four children's coordinates, and mask 1 &lt;&lt; side marks only
    /// that quadrant.
    /// </summary>
    public override void Move(int index, int side) {
        IntVector4 children = job.Renderer.GetChildren(index);
        CubeBounds bounds = CubeBounds.FromCorners(cellCoordinates.GetVec3(index), cellCoordinates.GetVec3(ArrayUtil2<int>.Pick(side, children.X, children.Z, children.Y, children.W)));
        Rect rect = ToFaceRect(bounds);
        Matrix3 transform;
        int scale;
        Point2 origin;
        scale = ComputeTransform(rect, out origin, out transform);
        EnqueueTile(index, 1 << side, scale, origin, transform);
    }
    public override void Select(int index) {
        IntVector4 children = job.Renderer.GetChildren(index);
        CubeBounds bounds = CubeBounds.FromCorners(cellCoordinates.GetVec3(children.Z), cellCoordinates.GetVec3(children.W));
        int relation;
        // A negative Classify result against the geometry's coverage ends the visit without
        // enqueuing anything.
        if ((relation = bounds.Classify(currentState.coverage)) < 0) {
            return;
        }
        // When Classify gives 0 and the projected error is above the squared tolerance, the node
        // is split through VisitCell without testing the warp.
        if (relation == 0 && camera.ProjectError(errorMetrics[index << 1], frame.SquaredDistance(positions.GetVector(index)), false) > toleranceSquared) {
            VisitCell(index);
            return;
        }
        Rect rect = ToFaceRect(bounds);
        Matrix3 transform, inverse;
        int scale;
        Point2 origin;
        scale = ComputeTransform(rect, out origin, out transform);
        inverse = transform.Inverse;
        bool refine = false;
        bool outside = true;
        // Checks a 3x3 grid with u and v in {0, 0.5, 1}; for example, i = 5 gives column 2 and row
        // 1, so u = 1 and v = 0.5. Each point is mapped both ways, and where it lands in the unit
        // square the two model samples are compared. An invalid mapping, or a gap that projects to
        // more than one unit, forces refinement.
        for (int i = 0; i < 9; i++) {
            int column = i % 3;
            int row = i / 3;
            double u = column / 2d;
            double v = row / 2d;
            Point2 mapped;
            Vector3 sample, reference;
            mapped = inverse.Map(u, v, 1d);
            if (mapped.IsInvalid) {
                refine = true;
                break;
            }
            if (mapped.X >= 0d && mapped.Y >= 0d && mapped.X <= 1d && mapped.Y <= 1d) {
                outside = false;
                sample = MathModelExtensions.SampleAt(job.Model, CubemapMath.FaceCoordToVector(rect.MinX + mapped.X * (rect.MaxX - rect.MinX), rect.MinY + mapped.Y * (rect.MaxY - rect.MinY), currentEdge, FaceResolution).ScaleBy((double)layerScale), 0d);
                // corners[i] is the model point that TileState sampled at the same grid point of
                // the geometry's quad.
                reference = currentState.corners[i];
                if (camera.ProjectLength(sample.Minus(reference).Length, frame.Distance(reference), false) > 1d) {
                    refine = true;
                    break;
                }
            }
            mapped = transform.Map(u, v, 1d);
            if (mapped.IsInvalid) {
                refine = true;
                break;
            }
            if (mapped.X >= 0d && mapped.Y >= 0d && mapped.X <= 1d && mapped.Y <= 1d) {
                outside = false;
                sample = MathModelExtensions.SampleAt(job.Model, GridExtensions.FromGridPoint(currentState.projector, currentState.boundingQuad.Map(mapped.X, mapped.Y, 1d)), 0d);
                reference = MathModelExtensions.SampleAt(job.Model, CubemapMath.FaceCoordToVector(rect.MinX + u * (rect.MaxX - rect.MinX), rect.MinY + v * (rect.MaxY - rect.MinY), currentEdge, FaceResolution).ScaleBy((double)layerScale), 0d);
                if (camera.ProjectLength(sample.Minus(reference).Length, frame.Distance(reference), false) > 1d) {
                    refine = true;
                    break;
                }
            }
        }
        if (refine) {
            VisitCell(index);
            return;
        }
        // outside stays true only when no grid point mapped into the unit square in either
        // direction, and such a node is skipped.
        if (outside) {
            return;
        }
        // Mask 15 sets all four quadrant bits, so the whole node is emitted as one tile.
        EnqueueTile(index, 15, scale, origin, transform);
    }
    protected override void ValidateState() {
        if (frame == null || camera == null) {
            return;
        }
        // Update returns true both when nothing changed and after a successful rebuild, so every
        // geometry is traversed except those whose update failed.
        for (int i = 0; i < geometries.Length; i++) {
            currentState = tileStates.GetAt(currentIndex = i);
            if (currentState.Update(job.Layout, job.Model)) {
                Apply(Orientation.All);
            }
        }
    }
    protected override bool TryEnterCell(Orientation face) {
        // The base result is not used; this returns true once DecomposeFace has filled faceSize
        // and both face axes at FaceResolution.
        base.TryEnterCell(face);
        CubemapMath.DecomposeFace(face, FaceResolution, out faceSize, out faceAxisU, out faceAxisV);
        return true;
    }
    private void EnqueueTile(int index, int mask, int scale, Point2 origin, Matrix3 transform) {
        // The origin is split into a float and its remainder, origin - (float)origin, so the pair
        // keeps precision that a single float would lose.
        Add(new CellEntry(new MeshJob(index, mask, currentEdge), new SortableEntry(currentIndex, Converter.ToVector3(faceAxisU.ScaledBy(scale)), Converter.ToVector3(faceAxisV.ScaledBy(scale)), new FloatVector4((float)origin.X, (float)origin.Y, (float)(origin.X - (float)origin.X), (float)(origin.Y - (float)origin.Y)), MatrixCodec.Encode(transform), currentState.geometry.Format), currentState.geometry.Width));
        chunkData.MarkPending(index);
    }
    [HotPath]
    private Rect ToFaceRect(CubeBounds bounds) {
        return CubemapMath.ProjectBoundsToFace(bounds, currentEdge, FaceResolution).Bounds;
    }
    [HotPath]
    private int ComputeTransform(Rect rect, out Point2 origin, out Matrix3 transform) {
        // This is integer division: a rect 2^20 wide gives a scale of 1024. The width must be
        // nonzero, or this throws DivideByZeroException.
        int scale = FaceResolution / (rect.MaxX - rect.MinX);
        Point2 offset = new Point2(faceSize.Width - rect.MinX, faceSize.Height - rect.MinY);
        offset = offset.Scale((double)scale);
        // origin is the face-size offset minus the rect minimum, multiplied by scale and then
        // divided by 2^30 to give face units.
        origin = offset.Divide((double)FaceResolution);
        // The four rect corners are sampled through TileState.SampleAt into the geometry's unit
        // square, in the order min-min, max-min, max-max, min-max.
        transform = Matrix3.FromCorners(currentState.SampleAt((double)rect.MinX, (double)rect.MinY, currentEdge), currentState.SampleAt((double)rect.MaxX, (double)rect.MinY, currentEdge), currentState.SampleAt((double)rect.MaxX, (double)rect.MaxY, currentEdge), currentState.SampleAt((double)rect.MinX, (double)rect.MaxY, currentEdge));
        return scale;
    }
}
