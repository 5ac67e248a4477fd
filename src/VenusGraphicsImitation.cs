internal sealed partial class Triangulator2 : TileSearchBase
{
    int m_iNumberOfTriangles;
    /// <summary>
    /// Holds the job version this state was built for; IsUpToDate compares it with job.Version, so
    /// storing Version - 1 (as Attach and SyncStamp do) makes the next IsUpToDate call return
    /// false.
    /// </summary>
    int m_uniqueIdCount;
    Quality m_tessMode;
    bool m_bLaplaceFilter;
    LayoutMode m_layoutMode;
    /// <summary>
    /// Maps a node index to its offset in m_triangleVertIdx. Each exported node owns five
    /// consecutive slots there, so offsets are multiples of five given out in export order.
    /// </summary>
    readonly IntHashTable m_vertComputationTracker;
    /// <summary>
    /// Per node, five vertex positions: slot 0 is taken before the node's first edge or child is
    /// exported, and slot i+1 after edge i. Slots k and k+1 therefore bracket the output of edge k.
    /// </summary>
    int[] m_triangleVertIdx;
    /// <summary>
    /// Stream positions read from heightSource.CurrentIndex(), kept in order with consecutive
    /// duplicates dropped. A value's position in this list is what m_triangleVertIdx stores.
    /// </summary>
    readonly ArrayList<int> m_vertArr;
    MeshTree m_tempMesh;
    MeshMarks m_mesh;
    /// <summary>
    /// Position of the last entry in m_vertArr, or -1 when it is empty; NewUniqueVertexId uses it
    /// to spot an unchanged stream position.
    /// </summary>
    int m_predLaplacePosition;
    bool m_boundaryPresent;
    bool m_bTrian;

    public bool UsesAlternateMode => m_bLaplaceFilter;

    public IReadOnlyArray<int> Vertices => m_vertArr;

    public Triangulator2()
    {
        m_vertComputationTracker = new IntHashTable(0);
        m_triangleVertIdx = new int[4096];
        m_vertArr = new ArrayList<int>(12);
    }

    public ArrayList<int> Triangulate(IndexBuffer2 parameters, bool preserveTemp = false, ArrayList<int> arr = null)
    {
        // Building is handed to the palette, which fills m_vertArr. The mode is then forced to an
        // unfiltered triangle list, so the range getters treat m_vertArr entries as stream indices
        // rather than positions.
        ArrayList<int> uaresult = job.Palette.Build(parameters, preserveTemp, m_vertArr, arr);
        m_layoutMode = LayoutMode.TriangleList;
        m_bLaplaceFilter = false;
        return uaresult;
    }

    /// <summary>
    /// Covers everything produced by the last build, from index 0 up to the last recorded vertex.
    /// </summary>
    public IndexRange GetLastRange()
    {
        int uniqueVerts = m_vertArr.Count;
        if (uniqueVerts == 0)
        {
            return IndexRange.Empty;
        }

        if (!m_bLaplaceFilter)
        {
            // Unfiltered: the end is the last stream index stored in m_vertArr, so the range is
            // drawn through indices.
            return new IndexRange(0, m_vertArr.GetAt(uniqueVerts - 1), m_layoutMode, false);
        }
        else
        {
            // Filtered: the range is over positions in m_vertArr, and isSpan makes
            // IndexRange.Apply assign vertices directly.
            return new IndexRange(0, uniqueVerts - 1, m_layoutMode, true);
        }
    }

    /// <summary>
    /// X and Y are positions in m_vertArr, as returned by GetBounds or GetBoundsOf. Unfiltered mode
    /// maps them to stream indices first, e.g. X=2, Y=5 with m_vertArr {0,6,12,18,24,30} gives the
    /// index range 12..30.
    /// </summary>
    [HotPath]
    public IndexRange GetRangeForBox(Point tri)
    {
        if (tri.IsEmpty)
        {
            return IndexRange.Empty;
        }

        if (!m_bLaplaceFilter)
        {
            return new IndexRange(m_vertArr.GetAt(tri.X), m_vertArr.GetAt(tri.Y), m_layoutMode, false);
        }
        else
        {
            return new IndexRange(tri.X, tri.Y, m_layoutMode, true);
        }
    }

    /// <summary>
    /// Returns the pair of m_vertArr positions that bracket what edge 0 to 3 of the node emitted.
    /// It returns Point.Empty for an edge out of range or a node that was never exported as
    /// tracked.
    /// </summary>
    [HotPath]
    public Point GetBounds(int index, int edge)
    {
        int off;
        if (edge < 0 || edge > 3 || (off = m_vertComputationTracker.Get(index, -1)) < 0)
        {
            return Point.Empty;
        }

        // Slots off+edge and off+edge+1 stay inside the node's five slots, since edge is at most
        // 3.
        off += edge;
        return Point.Create(m_triangleVertIdx[off], m_triangleVertIdx[off + 1]);
    }

    /// <summary>
    /// Returns the positions bracketing all of the node's output: the first slot and the fifth.
    /// </summary>
    [HotPath]
    public Point GetBoundsOf(int index)
    {
        int off;
        if ((off = m_vertComputationTracker.Get(index, -1)) < 0)
        {
            // An untracked node falls back to its parent's bounds for the edge that GetLevel
            // returns for it. This goes one level only: an untracked parent yields Point.Empty.
            return GetBounds(chunkData.GetParent(index), chunkData.GetLevel(index));
        }

        return Point.Create(m_triangleVertIdx[off], m_triangleVertIdx[off + 4]);
    }

    /// <summary>
    /// Sets the stamp one below the job version so that the next IsUpToDate check fails and forces
    /// a Prepare.
    /// </summary>
    public void SyncStamp()
    {
        if (job != null)
        {
            m_uniqueIdCount = job.Version - 1;
        }
    }

    public override void Attach(IDataSource source)
    {
        base.Attach(source);
        m_tempMesh = source.Renderer.WithBuffers(m_mesh, null);
        // Starts out of date against the new source, as SyncStamp does.
        m_uniqueIdCount = source.Version - 1;
    }

    public override void Detach()
    {
        m_tempMesh = null;
        base.Detach();
    }

    /// <summary>
    /// Rebuilds the vertex tracking for the given parameters and records what IsUpToDate later
    /// compares. It runs Apply for all orientations between heightSource.Begin and End, so all
    /// emission lands in one pass.
    /// </summary>
    public void Prepare(IndexBuffer2 parameters)
    {
        m_uniqueIdCount = job.Version;
        Quality quality = m_tessMode = parameters.Owner;
        switch (quality)
        {
            case Quality.Low:
                m_layoutMode = LayoutMode.LineStrip;
                m_bLaplaceFilter = false;
                break;
            case Quality.Medium:
                m_layoutMode = LayoutMode.TriangleList;
                m_bLaplaceFilter = false;
                break;
            case Quality.High:
            case Quality.Highest:
                m_layoutMode = LayoutMode.TriangleList;
                m_bLaplaceFilter = true;
                break;
            // An unknown quality is reported and the method returns before any tracking is reset;
            // by then the stamp and m_tessMode have already been updated.
            default:
                TinmanException.ReportUnknownItem("Triangulation.Triangulate", "TriangleMode", (int)m_tessMode);
                return;
        }

        // All three are reset together: slot offsets, the last-position marker and the position
        // list must describe the same pass.
        m_vertComputationTracker.Clear();
        m_predLaplacePosition = -1;
        m_vertArr.Clear();
        heightSource.Begin(parameters);
        Apply(Orientation.All);
        heightSource.End();
        // These three values, together with m_tessMode and the stamp, are the inputs IsUpToDate
        // checks.
        m_iNumberOfTriangles = parameters.Size;
        m_bTrian = parameters.IsFull;
        m_boundaryPresent = parameters.Enabled;

        // Without a start layer no snapshot is kept, and IsUpToDate then relies on the stamp and
        // parameters alone.
        if (startLayer == null)
        {
            m_mesh = null;
            m_tempMesh = null;
            return;
        }

        // The snapshot and its renderer view are created once and reused; later builds only copy
        // into them.
        if (m_mesh == null)
        {
            m_mesh = new MeshMarks();
            m_tempMesh = job.Renderer.WithBuffers(m_mesh, null);
        }

        m_mesh.CopyFrom(startLayer);
    }

    /// <summary>
    /// Checks the cheap stamp and parameter matches first, then compares each face tree of the live
    /// chunk data with the snapshot taken in Prepare.
    /// </summary>
    public bool IsUpToDate(IndexBuffer2 parameters)
    {
        if (m_uniqueIdCount != job.Version
            || parameters.Size != m_iNumberOfTriangles
            || parameters.Owner != m_tessMode
            || parameters.IsFull != m_bTrian
            || parameters.Enabled != m_boundaryPresent)
        {
            return false;
        }

        if (m_mesh == null)
        {
            return true;
        }

        // Walks every orientation from PositiveX through NegativeZ; a face with no root (negative)
        // in the live data is skipped.
        for (Orientation i = Orientation.PositiveX; i <= Orientation.NegativeZ; i++)
        {
            int meshIdx;
            if ((meshIdx = chunkData.GetFaceRoot(i)) >= 0)
            {
                if (m_tempMesh.GetFaceRoot(i) != meshIdx || !AreTrianglesConsistent(meshIdx))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public override void Move(int index, int edge)
    {
        heightSource.Emit(index, edge);
    }

    public override void Select(int index)
    {
        ExportTriangles(index, false);
    }

    /// <summary>
    /// Gives the m_vertArr position of the current stream index. For example, at stream index 10
    /// the first call adds 10 and returns 0; if nothing is emitted before the next call it returns
    /// 0 again; at 16 it adds 16 and returns 1.
    /// </summary>
    private int NewUniqueVertexId()
    {
        int iPackVertStart = heightSource.CurrentIndex();
        if (m_predLaplacePosition >= 0 && m_vertArr.GetAt(m_predLaplacePosition) == iPackVertStart)
        {
            return m_predLaplacePosition;
        }

        m_vertArr.Add(iPackVertStart);
        return ++m_predLaplacePosition;
    }

    /// <summary>
    /// Recursively checks that a node's flags and neighbour links in the snapshot match the live
    /// data. A live neighbour of -1 is not compared.
    /// </summary>
    private bool AreTrianglesConsistent(int index)
    {
        if (chunkData.HasAnyFlag(index))
        {
            if (!m_tempMesh.HasAnyFlag(index))
            {
                return false;
            }
        }
        else if (m_tempMesh.IsFree(index))
        {
            // An unflagged live node whose snapshot entry is free counts as consistent without
            // checking neighbours.
            return true;
        }

        // Neighbour ids must match exactly, and matching non-negative neighbours are checked in
        // turn down the tree.
        for (var i = 0; i < 4; i++)
        {
            int iAdjMesh, iAdjTemp;
            if ((iAdjTemp = chunkData.FindNeighbor(index, i)) != -1)
            {
                iAdjMesh = m_tempMesh.FindNeighbor(index, i);
                if (iAdjMesh != iAdjTemp || (iAdjMesh >= 0 && !AreTrianglesConsistent(iAdjTemp)))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Emits a node's subtree and records its five bracketing slots. indexing turns true below any
    /// rendered node and stays true down the recursion.
    /// </summary>
    private void ExportTriangles(int startIndex, bool indexing)
    {
        var meshFlag = chunkData.IsMarked(startIndex);
        var tempFlag = chunkData.IsRendered(startIndex);

        // Nodes that are neither marked nor rendered get no slots; they are emitted through the
        // indexed path only under a rendered ancestor.
        if (!meshFlag && !tempFlag)
        {
            if (indexing)
            {
                ExportIndexedTriangles(startIndex);
            }

            return;
        }
        // The offset is taken before Put grows the count, so the first node gets 0 and the second
        // gets 5.
        var curIdx = m_vertComputationTracker.Count * 5;
        m_vertComputationTracker.Put(startIndex, curIdx);
        // Grows the array once the five new slots would pass its end; for example, length 4096 and
        // offset 4095 requests 4100.
        if (curIdx > m_triangleVertIdx.Length - 5)
        {
            m_triangleVertIdx = ArrayUtil2<int>.Resize(m_triangleVertIdx, m_triangleVertIdx.Length, curIdx + 5L);
        }

        m_triangleVertIdx[curIdx] = NewUniqueVertexId();

        for (var i = 0; i < 4; i++)
        {
            int adjTri;
            if ((adjTri = chunkData.FindNeighbor(startIndex, i)) >= 0)
            {
                // Children of a node that is rendered but not marked are emitted without slot
                // tracking of their own.
                if (tempFlag && !meshFlag)
                {
                    ExportIndexedTriangles(adjTri);
                }
                else
                {
                    ExportTriangles(adjTri, indexing | tempFlag);
                }
            }
            else if (adjTri == -2)
            {
                heightSource.Emit(startIndex, i);
            }
            // Records the position after edge i whether it emitted a child, an open edge (-2) or
            // nothing.
            curIdx++;
            m_triangleVertIdx[curIdx] = NewUniqueVertexId();
        }
    }

    /// <summary>
    /// Emits a subtree without tracking. A free node is emitted whole; otherwise children are
    /// emitted first, then the open (-2) edges of this node.
    /// </summary>
    private void ExportIndexedTriangles(int startIndex)
    {
        if (chunkData.IsFree(startIndex))
        {
            heightSource.Emit(startIndex);
            return;
        }
        var meshEdges = 0;
        var tempEdges = 0;

        for (var i = 0; i < 4; i++)
        {
            int index;
            if ((index = chunkData.FindNeighbor(startIndex, i)) >= 0)
            {
                ExportIndexedTriangles(index);
            }
            else if (index == -2)
            {
                tempEdges |= 1 << i;
            }
            else
            {
                meshEdges |= 1 << i;
            }
        }

        // A node with no open edge emits nothing of its own; its children were already emitted
        // above.
        if (tempEdges == 0)
        {
            return;
        }

        // Spreads open-edge bits to other-neighbour edges across paired edges (0-1, 2-3, 0-3,
        // 1-2), each gated by whether one raw neighbour is negative.
        if (meshEdges != 0)
        {
            var edge1Boundary = chunkData.GetNeighborRaw(startIndex, 0) < 0;
            var edge2Boundary = chunkData.GetNeighborRaw(startIndex, 2) < 0;
            var edge3Boundary = chunkData.GetNeighborRaw(startIndex, 3) < 0;
            var edge4Boundary = chunkData.GetNeighborRaw(startIndex, 1) < 0;

            // Two passes let a bit reach an edge through another pair. With every gate true, open
            // edge 3 and other-neighbour edges 0 and 1 give 8, then 9 in pass one, and 11 (edge 1
            // added) in pass two.
            for (var i = 0; i < 2; i++)
            {
                if ((tempEdges & 3) != 0 && edge1Boundary)
                {
                    tempEdges |= meshEdges & 3;
                }

                if ((tempEdges & 12) != 0 && edge2Boundary)
                {
                    tempEdges |= meshEdges & 12;
                }
                if ((tempEdges & 9) != 0 && edge4Boundary)
                {
                    tempEdges |= meshEdges & 9;
                }

                if ((tempEdges & 6) != 0 && edge3Boundary)
                {
                    tempEdges |= meshEdges & 6;
                }
            }
        }

        // Each edge whose bit is set, after spreading, is emitted separately.
        for (var i = 0; i < 4; i++)
        {
            if ((tempEdges & (1 << i)) != 0)
            {
                heightSource.Emit(startIndex, i);
            }
        }
    }
}

[Tag]
[Flag]
[Inline]
internal partial struct IndexRange
{
    public readonly int startIndex;
    public readonly bool isSpan;
    public readonly int endIndex;
    public readonly LayoutMode windingMode;
    /// <summary>
    /// Also true for reversed bounds, so Empty (0,0) and any inverted range are skipped by Apply.
    /// </summary>
    public bool IsEmpty => startIndex >= endIndex;
    public IndexRange(int beginVertex, int endVertex, LayoutMode mode, bool fast)
    {
        startIndex = beginVertex;
        endIndex = endVertex;
        windingMode = mode;
        isSpan = fast;
    }

    /// <summary>
    /// Sets the primitive's mode and assigns end - start items beginning at start. The count comes
    /// from the difference, so it is used like an exclusive end.
    /// </summary>
    public void Apply(IGridState primitive)
    {
        if (startIndex >= endIndex)
        {
            return;
        }

        primitive.Mode = windingMode;

        // Span ranges address vertices directly; the others go through the index buffer with a
        // base offset of 0.
        if (isSpan)
        {
            primitive.AssignVertices(startIndex, endIndex - startIndex);
        }
        else
        {
            primitive.AssignIndices(startIndex, endIndex - startIndex, 0);
        }
    }

    /// <summary>
    /// Zero length, so Apply does nothing for it; the LineStrip mode is never applied.
    /// </summary>
    public static readonly IndexRange Empty = new IndexRange(0, 0, LayoutMode.LineStrip, false);
}
internal sealed partial class ViewFrustum : FixedArray, IFlagA
{
    bool m_bOptimalAcc;
    public bool Enabled
    {
        get => m_bOptimalAcc;
        set => m_bOptimalAcc = value;
    }
    public ViewFrustum() : base(6)
    {
        m_bOptimalAcc = true;
    }

    /// <summary>
    /// Builds each plane by adding or subtracting a matrix row (x, y or z) to or from the w row,
    /// giving the clip-space half-spaces such as x &gt;= -w and x &lt;= w.
    /// </summary>
    static public Plane ExtractPlane(Matrix42 viewProjMatrix, Capabilities plane, bool highAccuracy)
    {
        switch (plane)
        {
            // left
            case Capabilities.Left:
                return Plane.Create(viewProjMatrix.M30 + viewProjMatrix.M00, viewProjMatrix.M31 + viewProjMatrix.M01, viewProjMatrix.M32 + viewProjMatrix.M02, viewProjMatrix.M33 + viewProjMatrix.M03);

            // right
            case Capabilities.Right:
                return Plane.Create(viewProjMatrix.M30 - viewProjMatrix.M00, viewProjMatrix.M31 - viewProjMatrix.M01, viewProjMatrix.M32 - viewProjMatrix.M02, viewProjMatrix.M33 - viewProjMatrix.M03);

            // bottom
            case Capabilities.Bottom:
                return Plane.Create(viewProjMatrix.M30 + viewProjMatrix.M10, viewProjMatrix.M31 + viewProjMatrix.M11, viewProjMatrix.M32 + viewProjMatrix.M12, viewProjMatrix.M33 + viewProjMatrix.M13);

            //top
            case Capabilities.Top:
                return Plane.Create(viewProjMatrix.M30 - viewProjMatrix.M10, viewProjMatrix.M31 - viewProjMatrix.M11, viewProjMatrix.M32 - viewProjMatrix.M12, viewProjMatrix.M33 - viewProjMatrix.M13);

            case Capabilities.Near:
                // The plain near plane is z >= -w, which fits a -1 to 1 depth range; the accurate
                // one uses the z row alone, z >= 0, which fits a 0 to 1 range.
                if (!highAccuracy)
                {
                    return Plane.Create(viewProjMatrix.M30 + viewProjMatrix.M20, viewProjMatrix.M31 + viewProjMatrix.M21, viewProjMatrix.M32 + viewProjMatrix.M22, viewProjMatrix.M33 + viewProjMatrix.M23);

                }
                else
                {
                    return Plane.Create(viewProjMatrix.M20, viewProjMatrix.M21, viewProjMatrix.M22, viewProjMatrix.M23);
                }

            // far
            case Capabilities.Far:
                return Plane.Create(viewProjMatrix.M30 - viewProjMatrix.M20, viewProjMatrix.M31 - viewProjMatrix.M21, viewProjMatrix.M32 - viewProjMatrix.M22, viewProjMatrix.M33 - viewProjMatrix.M23);
            default:
                TinmanException.ReportUnknownItem("ViewFrustum.ExtractFromMatrix", "ViewFrustumPlane", (int)plane);
                return default(Plane);
        }
    }

    /// <summary>
    /// Fills all six slots; Enabled chooses which near plane form is used.
    /// </summary>
    public void ExtractFromMatrix(Matrix42 viewProjMatrix)
    {
        // The step doubles p, so it visits single-bit values from Left to Far; ExtractPlane
        // reports any value that is not one of the six planes.
        for (int p = (int)Capabilities.Left; p <= (int)Capabilities.Far; p <<= 1)
        {
            Capabilities plane = (Capabilities)p;
            this.SetPlane(plane, ExtractPlane(viewProjMatrix, plane, m_bOptimalAcc));
        }
    }

    public void SetPlane(Capabilities frPlane, Plane plane)
    {
        SetItem(FrustumPlaneIdx(frPlane), plane);
    }

    /// <summary>
    /// Maps each plane flag to its fixed slot; Top comes before Bottom here although ExtractPlane
    /// lists Bottom first.
    /// </summary>
    static int FrustumPlaneIdx(Capabilities frPlaneIdx)
    {
        switch (frPlaneIdx)
        {
            case Capabilities.Left:
                return 0;

            case Capabilities.Right:
                return 1;

            case Capabilities.Top:
                return 2;

            case Capabilities.Bottom:
                return 3;

            case Capabilities.Near:
                return 4;

            case Capabilities.Far:
                return 5;
            // An unknown flag is reported and then mapped to slot 0.
            default:
                TinmanException.ReportUnknownItem("ViewFrustum.FrustumPlaneIdx", "ViewFrustumPlane", (int)frPlaneIdx);
                return 0;
        }
    }
}
