internal sealed partial class SmoothRefiner : TileSearchBase, IResettable, IScatterTarget, IProgressReporter, IPathHolder, IFloatScalar, IHasPrimary, IHasTertiary {
    private float[] errorMetrics;
    private ViewFrame frame;
    private double cutoff;
    private float tolerance;
    private float toleranceSquared;
    private DoubleVec3 positions;
    private float[] radii;
    private CameraSettings camera;
    public ViewFrame Projection {
        get {
            return this.frame;
        }
        set {
            this.frame = value;
        }
    }
    /// <summary>
    /// Rewind does nothing until a job, a positive cutoff, a frame and a camera are all present.
    /// </summary>
    public bool IsReady {
        get {
            return this.HasJob && this.cutoff > 0d && this.frame != null && this.camera != null;
        }
    }
    public double Cutoff {
        get {
            return this.cutoff;
        }
        set {
            this.cutoff = value;
        }
    }
    public float Tolerance {
        get {
            return this.tolerance;
        }
        set {
            this.tolerance = value;
            this.toleranceSquared = this.tolerance * this.tolerance;
        }
    }
    public CameraSettings DistanceMetric {
        get {
            return this.camera;
        }
        set {
            this.camera = value;
        }
    }
    public SmoothRefiner() {
        this.Tolerance = 256f;
    }
    public override void Attach(IDataSource source) {
        base.Attach(source);
        this.positions = (DoubleVec3)materialSource.GetAttribute(VertexAttribute.Position);
        this.radii = materialSource.GetFloats(VertexAttribute.Radius);
        this.errorMetrics = materialSource.GetFloats(VertexAttribute.ErrorMetric);
    }
    public override void Detach() {
        this.positions = null;
        this.radii = null;
        this.errorMetrics = null;
        base.Detach();
    }
    public void Rewind() {
        if (!this.IsReady) {
            return;
        }
        this.Apply(Orientation.All);
    }
    public override void Move(int cell, int edge) {
    }
    /// <summary>
    /// Compares each node's bounding sphere with a sphere of radius Cutoff around the frame. For
    /// example, with cutoff 1000, a centre distance of 1200 and a radius of 100, the node lies
    /// wholly beyond the cutoff and gets culled mask 15.
    /// </summary>
    public override void Select(int index) {
        Vector3 position = this.positions.GetVector(index);
        double distance;
        double radius = this.radii[index];
        distance = this.frame.Distance(position);
        // A node wholly inside the cutoff returns early and its mask is not touched.
        if (distance + radius < this.cutoff) {
            return;
        }
        if (distance - radius > this.cutoff) {
            chunkData.SetCulledMask(index, 15);
            return;
        }
        // A node that is fine enough under the camera's error metric also returns without writing
        // a mask; distance is squared here to match the squared distance that ProjectError
        // receives elsewhere.
        if (this.camera.ProjectError(this.errorMetrics[index << 1], distance * distance, false) < this.toleranceSquared) {
            return;
        }
        int mask = 0;
        for (int side = 0; side < 4; side++) {
            int child = chunkData.GetChild(index, side);
            if (child != -1) {
                // -2 marks a leaf quadrant, which is tested by its own bounds; any other value
                // apart from -1 is recursed into.
                if (child == -2) {
                    Bounds3 bounds = ComputeBounds(index, side);
                    distance = this.frame.Distance(bounds.Center);
                    if (distance - bounds.Radius > this.cutoff) {
                        mask |= 1 << side;
                    }
                }
                else {
                    this.Select(child);
                }
            }
        }
        // Bit side is set only for leaf quadrants that lie wholly beyond the cutoff.
        chunkData.SetCulledMask(index, mask);
    }
}
