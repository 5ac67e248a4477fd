/*
 * Splits the camera's visible depth into three shadow cascades and prepares each one for
 * rendering. Update reads the target's center and X axis, refills cascade 0's light data through
 * the vertex updater and measures how far its vertices reach along that axis. It then picks split
 * distances, either from a rule that grows each slice by a pixel-area factor or as even thirds,
 * smooths each split with its own rolling average and gives neighbouring cascades overlapping
 * ranges. Each cascade's light data is copied from the previous cascade and clipped by split
 * planes, and the cascades then compute their matrices unless projection is skipped. Settings are
 * passed on to the vertex updater and to every cascade's projection, and Commit stores the marks
 * that Compute later hands to each cascade.
 */
using System;

internal sealed partial class CascadedShadowMap : Attachment, IFlagA, IComparableKey, IEquatable<IComparableKey>, IFilter, IPathHolder, IFloatScalar, IHasPrimary, IHasTertiary
{
    private ViewFrame target;

    /// <summary>
    /// Fraction used to widen the boundaries between cascades. It is multiplied by half the
    /// narrower of the two neighbouring slices.
    /// </summary>
    private double overlap;

    private Interval cullRange;

    private readonly ShadowCascade[] cascades;

    private readonly MeshMarks marks;

    private Vector3 lightDirection;

    private float depthRange;

    private bool stabilized;

    private readonly VertexUpdater vertexUpdater;

    /// <summary>
    /// One rolling average per split distance, so the splits used by Update change gradually rather
    /// than jumping to each new value.
    /// </summary>
    private readonly RollingAverage firstSplit;

    private readonly RollingAverage secondSplit;

    private readonly RollingAverage thirdSplit;

    private readonly RollingAverage lastSplit;

    private readonly int resolution;

    private Vector3 viewAxis;

    private Vector3 viewPosition;

    private CameraSettings projectionInfo;

    /// <summary>
    /// Setting the target also hands it to the vertex updater and to every cascade's projection.
    /// </summary>
    public ViewFrame Target {
        get {
            return target;
        }
        set {
            target = value;
            vertexUpdater.ViewSource = value;
            foreach (ShadowCascade cascade in cascades) {
                cascade.projection.Projection = value;
            }
        }
    }

    [Indexed]
    public int CascadeCount {
        get {
            return cascades.Length;
        }
    }

    public Interval CullRange {
        set {
            cullRange = value;
        }
    }

    public MeshMarks Camera {
        get {
            return vertexUpdater.StartLayer;
        }
    }

    public Vector3 LightRotation {
        set {
            lightDirection = value.Normalized();
        }
    }

    public float DepthRange {
        get {
            return depthRange;
        }
    }

    public float ShadowBias {
        get {
            return vertexUpdater.ViewRadius;
        }
        // Stored in the vertex updater, and the getter reads it back from there. Each cascade's
        // projection gets the same value as its minimum strength.
        set {
            vertexUpdater.ViewRadius = value;
            foreach (ShadowCascade cascade in cascades) {
                cascade.projection.MinimumStrength = value;
            }
        }
    }

    public float ShadowSoftness {
        get {
            return vertexUpdater.ViewDistance;
        }
        set {
            vertexUpdater.ViewDistance = value;
            foreach (ShadowCascade cascade in cascades) {
                // Each cascade receives half the softness as its tolerance, so a softness of 4
                // gives a tolerance of 2.
                cascade.projection.Tolerance = value / 2f;
            }
        }
    }

    public bool Stabilized {
        get {
            return stabilized;
        }
        set {
            stabilized = value;
        }
    }

    [Indexed]
    public int Resolution {
        get {
            return resolution;
        }
    }

    public Vector3 ViewPoint {
        get {
            return viewPosition;
        }
    }

    public Vector3 ViewDirection {
        get {
            return viewAxis;
        }
    }

