using System;

internal abstract partial class NodeTreeBase
{
    /// <summary>The buffer that owns the edge slots of this tree.</summary>
    private MeshBuffer pool;

    /// <summary>Four links per edge slot; entry 3 holds the state bits.</summary>
    protected int[] edgeLinks;

    /// <summary>Four children per edge slot.</summary>
    protected int[] edgeChildren;

    /// <summary>Three cube coordinates per vertex.</summary>
    private int[] vertexCoords;

    private int[] vertexAttributes;

    private int[] baseEdges;

    protected int[] topNodes;

    private Deque<int> pendingEdges;

    private Integrator sampleBuilder;

    private ISampleFilter sampleFilter;

    private IVertexSink vertexSink;

    private ILevelLimiter levelLimiter;

    private int levelShift;

    private int maxLevel;

    private int seamSeed;

    private int constraintTag;

    private int visitCount;

    private int fixedCount;

    private int activeCount;

    private int activationCount;

    /// <summary>The cube table the base mesh is built from.</summary>
    protected abstract CubeTable CreateStateSet();

    /// <summary>Frees the extra nodes a smoother allocated.</summary>
    internal abstract void ApplyPostPass();

    private VertexCoordinates CoordHelper
    {
        get { return new VertexCoordinates(this.vertexCoords); }
    }

    /// <summary>Reads and writes the cube position of a vertex, three ints each.</summary>
    private readonly struct VertexCoordinates
    {
        private readonly int[] coords;

        public VertexCoordinates(int[] coords)
        {
            this.coords = coords;
        }

        public Edge Position(int vertex)
        {
            int i = vertex * 3;
            return new Edge(this.coords[i], this.coords[i + 1], this.coords[i + 2]);
        }

        public void Position(int vertex, Edge position)
        {
            int i = vertex * 3;
            this.coords[i] = position.X;
            this.coords[i + 1] = position.Y;
            this.coords[i + 2] = position.Z;
        }
    }
}

internal abstract partial class NodeTreeBase
{
    /// <summary>The canvas the vertex samples are read from.</summary>
    private ILayerCanvas sampleContext => Canvas;
}
