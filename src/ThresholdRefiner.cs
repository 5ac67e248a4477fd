/*
 * Marks nodes and leaf quadrants as culled when ClipMaskExtensions.ComputeMask rejects their
 * bounding spheres against the planes read through cursor. The descent continues until a node is
 * small enough or fine enough. Rewind runs only once a job and a cursor are present. Each Select
 * decides afresh whether the camera error metric applies, then starts Refine from startMask.
 */
#pragma warning disable
internal sealed partial class ThresholdRefiner : TileSearchBase, IResettable, IScatterTarget, IProgressReporter, IPathHolder, IFloatScalar, IHasPrimary, IHasTertiary, IFilter {
    private float[] errorMetrics;
    private ViewFrame frame;
    private ICursor cursor;
    private bool useMetric;
    private int startMask;
    private float minimumStrength;
    private float tolerance;
    private float toleranceSquared;
    private DoubleVec3 positions;
    private float[] radii;
    private CameraSettings camera;
    public ViewFrame Projection {
        get {
            return frame;
        }
        set {
            frame = value;
        }
    }
    public bool IsReady {
        get {
            return HasJob && cursor != null;
        }
    }
    public float MinimumStrength {
        get {
            return minimumStrength;
        }
        set {
            minimumStrength = value;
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
    public ThresholdRefiner() {
        Tolerance = 256f;
    }
    public override void Attach(IDataSource source) {
        base.Attach(source);
        positions = (DoubleVec3)materialSource.GetAttribute(VertexAttribute.Position);
        radii = materialSource.GetFloats(VertexAttribute.Radius);
        errorMetrics = materialSource.GetFloats(VertexAttribute.ErrorMetric);
    }
    public override void Detach() {
        positions = null;
        radii = null;
        errorMetrics = null;
        base.Detach();
    }
    public void Rewind() {
        if (!IsReady) {
            return;
        }
        Apply(Orientation.All);
    }
    public override void Move(int cell, int off) {
    }
    public override void Select(int cell) {
        useMetric = frame != null && camera != null && toleranceSquared > 0f;
        Refine(cell, startMask);
    }
    private void Refine(int node, int mask) {
        Vector3 position;
        double radius = radii[node];
        position = positions.GetVector(node);
        // The returned mask is passed down, so each child starts from its parent's result.
        mask = ClipMaskExtensions.ComputeMask(cursor, position, radius, mask);
        // A result of -1 sets culled mask 15 on the node and stops the descent.
        if (mask == -1) {
            chunkData.SetCulledMask(node, 15);
            return;
        }
        // A result of int.MaxValue, or a radius below a positive MinimumStrength, stops the
        // descent without writing a mask.
        if (mask == int.MaxValue || minimumStrength > 0f && radius < minimumStrength) {
            return;
        }
        int culled;
        // The error metric applies only when a frame, a camera and a positive tolerance were all
        // present at Select.
        if (useMetric) {
            double distance = frame.SquaredDistance(position);
            if (camera.ProjectError(errorMetrics[node << 1], distance, false) < toleranceSquared) {
                return;
            }
        }
        culled = 0;
        // Leaf quadrants (-2) are culled bit by bit when their own bounds are rejected; -1 slots
        // are skipped and all other children are refined recursively.
        for (int slot = 0; slot < 4; slot++) {
            int child = chunkData.GetChild(node, slot);
            if (child == -1) {
                continue;
            }
            if (child == -2) {
                Bounds3 bounds = ComputeBounds(node, slot);
                if (ClipMaskExtensions.ComputeMask(cursor, bounds.Center, bounds.Radius, mask) == -1) {
                    culled |= 1 << slot;
                }
            }
            else {
                Refine(child, mask);
            }
        }
        // The node's mask holds only the leaf-quadrant bits set above; when nothing is rejected it
        // is 0.
        chunkData.SetCulledMask(node, culled);
    }
}