    public CameraSettings ProjectionInfo {
        get {
            return projectionInfo;
        }
        set {
            projectionInfo = value;
            vertexUpdater.Quality = value;
            foreach (ShadowCascade cascade in cascades) {
                cascade.projection.DistanceMetric = value;
            }
        }
    }

    public ShadowCascade GetCascade(int index)
    {
        return cascades[index];
    }

    public Interval GetSplitRange(int index)
    {
        return cascades[index].splitRange;
    }

    public void Update(VisitorAction action = null, bool skipProjection = false)
    {
        // The cascade split planes are placed relative to this point and axis, so they must be
        // read before the light data is refilled.
        viewPosition = target.Center;
        viewAxis = target.AxisX;
        cascades[0].lightData.Clear();
        vertexUpdater.Flush(action);
        Vector3[] vertices = cascades[0].lightData.UsedVertices.Array;
        int count = cascades[0].lightData.UsedVertices.Length;
        Interval depths = Interval.Empty;
        for (int i = 0; i < count; i++) {
            Vector3 offset = vertices[i].Subtract(viewPosition);
            // Signed distance of each vertex along the view axis. The interval grows to span the
            // nearest and farthest vertex.
            depths = depths.Include(offset.Dot(viewAxis));
        }
        // The cull range trims the measured depths. If the trimmed range is empty the full span is
        // used, and if there were no vertices at all the unit interval is used.
        Interval range = cullRange.IsEmpty ? depths : depths.Intersect(cullRange);
        if (range.IsEmpty) {
            range = depths;
        }
        if (range.IsEmpty) {
            range = Interval.Unit;
        }
        // Converts the field of view from degrees to radians and takes the tangent of half of it.
        double tanHalfFov = MathUtil.Tan(projectionInfo.FieldOfView * 0.017453292519943295 * 0.5);
        double split0, split1, split2, split3;
        // The growth rule needs a range that starts in front of the camera and has some length;
        // otherwise the range is cut into even thirds.
        if (range.Min > 0d && range.Length > 0d) {
            double area = ConeArea(range.Max, tanHalfFov) - ConeArea(range.Min, tanHalfFov);
            double pixelArea = MathUtil.Square(projectionInfo.PixelSize(resolution * CascadeCount, range.Min, false));
            // Area ratio of the whole range to one pixel, passed through sqrt(max(r − 0.75, 0.25))
            // − 0.5 and floored at 0.01. For r = 4 this gives about 1.30, so the second and third
            // slices cover 1.30 and 1.69 times the first slice's area.
            double growth = MathUtil.Max(0.01, MathUtil.Sqrt(MathUtil.Max(area / pixelArea - 0.75, 0.25)) - 0.5);
            split0 = range.Min;
            // With tanHalfFov = 1, a start of 1 and pixelArea = 3, the first split is sqrt(1 + 3)
            // = 2. The last split comes from the same rule and is not clamped to range.Max.
            split1 = NextSplit(split0, pixelArea, tanHalfFov);
            split2 = NextSplit(split1, pixelArea * growth, tanHalfFov);
            split3 = NextSplit(split2, pixelArea * growth * growth, tanHalfFov);
        } else {
            split0 = range.Min;
            split1 = range.Min + range.Length * 1d / 3d;
            split2 = range.Min + range.Length * 2d / 3d;
            split3 = range.Max;
        }
        firstSplit.Add(split0);
        secondSplit.Add(split1);
        thirdSplit.Add(split2);
        lastSplit.Add(split3);
        split0 = firstSplit.Average();
        split1 = secondSplit.Average();
        split2 = thirdSplit.Average();
        split3 = lastSplit.Average();
        // Example: splits 1, 2, 4, 8 with overlap 0.5 give firstOverlap = min(1, 2) × 0.25 = 0.25
        // and secondOverlap = min(2, 4) × 0.25 = 0.5. The ranges are then [1, 2.25], [1.75, 4.5]
        // and [3.5, 8].
        double firstOverlap = MathUtil.Min(split1 - split0, split2 - split1);
        firstOverlap *= overlap / 2d;
        double secondOverlap = MathUtil.Min(split2 - split1, split3 - split2);
        secondOverlap *= overlap / 2d;
        // Only cascades 0 to 2 are given ranges here by index, so Update needs at least three
        // cascades.
        cascades[0].splitRange = Interval.FromBounds(split0, split1 + firstOverlap);
        cascades[1].splitRange = Interval.FromBounds(split1 - firstOverlap, split2 + secondOverlap);
        cascades[2].splitRange = Interval.FromBounds(split2 - secondOverlap, split3);
        // Cascade i copies cascade i−1 before that cascade is cut at its far plane. The copy
        // therefore still holds everything beyond the earlier near cut, and it is then cut at
        // cascade i's own near plane.
        for (int i = 1; i < cascades.Length; i++) {
            cascades[i].lightData.CopyFrom(cascades[i - 1].lightData);
            cascades[i].lightData.Subdivide(GetSplitPlane(i, true));
            cascades[i - 1].lightData.Subdivide(GetSplitPlane(i - 1, false));
        }
        if (skipProjection) {
            // When projection is skipped, Finish only marks non-empty cascades as usable and keeps
            // their previous matrices.
            foreach (ShadowCascade cascade in cascades) {
                cascade.Finish();
            }
            return;
        }
        foreach (ShadowCascade cascade in cascades) {
            cascade.Compute(viewPosition, viewAxis, lightDirection, stabilized, marks);
        }
        marks.CopyFrom(null);
    }

