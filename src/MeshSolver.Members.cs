using System;

internal abstract partial class MeshSolver
{
    /// <summary>Packed horizon angles, one word per vertex.</summary>
    private long[] horizons;

    /// <summary>Ambient occlusion in the top 16 bits, the rest shading data.</summary>
    private long[] shading;

    private int[] vertexFlags;

    private int[] vertexVersions;

    private DoubleVec3 positions;

    /// <summary>The positions before displacement.</summary>
    private DoubleVec3 basePositions;

    private float[] displacements;

    /// <summary>Min and max per vertex, two entries each.</summary>
    private float[] displacementRanges;

    private float[] elevations;

    private float[] elevationRanges;

    private long[] materials;

    private long[] materialMasks;

    private int[] materialStats;

    private float[] materialGradients;

    private float[] shadingGradients;

    private float[] curvatures;

    /// <summary>Three cube coordinates per vertex.</summary>
    private int[] cubeCoords;

    private IntVec3 coordinates;

    private DoubleVec2 geoCoordinates;

    private FloatVec3 normals;

    private FloatVec3 initialNormals;

    private float[] vertexRadii;

    private float[] areas;

    /// <summary>Two areas per vertex.</summary>
    private float[] vertexAreas;

    private ICopyable projection;

    private Interval cellExtent;

    private double cubeScale;

    private double horizonScale;

    private bool flipNormals;

    /// <summary>
    /// Binds the per-vertex data to the buffer's vertex slots: positions and radii are the
    /// buffer mesh's Position and Radius channels, which the refiners read; the cube coordinates
    /// (in 2^30 cube units, scaled down by levelShift for the model) and the areas are the solver's.
    /// </summary>
    protected void BindVertices(int capacity, Mesh mesh, int levelShift)
    {
        this.positions = (DoubleVec3)(mesh.FindAttribute(VertexAttribute.Position) ?? mesh.AddAttribute(VertexAttribute.Position));
        this.vertexRadii = ((FloatScalar)(mesh.FindAttribute(VertexAttribute.Radius) ?? mesh.AddAttribute(VertexAttribute.Radius))).Data;
        this.coordinates = new IntVec3(capacity);
        this.cubeCoords = this.coordinates.Data;
        this.vertexAreas = new float[capacity * 2];
        this.cubeScale = 1.0 / (1 << levelShift);
        // As the normal rasters do: normals flip when the model's axis is not up.
        this.flipNormals = this.model.Axis != Axis.Up;
    }

    /// <summary>Three cube coordinates per vertex; the tree's vertex coordinates.</summary>
    protected int[] CubeCoords
    {
        get { return this.cubeCoords; }
    }
}
