using System;

/// <summary>
/// Decides mesh refinement from view-dependent error terms.
/// </summary>
internal sealed partial class ScreenSurface : RenderSurfaceBase, IHasPrimary, IHasTertiary {
    /// <summary>Per-sample edge length ratios.</summary>
    private float[] edgeRatios;

    /// <summary>Slope limit, in degrees.</summary>
    private double slopeLimit;

    /// <summary>Cosine threshold derived from <see cref="slopeLimit"/>.</summary>
    private double slopeCosine;

    /// <summary>The view frame used for the current refresh.</summary>
    private readonly ViewFrame frame;

    /// <summary>Source of the view frame.</summary>
    private ViewFrame transform;

    private UnitMap reflection;

    private UnitMap reflectionSource;

    private UnitMap refraction;

    private UnitMap refractionSource;

    private UnitMap specular;

    private UnitMap specularSource;

    /// <summary>Normalized light direction used for the current refresh.</summary>
    private Vector3 lightDirection;

    /// <summary>Normalized light direction.</summary>
    private Vector3 lightDirectionSource;

    private bool lightEnabled;

    private double lightFactor;

    private double lightFactorSource;

    private double snapDistance;

    private double snapDistanceSquared;

    /// <summary>Per-sample normals.</summary>
    private float[] normals;

    /// <summary>Camera settings used for the current refresh.</summary>
    private readonly CameraSettings camera;

    /// <summary>Source of the camera settings.</summary>
    private CameraSettings occluderSettings;

    ///<inheritdoc />
    public ViewFrame Transform {
        get => transform;
        set => transform = value;
    }

    ///<inheritdoc />
    public UnitMap ReflectionSource {
        set => reflectionSource = value;
    }

    ///<inheritdoc />
    public UnitMap RefractionSource {
        set => refractionSource = value;
    }

    ///<inheritdoc />
    public UnitMap SpecularSource {
        set => specularSource = value;
    }

    ///<inheritdoc />
    public Vector3 LightDirection {
        set => lightDirectionSource = value.Normalize();
    }

    ///<inheritdoc />
    public CameraSettings Occluder {
        get => occluderSettings;
        set => occluderSettings = value;
    }

