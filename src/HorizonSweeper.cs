/*
 * Culls terrain nodes that nearer terrain hides from the view centre, using a 1024-bucket azimuth
 * horizon around the local up axis. Rewind builds axisU, axisV and up at the model point projected
 * from the view centre. Apply then drives Select and Collect, which descend until nodes are fine
 * enough and record, for each leaf, a bucket range, elevation values for its lowest and highest
 * points, and its farthest squared horizontal distance. Leaves are sorted nearest first and swept
 * in that order. Each one either raises the horizon in its buckets or, if it is below the horizon
 * in all of them, gets culled mask 15.
 */
#pragma warning disable
internal sealed partial class HorizonSweeper : TileSearchBase, IResettable, IScatterTarget, IProgressReporter, IPathHolder, IFloatScalar, IHasPrimary, IHasTertiary, IFilter {
    private float[] errorMetrics;
    private Vector3 eye;
    private ViewFrame frame;
    private float[] baseHeights;
    private float[] heightRanges;
    private IMathModel model;
    /// <summary>
    /// Holds one elevation value per azimuth bucket; smaller values are higher angles, and 32767
    /// marks a bucket that nothing has covered yet.
    /// </summary>
    private readonly short[] horizon;
    private Vector3 axisU;
    private Vector3 axisV;
    private Vector3 up;
    /// <summary>
    /// When positive, leaves whose radius is below this value are left out of the sweep: they
    /// neither cull other leaves nor get culled.
    /// </summary>
    private float minimumDepth;
    private float tolerance;
    private float toleranceSquared;
    private double[] positions;
    private float[] radii;
    private int capacity;
    /// <summary>
    /// nodes, order, reach and spans are parallel per-leaf slot arrays; order is the permutation
    /// sorted by reach, and node indices are read through it.
    /// </summary>
    private int[] nodes;
    private int count;
    /// <summary>
    /// Holds four shorts per slot: the lowest-point value (cover), the highest-point value (test),
    /// then the first and last bucket, which are walked upward modulo 1024.
    /// </summary>
    private short[] spans;
    private int[] order;
    private float[] reach;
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
            return HasJob;
        }
    }
    public float MinimumDepth {
        get {
            return minimumDepth;
        }
        set {
            minimumDepth = value;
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
    public HorizonSweeper() {
        Tolerance = 256f;
        eye = Vector3.Zero;
        horizon = new short[1024];
        axisU = Vector3.Zero;
        axisV = Vector3.Zero;
        up = Vector3.Zero;
        this.EnsureCapacity(1024L);
    }
    public override void Attach(IDataSource source) {
        base.Attach(source);
        model = source.Model;
        positions = materialSource.GetDoubles(VertexAttribute.Position);
        radii = materialSource.GetFloats(VertexAttribute.Radius);
        baseHeights = materialSource.GetFloats(VertexAttribute.BaseHeight);
        heightRanges = materialSource.GetFloats(VertexAttribute.HeightRange);
        errorMetrics = materialSource.GetFloats(VertexAttribute.ErrorMetric);
    }
    public override void Detach() {
        model = null;
        positions = null;
        radii = null;
        baseHeights = null;
        heightRanges = null;
        errorMetrics = null;
        base.Detach();
    }
    public void Rewind() {
        if (!IsReady) {
            return;
        }
        double height;
        Vector3 coord;
        // The local frame is built at the projected model point: axisU is AxisX × up normalized
        // and axisV is axisU × up normalized, so both lie across up.
        height = MathModelExtensions.ProjectPoint(model, frame.Center, out coord);
        Vector3 position;
        MathModelExtensions.SamplePair(model, coord, height, out position, out up);
        Vector3 axis = frame.AxisX;
        axis = axis.Cross(up);
        axisU = axis.Normalized();
        axis = axisU.Cross(up);
        axisV = axis.Normalized();
        for (int i = 0; i < horizon.Length; i++) {
            horizon[i] = 32767;
        }
        count = 0;
        eye = frame.Center;
        Apply(Orientation.All);
        // Sorting by reach puts the nearest leaves first, so they shape the horizon before farther
        // leaves are tested against it.
        if (count > 1) {
            this.SortRange(0, count - 1);
        }
        for (int k = 0; k < count; k++) {
            int slot = order[k];
            int node = nodes[slot];
            if (!(minimumDepth > 0f) || !(radii[node] < minimumDepth)) {
                slot <<= 2;
                short coverValue = spans[slot++];
                int testValue = spans[slot++];
                short firstBucket = spans[slot++];
                int lastBucket = spans[slot];
                int bucket = firstBucket;
                bool hidden = true;
                while (true) {
                    // When the leaf's lowest point is at or above the horizon, the leaf becomes
                    // the new horizon in this bucket and stays visible.
                    if (coverValue <= horizon[bucket]) {
                        horizon[bucket] = coverValue;
                        hidden = false;
                    } else {
                        // Otherwise the leaf stays hidden only if its highest point is also below
                        // the horizon here; a single bucket where it shows keeps it visible.
                        hidden &= testValue > horizon[bucket];
                    }
                    if (bucket == lastBucket) {
                        break;
                    }
                    // Steps upward and wraps 1023 to 0, so a range with first bucket 1000 and last
                    // bucket 20 covers 1000 to 1023 and then 0 to 20.
                    bucket = bucket + 1 & 1023;
                }
                if (hidden) {
                    chunkData.SetCulledMask(node, 15);
                }
            }
        }
    }
    public override void Move(int cell, int off) {
    }
    /// <summary>
    /// The four values from GetChildren are passed to Collect as the root's corner vertices.
    /// </summary>
    public override void Select(int index) {
        IntVector4 corners = chunkData.GetChildren(index);
        this.Collect(index, corners.X, corners.Y, corners.Z, corners.W);
    }
    /// <summary>
    /// Maps a 2D direction to an azimuth bucket in [0, 1024), 256 per octant pair. For example, along =
    /// 1, across = 0 gives bucket 0 and along = 0, across = 1 gives bucket 256.
    /// </summary>
    internal static int ComputeBucket(double along, double across) {
        if (across < along) {
            if (across > -along) {
                // This branch covers about -45° to 45° around axisU, giving 896 to 1152 before the
                // mask, and & 1023 wraps that range. For example, along = 1 and across = 0.5 give
                // floor(1088.5) & 1023 = 64.
                return (int)MathUtil.Floor(1024d + 128d * across / along + 0.5) & 1023;
            }
            // Lower quarter: along = 0 and across = -1 give 768.
            return (int)MathUtil.Floor(768d - 128d * along / across + 0.5);
        }
        if (across > -along) {
            return (int)MathUtil.Floor(256d - 128d * along / across + 0.5);
        }
        // Rear quarter: along = -1 and across = 0 give 512.
        return (int)MathUtil.Floor(512d + 128d * across / along + 0.5);
    }
    /// <summary>
    /// Turns a horizontal distance a, passed as a negative number, and a height b into an elevation
    /// value that falls as the angle rises. With a = -1, b = 0 gives 512, b = 1 gives 384 and b =
    /// -1 gives 640.
    /// </summary>
    internal static double BucketAngle(double a, double b) {
        if (!(b < a)) {
            return 512d + 128d * b / a;
        }
        return 768d - 128d * a / b;
    }
    private void EnsureCapacity(long size) {
        order = ArrayUtil2<int>.Grow(order, count, size);
        nodes = ArrayUtil2<int>.Grow(nodes, count, size);
        reach = ArrayUtil2<float>.Grow(reach, count, size);
        order = ArrayUtil2<int>.Grow(order, count, size);
        spans = ArrayUtil2<short>.Grow(spans, count << 2, order.Length * 4L);
        capacity = order.Length;
    }
    /// <summary>
    /// Sorts order[low..high] in place by ascending reach with a quicksort, using the median of the
    /// low, middle and high entries as the pivot.
    /// </summary>
    private void SortRange(int low, int high) {
        int left, right, middle;
        int first = order[low];
        float pivot;
        int second;
        if (reach[first] > reach[second = order[high]]) {
            order[low] = second;
            order[high] = first;
        }
        middle = low + high >> 1;
        first = order[low];
        if (reach[first] > reach[second = order[middle]]) {
            order[low] = second;
            order[middle] = first;
        }
        first = order[high];
        if (reach[second = order[middle]] > reach[first]) {
            order[high] = second;
            second = order[middle] = first;
        }
        pivot = reach[second];
        left = low;
        right = high;
        do {
            while (left < high && reach[order[left]] < pivot) {
                left++;
            }
            while (right > low && reach[order[right]] > pivot) {
                right--;
            }
            if (left >= right) {
                break;
            }
            first = order[left];
            order[left++] = order[right];
            order[right--] = first;
        } while (left <= right);
        if (left > low) {
            this.SortRange(low, left - 1);
        }
        if (right < high) {
            this.SortRange(right + 1, high);
        }
    }
    /// <summary>
    /// Adds one corner to a leaf slot and returns that corner's bucket. It widens reach to the
    /// corner's squared horizontal distance, raises the cover value (padded by 2 before rounding
    /// up, capped at 32767) and lowers the test value.
    /// </summary>
    private int ProjectCorner(int vertex, int slot, float lowHeight, float highHeight) {
        double offsetY, offsetZ, along, across;
        int bucket;
        float baseHeight = baseHeights[vertex];
        vertex *= 3;
        double offsetX = positions[vertex] - eye.X;
        offsetY = positions[vertex + 1] - eye.Y;
        offsetZ = positions[vertex + 2] - eye.Z;
        along = offsetX * axisU.X + offsetY * axisU.Y + offsetZ * axisU.Z;
        across = offsetX * axisV.X + offsetY * axisV.Y + offsetZ * axisV.Z;
        bucket = ComputeBucket(along, across);
        along = along * along + across * across;
        if (along > reach[slot]) {
            reach[slot] = (float)along;
        }
        along = -MathUtil.Sqrt(along);
        across = offsetX * up.X + offsetY * up.Y + offsetZ * up.Z;
        double angle = BucketAngle(along, across + (lowHeight - baseHeight));
        angle = MathUtil.Ceiling(angle + 2d);
        if (angle > spans[slot = slot << 2]) {
            spans[slot] = (short)MathUtil.Min(32767d, angle);
        }
        angle = BucketAngle(along, across + highHeight - baseHeight);
        angle = MathUtil.Floor(angle);
        if (angle < spans[slot = slot + 1]) {
            spans[slot] = (short)angle;
        }
        return bucket;
    }
    private void Collect(int node, int first, int second, int third, int fourth) {
        double offsetX, offsetY, offsetZ;
        float lowHeight, highHeight;
        int edge0, edge2, child0, child1, child2, child3, minFront, maxFront, minBack, maxBack, bucket;
        int slot = node * 3;
        offsetX = positions[slot] - eye.X;
        offsetY = positions[slot + 1] - eye.Y;
        offsetZ = positions[slot + 2] - eye.Z;
        edge0 = chunkData.GetEdgeVertex(node, 0);
        edge2 = chunkData.GetEdgeVertex(node, 2);
        child0 = chunkData.GetVertexChild(edge0, 0);
        child1 = chunkData.GetVertexChild(edge0, 1);
        child2 = chunkData.GetVertexChild(edge2, 0);
        child3 = chunkData.GetVertexChild(edge2, 1);
        // Subdivision needs both edge vertices and all four of their children; if any of them is
        // negative, the node is recorded as a leaf.
        if (edge0 >= 0 && edge2 >= 0 && child0 >= 0 && child1 >= 0 && child2 >= 0 && child3 >= 0) {
            double distanceSquared = GeometryUtil.LengthSquared(offsetX, offsetY, offsetZ);
            double radiusSquared = radii[node];
            radiusSquared *= radiusSquared;
            // The node is refined when the eye is inside its bounding sphere or when the projected
            // error exceeds the squared tolerance.
            if (radiusSquared > distanceSquared || camera.ProjectError(errorMetrics[node << 1], distanceSquared, true) > toleranceSquared) {
                int edge1 = chunkData.GetEdgeVertex(node, 1);
                int edge3 = chunkData.GetEdgeVertex(node, 3);
                // Each child's corner vertices are built from the parent's corners, its edge
                // vertices and the node itself.
                this.Collect(child0, edge0, edge1, node, first);
                this.Collect(child1, edge3, edge0, node, third);
                this.Collect(child2, edge2, edge3, node, second);
                this.Collect(child3, edge1, edge2, node, fourth);
                return;
            }
        }
        slot = node << 1;
        lowHeight = heightRanges[slot];
        highHeight = heightRanges[slot | 1];
        if (count == capacity) {
            this.EnsureCapacity(count + 1L);
        }
        nodes[count] = node;
        order[count] = count;
        // reach starts at 0 and is widened only by the four corners in ProjectCorner; the node
        // centre adds nothing to it.
        reach[count] = 0f;
        slot = count << 2;
        double along = offsetX * axisU.X + offsetY * axisU.Y + offsetZ * axisU.Z;
        double across = offsetX * axisV.X + offsetY * axisV.Y + offsetZ * axisV.Z;
        along = -MathUtil.Sqrt(along * along + across * across);
        across = offsetX * up.X + offsetY * up.Y + offsetZ * up.Z;
        float baseHeight = baseHeights[node];
        // The node centre seeds the cover value (rounded up) and the test value (rounded down),
        // and the corners then widen both.
        double angle = MathUtil.Ceiling(BucketAngle(along, across + (lowHeight - baseHeight)));
        spans[slot++] = (short)angle;
        angle = MathUtil.Floor(BucketAngle(along, across + highHeight - baseHeight));
        spans[slot++] = (short)angle;
        bucket = this.ProjectCorner(first, count, lowHeight, highHeight);
        // Buckets below 512 count as front and buckets from 512 up as back; each half tracks its
        // own min and max, so a range that crosses the wrap can be rebuilt.
        if (bucket < 512) {
            minFront = (maxFront = bucket);
            minBack = int.MaxValue;
            maxBack = int.MinValue;
        } else {
            minFront = int.MaxValue;
            maxFront = int.MinValue;
            minBack = (maxBack = bucket);
        }
        bucket = this.ProjectCorner(second, count, lowHeight, highHeight);
        if (bucket < 512) {
            if (bucket < minFront) {
                minFront = bucket;
            }
            if (bucket > maxFront) {
                maxFront = bucket;
            }
        } else {
            if (bucket < minBack) {
                minBack = bucket;
            }
            if (bucket > maxBack) {
                maxBack = bucket;
            }
        }
        bucket = this.ProjectCorner(third, count, lowHeight, highHeight);
        if (bucket < 512) {
            if (bucket < minFront) {
                minFront = bucket;
            }
            if (bucket > maxFront) {
                maxFront = bucket;
            }
        } else {
            if (bucket < minBack) {
                minBack = bucket;
            }
            if (bucket > maxBack) {
                maxBack = bucket;
            }
        }
        bucket = this.ProjectCorner(fourth, count, lowHeight, highHeight);
        if (bucket < 512) {
            if (bucket < minFront) {
                minFront = bucket;
            }
            if (bucket > maxFront) {
                maxFront = bucket;
            }
        } else {
            if (bucket < minBack) {
                minBack = bucket;
            }
            if (bucket > maxBack) {
                maxBack = bucket;
            }
        }
        if (maxBack >= 0) {
            if (maxFront >= 0) {
                // When the corners fall in both halves, the gap between the two midpoints decides
                // the span. If the sum difference is under 1024, the range runs upward from
                // minFront to maxBack; otherwise it runs from minBack through 1023 and 0 to
                // maxFront.
                if (minBack + maxBack - minFront - maxFront < 1024) {
                    maxFront = maxBack;
                } else {
                    minFront = minBack;
                }
            } else {
                // When only back buckets are present the range is minBack to maxBack; with only
                // front buckets, the front min and max are already in place.
                minFront = minBack;
                maxFront = maxBack;
            }
        }
        spans[slot++] = (short)minFront;
        spans[slot] = (short)maxFront;
        count++;
    }
}
