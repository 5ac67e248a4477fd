internal abstract partial class TileSearchBase : Attachment, IScatterTarget, IProgressReporter, IPathHolder
{
    /// <summary>
    /// Face being walked: TryEnterCell sets it and ExitCell resets it to None. TileTreeBuilder
    /// copies it into every MeshJob it emits.
    /// </summary>
    protected Orientation currentEdge;

    protected MeshMarks startLayer;

    protected MeshMarks endLayer;

    /// <summary>
    /// Scratch buffer of ten vertex indices, which heightSource.GetVertices fills for a leaf
    /// polygon in RayIntersector.
    /// </summary>
    protected readonly int[] cellIndices;

    private DoubleVec3 positions;

    public MeshMarks StartLayer
    {
        get
        {
            return this.startLayer;
        }
        set
        {
            // Assigning the same value does nothing. A new value rebuilds the tree only once job
            // is set, because RebuildTree goes through job.
            if (this.startLayer == value)
            {
                return;
            }
            this.startLayer = value;
            if (this.job == null)
            {
                return;
            }
            this.RebuildTree();
        }
    }

    public MeshMarks EndLayer
    {
        get
        {
            return this.endLayer;
        }
        set
        {
            if (value == this.endLayer)
            {
                return;
            }
            this.endLayer = value;
            if (this.job == null)
            {
                return;
            }
            this.RebuildTree();
        }
    }

    public MeshTree Result
    {
        get
        {
            return this.chunkData;
        }
    }

    public override void Attach(IDataSource source)
    {
        base.Attach(source);
        // positions comes from source.Cache and is what ComputeBounds reads, so that method works
        // only while attached.
        this.positions = (DoubleVec3)source.Cache.FindChannel(VertexAttribute.Position);
        this.RebuildTree();
    }

    public override void Detach()
    {
        this.positions = null;
        base.Detach();
    }

    public void Apply(Orientation face = Orientation.All)
    {
        // Faces run from sourceA to sourceB inclusive. A face without a root (negative) or refused
        // by TryEnterCell is skipped, and ExitCell is called only after a successful enter.
        for (Orientation current = this.sourceA; current <= this.sourceB; current++)
        {
            if (face == current || face == Orientation.All)
            {
                int root;
                if ((root = this.chunkData.GetFaceRoot(current)) >= 0 && this.TryEnterCell(current))
                {
                    this.Select(root);
                    this.ExitCell(current);
                }
            }
        }
    }

    protected TileSearchBase()
    {
        this.cellIndices = new int[10];
        this.currentEdge = Orientation.None;
    }

    /// <summary>
    /// Builds a sphere around the quad at a slot: it starts at the average of the four corners with
    /// radius zero, then grows through Include for each corner.
    /// </summary>
    [HotPath]
    protected Bounds3 ComputeBounds(int cell, int edge)
    {
        this.heightSource.GetVertices(cell, edge, out IntVector4 corners);
        Vector3 first = this.positions.GetVector(corners.X);
        Vector3 second = this.positions.GetVector(corners.Y);
        Vector3 third = this.positions.GetVector(corners.Z);
        Vector3 fourth = this.positions.GetVector(corners.W);
        Vector3 center = first.Add(second);
        center = center.Add(third);
        center = center.Add(fourth);
        Bounds3 bounds = new Bounds3(center.Divide(4.0), 0.0);
        bounds = bounds.Include(first, 0.0);
        bounds = bounds.Include(second, 0.0);
        bounds = bounds.Include(third, 0.0);
        return bounds.Include(fourth, 0.0);
    }

    /// <summary>
    /// One level of plain descent: Select each child slot, Move each -2 slot, and ignore -1.
    /// </summary>
    protected void VisitCell(int cell)
    {
        for (int i = 0; i < 4; i++)
        {
            int neighbor;
            if ((neighbor = this.chunkData.FindNeighbor(cell, i)) >= 0)
            {
                this.Select(neighbor);
            }
            else if (neighbor == -2)
            {
                this.Move(cell, i);
            }
        }
    }

    /// <summary>
    /// Hook for subclasses. Returning false skips the face, including its ExitCell call.
    /// </summary>
    protected virtual bool TryEnterCell(Orientation face)
    {
        this.currentEdge = face;
        return true;
    }

    protected virtual void ExitCell(Orientation face)
    {
        this.currentEdge = Orientation.None;
    }

    private void RebuildTree()
    {
        // Replaces chunkData with the renderer's buffers for the current layer range; Result and
        // every walk read this tree.
        this.chunkData = this.job.Renderer.WithBuffers(this.startLayer, this.endLayer);
    }

    /// <summary>
    /// Move handles a quad slot (-2) and Select handles a cell; Apply calls Select on each face
    /// root.
    /// </summary>
    public abstract void Move(int cell, int edge);

    public abstract void Select(int cell);
}
