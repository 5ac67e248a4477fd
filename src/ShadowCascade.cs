internal sealed partial class ShadowCascade
{
    internal readonly ProximityCollector shadowTexture;

    internal readonly ThresholdRefiner projection;

    /// <summary>
    /// Set to true by Reset and to false once Compute or Finish succeeds. IsValid returns this flag
    /// as it stands, so IsValid being true means there is nothing to render.
    /// </summary>
    private bool empty;

    private readonly int index;

    internal readonly MarchingTetrahedra lightData;

    private readonly HullBuilder viewport;

    private IVectorShape shape;

    private Matrix42 lightView;

    private Matrix42 viewMatrix;

    private bool cached;

    private bool warpPerspective;

    private Matrix42 shadowMatrix;

    /// <summary>
    /// Largest depth of the cascade's vertices under the third row of shadowMatrix, never below 0.
    /// It is 0 after Reset.
    /// </summary>
    private double maxDepth;

    internal Interval splitRange;

    [Indexed]
    public IBatchSink<MeshJob> Output {
        get {
            return shadowTexture;
        }
    }

    public MeshMarks Camera {
        get {
            return projection.EndLayer;
        }
    }

    [Indexed]
    public int Index {
        get {
            return index;
        }
    }

    public bool IsValid {
        get {
            return empty;
        }
    }

    [Indexed]
    public MarchingTetrahedra LightData {
        get {
            return lightData;
        }
    }

    [Indexed]
    public HullBuilder Viewport {
        get {
            return viewport;
        }
    }

    public Matrix42 ViewMatrix {
        get {
            return viewMatrix;
        }
    }

    public Matrix42 ShadowMatrix {
        get {
            return shadowMatrix;
        }
    }

    public double MaxDepth {
        get {
            return maxDepth;
        }
    }

    public Interval SplitRange {
        get {
            return splitRange;
        }
    }

    /// <summary>
    /// Leaves the cascade empty: the light data and hull segments are cleared and every matrix is
    /// set to identity.
    /// </summary>
    private void Reset()
    {
        empty = true;
        lightData.Clear();
        viewport.ResetSegments();
        lightView = Matrix42.Identity;
        viewMatrix = lightView;
        shadowMatrix = lightView;
        maxDepth = 0d;
    }

    internal void Compute(Vector3 position, Vector3 direction, Vector3 lightDirection, bool zeroToOneDepth, MeshMarks marks)
    {
        shape = null;
        // A cascade with no depth range is cleared rather than left with stale matrices.
        if (splitRange.IsEmpty) {
            Reset();
            return;
        }
        int count = lightData.UsedVertices.Length;
        Vector3[] vertices = lightData.UsedVertices.Array;
        // Looks from the camera position along the light direction, using the reversed view
        // direction as the up vector.
        lightView = Matrix42.LookAt(position, position.Add(lightDirection), direction.Negate(), true);
        Bounds32 bounds = Bounds32.Empty;
        for (int i = 0; i < count; i++) {
            bounds = bounds.Include(lightView.Transform(vertices[i], 1d));
        }
        // Maps the light-space bounds onto a unit box with Y flipped. The result is used only as
        // the hull builder's anchor.
        Matrix42 fit = Matrix42.Scaling(1d / bounds.Width, -1d / bounds.Height, -1d / bounds.Depth, 1d);
        fit = fit.Multiply(Matrix42.Translation(-bounds.MinX, -bounds.MaxY, -bounds.MinZ));
        viewport.Anchor = fit.Multiply(lightView);
        viewport.BuildSegments(lightData.UsedVertices, 30);
        // Fewer than four hull segments are treated as an empty cascade.
        if (viewport.SegmentCount < 4) {
            Reset();
            return;
        }
        if (projection.HasJob) {
            // The caller's marks are copied into the projection's end layer before it is rewound.
            projection.EndLayer.CopyFrom(marks);
            projection.Rewind();
        }
        if (shadowTexture.HasJob) {
            shadowTexture.Flush();
        }
        if (warpPerspective) {
            // Sine of the angle between the view and light directions, taken from their dot
            // product.
            double sinAngle = MathUtil.Sqrt(MathUtil.Max(0d, 1d - MathUtil.Square(direction.Dot(lightDirection))));
            double near = (splitRange.Min + MathUtil.Sqrt(splitRange.Min * (splitRange.Min + splitRange.Length * sinAngle))) / sinAngle;
            Vector3 eye = lightView.Transform(position.Add(direction.Multiply(splitRange.Min)), 1d);
            // Places the warp eye above the top of the bounds by the near distance. The far
            // distance then adds the full height of the bounds.
            eye = new Vector3(eye.X, bounds.MaxY + near, eye.Z);
            double far = near + bounds.Height;
            Matrix42 warp = new Matrix42(near, 0d, 0d, 0d, 0d, far / (far - near), 0d, 1d, 0d, 0d, near, 0d, 0d, near * far / (near - far), 0d, 0d);
            warp = warp.Multiply(Matrix42.Translation(eye.Negate()));
            lightView = warp.Multiply(lightView);
            bounds = Bounds32.Empty;
            for (int i = 0; i < count; i++) {
                // The bounds are measured again because the warp has changed the light-space
                // coordinates.
                bounds = bounds.Include(lightView.Transform(vertices[i], 1d));
            }
        }
        double minZ = bounds.MinZ;
        double maxZ = bounds.MaxZ;
        Matrix42 clip;
        // Z is scaled to [0, 1] when zeroToOneDepth is set and to [−1, 1] otherwise. X and Y
        // always map to [−1, 1]; for a width of 10 the scale is 0.2, so minX lands on −1 and maxX
        // on +1.
        if (zeroToOneDepth) {
            clip = Matrix42.Translation(-1d, -1d, 0d);
            clip = clip.Multiply(Matrix42.Scaling(2d / bounds.Width, 2d / bounds.Height, 1d / (maxZ - minZ), 1d));
        } else {
            clip = Matrix42.Translation(-1d, -1d, -1d);
            clip = clip.Multiply(Matrix42.Scaling(2d / bounds.Width, 2d / bounds.Height, 2d / (maxZ - minZ), 1d));
        }
        Matrix42 shadow = clip.Multiply(Matrix42.Translation(-bounds.MinX, -bounds.MinY, -minZ));
        shadow = shadow.Multiply(lightView);
        shadowMatrix = shadow.Multiply(Matrix42.Translation(position));
        // Unlike the shadow matrix, this one maps X and Z to [0, 1] and flips Y, so the top of the
        // bounds becomes 0.
        Matrix42 view = Matrix42.Scaling(1d / bounds.Width, -1d / bounds.Height, 1d / (maxZ - minZ), 1d);
        view = view.Multiply(Matrix42.Translation(-bounds.MinX, -bounds.MaxY, -minZ));
        lightView = view.Multiply(lightView);
        viewMatrix = lightView.Multiply(Matrix42.Translation(position));
        maxDepth = 0d;
        for (int i = 0; i < count; i++) {
            Vector3 offset = vertices[i].Subtract(position);
            // Applies only the third row of shadowMatrix to each vertex's offset from the camera
            // position.
            double depth = shadowMatrix.M20 * offset.X + shadowMatrix.M21 * offset.Y + shadowMatrix.M22 * offset.Z + shadowMatrix.M23;
            if (depth > maxDepth) {
                maxDepth = depth;
            }
        }
        empty = false;
    }

    /// <summary>
    /// Used when projection is skipped: it checks only the split range and keeps the matrices from
    /// the last Compute.
    /// </summary>
    internal void Finish()
    {
        shape = null;
        if (splitRange.IsEmpty) {
            Reset();
            return;
        }
        empty = false;
    }
}
