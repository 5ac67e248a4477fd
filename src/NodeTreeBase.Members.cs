using System;

internal abstract partial class NodeTreeBase
{
    /// <summary>The buffer that owns the edge slots of this tree: the mesh's context.</summary>
    private MeshBuffer pool => Context;

    /// <summary>Four links per edge slot; entry 3 holds the state bits.</summary>
    protected int[] edgeLinks;

    /// <summary>Four children per edge slot.</summary>
    protected int[] edgeChildren;

    /// <summary>Three cube coordinates per vertex: the solver's cube coordinates.</summary>
    private int[] vertexCoords => CubeCoords;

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

    // The pass counters are the mesh's, which UpdateQuality clears before each pass and reads
    // after it: visited nodes are tested, fixed ones skipped, (de)activations failed; the active
    // nodes are the vertex count.
    private ref int visitCount => ref this.testedCount;

    private ref int fixedCount => ref this.skippedCount;

    private ref int activeCount => ref this.vertexCount;

    private ref int activationCount => ref this.failedCount;

    /// <summary>
    /// Binds the tree to its buffer (edge links and children are the buffer's face states and
    /// neighbours), the canvas it samples and the model, and queues it for refinement; the limiter
    /// decides each split, down to maxLevel, which is also the depth of a pass.
    /// </summary>
    internal void Attach(MeshBuffer buffer, ILayerCanvas canvas, IMathModel model, ILevelLimiter limiter, int maxLevel)
    {
        Bind(buffer, canvas, model);
        levelShift = LayerSet.ToShift(canvas.Count);
        BindVertices(buffer.FaceCapacity, buffer.Materials, levelShift);
        edgeLinks = buffer.FaceStates;
        edgeChildren = buffer.FaceNeighbours;
        sampleBuilder = new Integrator(model, canvas.Range);
        levelLimiter = limiter;
        this.maxLevel = maxLevel;
        maxDepth = maxLevel;
        // Only the radius channel (bit 32 of ComputeSeamMask) is bound.
        seamSeed = 32;
        buffer.Attach(this);
    }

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
