/// <summary>
/// Base class for mesh refinement rules that read per-sample attributes of a <see cref="Mesh"/>.
/// </summary>
internal abstract partial class RenderSurfaceBase : MeshRefinerBase, IHasSecondary {
    /// <summary>Per-sample values, or <c>null</c> if disabled.</summary>
    protected float[] reflectionMap;

    /// <summary>Per-sample values, or <c>null</c> if disabled.</summary>
    protected float[] refractionMap;

    /// <summary>Per-sample values, or <c>null</c> if disabled.</summary>
    protected float[] specularMap;

    /// <summary>Weights applied to the per-sample values.</summary>
    protected FloatVector4 tint;

    /// <summary>Per-sample values, or <c>null</c> if disabled.</summary>
    protected float[] emissiveMap;

    /// <summary>The sample positions, three values per sample.</summary>
    protected double[] samplePositions;

    /// <summary>The sample radii.</summary>
    protected float[] radii;

    /// <summary>The current occluder.</summary>
    protected IScalar occluder;

    /// <summary>Do <see cref="occluder"/> culling?</summary>
    protected bool hasOccluder;

    /// <summary>Source of the per-sample attributes.</summary>
    protected Mesh source;

    private bool reflectionEnabled;

    private bool refractionEnabled;

    private bool specularEnabled;

    /// <summary>Weights to apply on the next refresh.</summary>
    private FloatVector4 tintValue;

    private bool emissiveEnabled;

    /// <summary>Occluder to apply on the next refresh.</summary>
    private IScalar occluderValue;

    /// <summary>Weights applied to the per-sample values; negative components are clamped to zero.</summary>
    public FloatVector4 Tint {
        get => tintValue;
        // Clamping to zero keeps the weighted values from going negative, which would prevent a
        // split. The clamped value takes effect only at the next Refresh.
        set => tintValue = value.Max(0, 0, 0, 0);
    }

    ///<inheritdoc />
    public override void Refresh() {

        // Extract data arrays from the mesh
        reflectionMap = reflectionEnabled && source != null ? source.GetFloats(VertexAttribute.Reflection) : null;
        refractionMap = refractionEnabled && source != null ? source.GetFloats(VertexAttribute.Refraction) : null;
        specularMap = specularEnabled && source != null ? source.GetFloats(VertexAttribute.Specular) : null;
        tint = tintValue;
        emissiveMap = emissiveEnabled && source != null ? source.GetFloats(VertexAttribute.Emissive) : null;
        // The occluder and tint are latched here so that a change made during refinement does not
        // affect the current pass.
        occluder = occluderValue;
        // Occluder culling needs positions and radii, so Bind must run before Refresh for culling
        // to be enabled.
        hasOccluder = occluderValue != null && samplePositions != null && radii != null;
    }

    ///<inheritdoc />
    public override void Bind(Mesh mesh) {
        source = mesh;
        // The positions are three doubles per sample, indexed as index*3.
        samplePositions = mesh.GetDoubles(VertexAttribute.SamplePosition);
        radii = mesh.GetFloats(VertexAttribute.Radius);
    }

    ///<inheritdoc />
    public override string ToString() => Describe("Default");

    /// <summary>
    /// Creates a new <see cref="RenderSurfaceBase"/> with default values.
    /// </summary>
    protected RenderSurfaceBase() {
        reflectionEnabled = true;
        refractionEnabled = true;
        specularEnabled = true;
        emissiveEnabled = true;
        // Tint starts with all weights at one, and both the latched and pending copies are set so
        // they agree before the first Refresh.
        tint = tintValue = new FloatVector4(1, 1, 1, 1);
    }
}