    ///<inheritdoc />
    public override bool ShouldSplit(int index, int left, int right, double threshold) {

        // Calculate the squared distance from the view point to the sample
        Vector3 v = frame.Center;
        // Positions are stored three per sample, and the same offset i is used to index the
        // normals.
        int i = index * 3;
        double dx = samplePositions[i ];
        double dy = samplePositions[i + 1];
        double dz = samplePositions[i + 2];
        double tx = v.X - dx;
        double ty = v.Y - dy;
        double tz = v.Z - dz;
        double w = tx * tx + ty * ty + tz * tz;

        // Test whether the viewpoint is inside the sample bounds: if so, always accept
        double r = radii[index];
        // r now holds the squared radius so it can be compared with the squared distance w without
        // a square root. Later uses of r also see the squared value.
        r *= r;
        if (w < r)
            return true;

        // Perform occluder culling on the sample
        if (hasOccluder && occluder.Classify(dx, dy, dz, radii[index]) == -2)
            return false;

        // Perform camera culling on the sample
        bool outside;
        if (camera.IsEnabled) {
            // The offset from the sample to the view is rotated into frame axes before the camera
            // test.
            v = frame.ToWorld(tx, ty, tz);
            outside = !camera.Intersects(v.X, v.Y, v.Z, radii[index]);
        } else
            outside = false;

        // Calculate the refinement terms
        double u = MathUtil.Sqrt(w);
        double edge;
        if (edgeRatios != null) {
            // Edge ratios are stored two per sample, and only the first one is read. If the ratio
            // is below the squared radius, the threshold is raised in proportion.
            edge = edgeRatios[index << 1];
            if (edge < r)
                threshold *= r / edge;
        } else
            edge = r * 2;

        // Adjust the threshold for the camera
        threshold = camera.AdjustThreshold(threshold, w, outside);

        // Calculate the slope taper
        double map;
        if (normals != null) {
            // This is the cosine between the normal and the view direction, from the dot product
            // divided by the distance u. A sample facing away beyond the slope limit gets zero and
            // a 100 times larger threshold.
            map = tx * normals[i] + ty * normals[i + 1] + tz * normals[i + 2];
            map /= u;
            if (map < slopeCosine) {
                map = 0;
                threshold *= 100;
            } else
                map = map < 0 ? 0 : map;
        } else
            map = 1;

        // Test the weighted per-sample values
        if (specularMap != null && specularMap[index] * tint.X > threshold)
            return true;
        if (refractionMap != null && refractionMap[index] * tint.Y > threshold)
            return true;
        // The emissive, reflection and lighting terms only count for samples with a non-zero slope
        // taper.
        if (map > 0) {
            if (emissiveMap != null && emissiveMap[index] * tint.Z * specular.Apply(u) > threshold)
                return true;
            double v1 = refraction.Apply(u);
            if (v1 > 0 && reflectionMap != null && reflectionMap[index] * tint.W * v1 > threshold)
                return true;

            // Calculate the light direction terms
            if (lightEnabled) {
                int j = left * 3;
                int k = right * 3;
                double v2;
                if ((v2 = reflection.Apply(u)) > 0) {
                    // This is the lighting at this sample, clamped to zero on the back side.
                    double tMid = MathUtil.Max(0, lightDirection.Dot(normals[i], normals[i + 1], normals[i + 2]));
                    // The lighting change to each neighbor (left, right) is averaged and then
                    // scaled by edge length, light factor and the larger of the slope taper and
                    // v2.
                    double tBen = (MathUtil.Abs(MathUtil.Max(0, lightDirection.Dot(normals[j], normals[j + 1], normals[j + 2])) - tMid) +
                            MathUtil.Abs(MathUtil.Max(0, lightDirection.Dot(normals[k], normals[k + 1], normals[k + 2])) - tMid)) *
                        .5 * (edge * lightFactor) * MathUtil.Max(map, v2);
                    if (tBen > threshold)
                        return true;
                }
                // This term grows as v2 falls below 1, so the two lighting terms blend from one to
                // the other.
                if (v2 < 1) {
                    double ax = samplePositions[k];
                    double ay = samplePositions[k + 1];
                    double az = samplePositions[k + 2];
                    double bx = samplePositions[j];
                    double by = samplePositions[j + 1];
                    double bz = samplePositions[j + 2];
                    double foveRayX = lightDirection.X;
                    double foveRayY = lightDirection.Y;
                    double foveRayZ = lightDirection.Z;
                    double a1, a2;
                    // The neighbors are projected onto the plane through the sample perpendicular
                    // to the light, relative to the sample.
                    a1 = a2 = lightDirection.Dot(dx, dy, dz);
                    a1 -= lightDirection.Dot(ax, ay, az);
                    a2 -= lightDirection.Dot(bx, by, bz);
                    ax += foveRayX * a1 - dx;
                    ay += foveRayY * a1 - dy;
                    az += foveRayZ * a1 - dz;
                    bx += foveRayX * a2 - dx;
                    by += foveRayY * a2 - dy;
                    bz += foveRayZ * a2 - dz;
                    // This cross product gives twice the area of the projected triangle. The dx,
                    // dy and dz values are reused here.
                    dx =  ay * bz - az * by;
                    dy = az * bx - ax * bz;
                    dz = ax * by - ay * bx;
                    double tBig = .5 * MathUtil.Sqrt(dx * dx + dy * dy + dz * dz) * 2 * ((1 - v2) * lightFactor);
                    if (tBig > threshold)
                        return true;
                }
            }
        }

        // Do dead-zone taper
        return camera.Measure(edge, w, outside) > snapDistanceSquared;
    }

    ///<inheritdoc />
    public override void Refresh() {
        base.Refresh();

        // Make the slope culling cap
        slopeCosine = slopeLimit < 90 ? MathUtil.Cos((slopeLimit + 90) * 0.017453292519943295) : -2;

        // Cache the view frame as a per-frame value
        frame.CopyFrom(transform);

        // Latch the per-frame parameters
        reflection = reflectionSource;
        refraction = refractionSource; 
        specular = specularSource;
        lightDirection = lightDirectionSource;
        // The lighting terms need the normals and edge ratios bound, a positive factor and a
        // non-zero direction, so Bind must run before Refresh.
        lightEnabled = lightFactorSource > 0 && !lightDirectionSource.IsZero && normals != null && edgeRatios != null;
        lightFactor = lightFactorSource;
        snapDistanceSquared = snapDistance * snapDistance;
        // The camera settings are copied so that later changes take effect only at the next
        // Refresh.
        camera.CopyFrom(occluderSettings);
    }

    ///<inheritdoc />
    public override void Bind(Mesh mesh) {
        base.Bind(mesh);

        // Setup field taper
        edgeRatios = mesh.TryGetFloats(VertexAttribute.EdgeRatio);
        float[] vec = mesh.GetFloats(VertexAttribute.Normal);
        normals = vec;
    }

    ///<inheritdoc />
    public override string ToString() => Describe("Screen");
}