    public IGridCell Create(RenderContext context)
    {
        return new ShadowMappingResource(this, context.Graphics);
    }

    /// <summary>
    /// Two maps are equal when their cascade count and resolution match, and GetHashCode mixes the
    /// same two values.
    /// </summary>
    public bool Equals(IComparableKey other)
    {
        if (ReferenceEquals(other, this)) {
            return true;
        }
        CascadedShadowMap map = other as CascadedShadowMap;
        if (map == null) {
            return false;
        }
        return CascadeCount == map.CascadeCount && resolution == map.resolution;
    }

    public override int GetHashCode()
    {
        int hash = 1178733998;
        hash = HashCodeCombiner.MixInt(resolution, hash);
        hash = HashCodeCombiner.MixInt(CascadeCount, hash);
        return hash;
    }

    public override void Attach(IDataSource source)
    {
        base.Attach(source);
        vertexUpdater.Attach(source);
        foreach (ShadowCascade cascade in cascades) {
            cascade.projection.Attach(source);
            cascade.shadowTexture.Attach(source);
        }
    }

    public override void Detach()
    {
        vertexUpdater.Detach();
        foreach (ShadowCascade cascade in cascades) {
            cascade.projection.Detach();
            cascade.shadowTexture.Detach();
        }
    }

    public void Commit()
    {
        // Copies the vertex updater's start layer into the marks that Update later passes to every
        // cascade's Compute.
        marks.CopyFrom(Camera);
    }

    [HotPath]
    private static double ConeArea(double distance, double tanHalfFov)
    {
        // Returns distance² × tan(half field of view). The difference of this value at two
        // distances measures the slice between them.
        return distance * distance * tanHalfFov;
    }

    [HotPath]
    private static double NextSplit(double distance, double pixelArea, double tanHalfFov)
    {
        // Inverse of ConeArea: returns the distance whose ConeArea exceeds that of the given
        // distance by pixelArea.
        return MathUtil.Sqrt(distance * distance + pixelArea / tanHalfFov);
    }

    [HotPath]
    private Plane GetSplitPlane(int index, bool near)
    {
        Interval range = cascades[index].splitRange;
        double distance = near ? range.Min : range.Max;
        // The near plane faces along the view axis and the far plane faces against it, so both
        // normals point into the cascade's range.
        return Plane.FromPointNormal(viewPosition.Add(viewAxis.Multiply(distance)), near ? viewAxis : viewAxis.Negate());
    }
}
