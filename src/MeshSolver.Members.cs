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
}
