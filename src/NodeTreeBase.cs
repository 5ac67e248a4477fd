/*
 * Maintains a refinement hierarchy of mesh nodes over the six cube faces. Each node is a vertex
 * index v addressed as ebi = v << 2; for example, vertex 7 gives ebi 28, so its four slots are 28
 * to 31 in edgeLinks (link 0, link 1, link 2, flag word) and in edgeChildren (four child slots).
 * BuildBaseEdges seeds the nodes from a cube table. Add queues nodes near a changed region, and
 * ProcessPending removes the childless queued nodes and fixes the rest. The Subdivide passes walk
 * down the hierarchy, switch nodes on and off through IncrementRefs and DecrementRefs, and create
 * missing nodes through the Find*Neighbor methods, with pool holding allocation and retain/release
 * counts. Flag word bits: 31 active, 30 extra retain held, 0–2 count of active nodes linking here,
 * 3 needs reposition, 4 fixed, 5 queued, 6 centre orientation, 7 strong, 8 non-removable.
 */
using System;
using System.IO;
using System.Linq;

internal abstract partial class NodeTreeBase : MeshSolver
{
    #region Base mesh subdivision

    /// <summary>
    /// Queues, for ProcessPending, the nodes whose neighbourhood touches the region. The region is
    /// first scaled by levelShift into the 1 &lt;&lt; 30 coordinate range. The queue is created
    /// here on first use and dropped by ProcessPending; while it exists, GetCoverage returns null.
    /// </summary>
    public override bool Add(CubemapRect region)
    {
        if (pendingEdges == null)
        {
            pendingEdges = new Deque<int>(1024);
        }

        CubeBounds bl = CubemapMath.RectBounds(region.ScaleByPowerOfTwo(levelShift), 1 << 30);

        // Base nodes are tested only by their own vertex, since they have no parent to fall back
        // on.
        foreach (int vi in baseEdges)
        {
            if (bl.Contains(CoordHelper.Position(vi >> 2)))
            {
                Enqueue(vi);
            }
        }

        // faceRoots holds five vertex indices per face: root, NegY, PosY, PosX, NegX. A negative
        // root means the face is absent, and the PosX entry at offset 3 gives the second corner of
        // the root's span.
        for (int k = 0; k < 6; k++)
        {
            int ebi;
            if ((ebi = faceRoots[k * 5]) >= 0)
            {
                EnqueueInBounds(ebi << 2, faceRoots[k * 5 + 3] << 2, bl);
            }
        }

        return true;
    }

    protected override void ReleaseResources()
    {
        // Detaches from the pool and drops every per-mesh array before the base class releases its
        // own resources.
        pool.Detach(this);
        baseEdges = null;
        edgeLinks = null;
        edgeChildren = null;
        pendingEdges = null;
        sampleFilter = null;
        sampleBuilder = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Returns the child in slot 0, creating it when that slot holds -2. It returns -1 when there
    /// is no such node and -2 when allocation fails anywhere in the recursion, so callers must not
    /// treat -2 as a node.
    /// </summary>
    internal int FindNorthNeighbor(int ebi0, int depth)
    {
        int ret;

        // -1 means no child can exist here and any value of 0 or more is an existing node; only -2
        // (not yet created) falls through to creation.
        if ((ret = edgeChildren[ebi0 | 0]) >= -1)
        {
            return ret;
        }
        int ebi1;
        // A node without link 0 has no parent to split from, so no neighbour can be made.
        if ((ebi1 = edgeLinks[ebi0 | 0]) < 0)
        {
            return -1;
        }

        int ret11;
        int ebi; int k;

        // Which side of the parent this node sits on decides which neighbour of the parent is
        // needed: the parent's east neighbour plus its link 0 when this is child 0, otherwise its
        // west neighbour plus its link 1. k later sets the constraint code in FixEdge.
        if (edgeChildren[ebi1 | 0] == ebi0)
        {
            ret11 = FindEastNeighbor(ebi1, depth + 1);
            ebi = edgeLinks[ebi1 | 0];
            k = 1;
        }
        else
        {
            ret11 = FindWestNeighbor(ebi1, depth + 1);
            ebi = edgeLinks[ebi1 | 1];
            k = 3;
        }

        // An allocation failure further up leaves nothing half-built here, so it is passed
        // straight back.
        if (ret11 == -2)
        {
            return -2;
        }

        // The new node will link to ebi0 and ret11, so both are retained first; the undo branch
        // releases them again if the midpoint cannot be allocated.
        pool.Retain(ebi0);
        if (ret11 >= 0)
        {
            pool.Retain(ret11);
        }

        if ((ret = CreateMidpoint(ebi1, ebi)) < 0)
        {
            // undo

            pool.Release(ebi0);
            if (ret11 >= 0)
            {
                pool.Release(ret11);
            }

            return -2;
        }

        // The new node links back to this node, the shared neighbour and the far corner;
        // TryRemoveEdge later uses exactly these links to reset the child slots set below to -2.
        edgeLinks[ret | 0] = ebi0;
        edgeLinks[ret | 1] = ret11;
        edgeLinks[ret | 2] = ebi;

        edgeChildren[ebi0 | 0] = ret;
        edgeChildren[ret | 0] = -2;
        edgeChildren[ret | 1] = -2;

        // Slots shared with an existing neighbour stay creatable (-2); without that neighbour, the
        // node on that side can never exist (-1).
        if (ret11 >= 0)
        {
            edgeChildren[ret11 | 3] = ret;
            edgeChildren[ret | 2] = -2;
            edgeChildren[ret | 3] = -2;
        }
        else
        {
            edgeChildren[ret | 2] = -1;
            edgeChildren[ret | 3] = -1;
        }

        // k is positive here, so FixEdge leaves the centre bit clear.
        FixEdge(ret, ebi1, k);

        return ret;
    }

    /// <summary>
    /// Same contract as FindNorthNeighbor for child slot 1. It climbs through link 0, asks the
    /// parent for its west or east neighbour, and takes the far corner from this node's own link 2.
    /// The negative k marks the new node as centre-oriented.
    /// </summary>
    internal int FindEastNeighbor(int ebi0, int depth)
    {
        int ret;

        if ((ret = edgeChildren[ebi0 | 1]) >= -1)
        {
            return ret;
        }
        int ebi1;
        if ((ebi1 = edgeLinks[ebi0 | 0]) < 0)
        {
            return -1;
        }
        int ret11;
        int ebi; int k;

        if (edgeChildren[ebi1 | 0] == ebi0)
        {
            ret11 = FindWestNeighbor(ebi1, depth + 1);
            k = -2;
        }
        else
        {
            ret11 = FindEastNeighbor(ebi1, depth + 1);
            k = -4;
        }

        if (ret11 == -2)
        {
            return -2;
        }

        // The far corner comes from this node's link 2, not from the parent, unlike the north and
        // west cases.
        ebi = edgeLinks[ebi0 | 2];

        pool.Retain(ebi0);
        if (ret11 >= 0)
        {
            pool.Retain(ret11);
        }

        if ((ret = CreateMidpoint(ebi1, ebi)) < 0)
        {
            // undo

            pool.Release(ebi0);
            if (ret11 >= 0)
            {
                pool.Release(ret11);
            }

            return -2;
        }

        // Link 1 holds the originating node, which, with the centre bit, tells TryRemoveEdge to
        // reset slot 1 of ebi0 and slot 2 of ret11.
        edgeLinks[ret | 0] = ret11;
        edgeLinks[ret | 1] = ebi0;
        edgeLinks[ret | 2] = ebi;

        edgeChildren[ebi0 | 1] = ret;

        edgeChildren[ret | 2] = -2;
        edgeChildren[ret | 3] = -2;

        if (ret11 >= 0)
        {
            edgeChildren[ret11 | 2] = ret;
            edgeChildren[ret | 0] = -2;
            edgeChildren[ret | 1] = -2;
        }
        else
        {
            edgeChildren[ret | 0] = -1;
            edgeChildren[ret | 1] = -1;
        }

        FixEdge(ret, ebi1, k);

        return ret;
    }

    /// <summary>
    /// Mirror of FindEastNeighbor for child slot 2, climbing through link 1. Being child 3 of the
    /// parent selects the parent's north neighbour, otherwise its south neighbour. The result is
    /// centre-oriented.
    /// </summary>
    internal int FindSouthNeighbor(int ebi0, int depth)
    {
        int ret;

        if ((ret = edgeChildren[ebi0 | 2]) >= -1)
        {
            return ret;
        }

        int ebi1;
        if ((ebi1 = edgeLinks[ebi0 | 1]) < 0)
        {
            return -1;
        }

        int ret11;
        int ebi; int k;

        if (edgeChildren[ebi1 | 3] == ebi0)
        {
            ret11 = FindNorthNeighbor(ebi1, depth + 1);
            k = -2;
        }
        else
        {
            ret11 = FindSouthNeighbor(ebi1, depth + 1);
            k = -4;
        }

        if (ret11 == -2)
        {
            return -2;
        }

        ebi = edgeLinks[ebi0 | 2];

        pool.Retain(ebi0);
        if (ret11 >= 0)
        {
            pool.Retain(ret11);
        }

        if ((ret = CreateMidpoint(ebi1, ebi)) < 0)
        {
            // undo

            pool.Release(ebi0);
            if (ret11 >= 0)
            {
                pool.Release(ret11);
            }

            return -2;
        }

        edgeLinks[ret | 0] = ebi0;
        edgeLinks[ret | 1] = ret11;
        edgeLinks[ret | 2] = ebi;

        edgeChildren[ebi0 | 2] = ret;

        edgeChildren[ret | 0] = -2;
        edgeChildren[ret | 1] = -2;

        if (ret11 >= 0)
        {
            edgeChildren[ret11 | 1] = ret;
            edgeChildren[ret | 2] = -2;
            edgeChildren[ret | 3] = -2;
        }
        else
        {
            edgeChildren[ret | 2] = -1;
            edgeChildren[ret | 3] = -1;
        }

        FixEdge(ret, ebi1, k);

        return ret;
    }

    /// <summary>
    /// Mirror of FindNorthNeighbor for child slot 3, climbing through link 1. Being child 3 of the
    /// parent selects the parent's south neighbour and its link 1, otherwise its north neighbour
    /// and its link 0.
    /// </summary>
    internal int FindWestNeighbor(int ebi0, int depth)
    {
        int ret;

        if ((ret = edgeChildren[ebi0 | 3]) >= -1)
        {
            return ret;
        }

        int ebi1;
        if ((ebi1 = edgeLinks[ebi0 | 1]) < 0)
        {
            return -1;
        }

        int ret11;
        int ebi; int k;

        if (edgeChildren[ebi1 | 3] == ebi0)
        {
            ret11 = FindSouthNeighbor(ebi1, depth + 1);
            ebi = edgeLinks[ebi1 | 1];
            k = 3;
        }
        else
        {
            ret11 = FindNorthNeighbor(ebi1, depth + 1);
            ebi = edgeLinks[ebi1 | 0];
            k = 1;
        }

        if (ret11 == -2)
        {
            return -2;
        }

        pool.Retain(ebi0);
        if (ret11 >= 0)
        {
            pool.Retain(ret11);
        }

        if ((ret = CreateMidpoint(ebi1, ebi)) < 0)
        {
            // undo

            pool.Release(ebi0);
            if (ret11 >= 0)
            {
                pool.Release(ret11);
            }

            return -2;
        }

        edgeLinks[ret | 0] = ret11;
        edgeLinks[ret | 1] = ebi0;
        edgeLinks[ret | 2] = ebi;

        edgeChildren[ebi0 | 3] = ret;

        edgeChildren[ret | 2] = -2;
        edgeChildren[ret | 3] = -2;

        if (ret11 >= 0)
        {
            edgeChildren[ret11 | 0] = ret;
            edgeChildren[ret | 0] = -2;
            edgeChildren[ret | 1] = -2;
        }
        else
        {
            edgeChildren[ret | 0] = -1;
            edgeChildren[ret | 1] = -1;
        }

        FixEdge(ret, ebi1, k);

        return ret;
    }

    /// <summary>
    /// Allocates one node per table entry, then fills face roots, links, children and flags, and
    /// emits a sample for each node. It returns the ebi array, or null if any allocation fails.
    /// </summary>
    private int[] BuildBaseEdges(CubeTable table)
    {
        int[] vis = new int[table.Count];
        int k;

        for (k = 0; k < vis.Length; k++)
        {
            // Each earlier node holds the allocation plus three retains, so it is released four
            // times before giving up.
            if ((vis[k] = pool.AllocateEdge(0L)) < 0)
            {
                for (int a = 0; a < k; a++)
                {
                    pool.Release(vis[a]);
                    pool.Release(vis[a]);
                    pool.Release(vis[a]);
                    pool.Release(vis[a]);
                }

                return null;
            }

            // Base nodes start active (bit 31), with the extra retain held (bit 30), fixed (bit 4)
            // and non-removable (bit 8), so TryRemoveEdge never deletes them.
            edgeLinks[vis[k] | 3] |= unchecked((int)0xC0000110);
            activeCount++;

            pool.Retain(vis[k]);
            pool.Retain(vis[k]);
            pool.Retain(vis[k]);
        }

        // Stores vertex indices (ebi >> 2) for each face present in the table; Add shifts them
        // back with << 2.
        for (int j = 0; j <= 5; j++)
        {
            int bri;
            if ((bri = table.FaceIndex((Orientation)j)) >= 0)
            {
                int i5;
                CubeNode b = table.GetAt(bri);

                i5 = j * 5;
                faceRoots[i5 + 0] = vis[bri + 0] >> 2;
                faceRoots[i5 + 1] = b.NegY < 0 ? -1 : (vis[b.NegY] >> 2);
                faceRoots[i5 + 2] = b.PosY < 0 ? -1 : (vis[b.PosY] >> 2);
                faceRoots[i5 + 3] = b.PosX < 0 ? -1 : (vis[b.PosX] >> 2);
                faceRoots[i5 + 4] = b.NegX < 0 ? -1 : (vis[b.NegX] >> 2);
            }
        }

        for (k = 0; k < table.Count; k++)
        {
            CubeNode ds = table.GetAt(k);
            int sbdEbis = vis[k];
            int s = sbdEbis >> 2;
            int ns0, ns1, ns2, ns3;
            int link2, link3;

            // Negative table references are copied unchanged, so an absent link stays negative.
            // The PosX link only feeds ns2 and tracing and is not stored in edgeLinks.
            ns0 = (edgeLinks[sbdEbis | 0] = ds.NegY < 0 ? ds.NegY : vis[ds.NegY]) >> 2;
            ns1 = (edgeLinks[sbdEbis | 1] = ds.PosY < 0 ? ds.PosY : vis[ds.PosY]) >> 2;
            link2 = ds.PosX < 0 ? ds.PosX : vis[ds.PosX];
            ns2 = link2 >> 2;
            link3 = edgeLinks[sbdEbis | 2] = ds.NegX < 0 ? ds.NegX : vis[ds.NegX];
            ns3 = link3 >> 2;
            // Table children map to child slots 0–3 in the order NegZ, PosZ, Origin, Depth.
            edgeChildren[sbdEbis | 0] = ds.NegZ < 0 ? ds.NegZ : vis[ds.NegZ];
            edgeChildren[sbdEbis | 1] = ds.PosZ < 0 ? ds.PosZ : vis[ds.PosZ];
            edgeChildren[sbdEbis | 2] = ds.Origin < 0 ? ds.Origin : vis[ds.Origin];
            edgeChildren[sbdEbis | 3] = ds.Depth < 0 ? ds.Depth : vis[ds.Depth];
            if ((ds.Flags & AccessFlags2.Reversed) != 0)
            {
                edgeLinks[sbdEbis | 3] |= 64;
            }

            bool isEdgeStrong;
            if (isEdgeStrong = (ds.Flags & AccessFlags2.Strong) != 0)
            {
                edgeLinks[sbdEbis | 3] |= 128;
            }

            Edge position;

            // The sample position is the vertex position scaled by levelShift, matching the
            // scaling Add applies to regions.
            CoordHelper.Position(s, position = ds.Vector);
            position = position.Scale(levelShift);

            Sample sample = CellInfoFactory.Create(sampleContext, position);
            sampleBuilder.Reset(position, sample);

            if (sampleFilter != null)
            {
                sampleFilter.Apply(sampleBuilder);
            }
            sampleBuilder.Emit(); // emits

            if (vertexSink != null)
            {
                vertexSink.Store(s, sampleBuilder.Output);
            }

            // Base samples are applied as new (false) and carry the strong flag read from the
            // table.
            this.ApplyTriangleSample(s, ns0, ns1, ns2, ns3, sampleBuilder, position, false, isEdgeStrong);

            if (pool.IsTracing(10))
            {
                pool.TraceVertex(s);
                pool.TraceBaseEdge(
                    sbdEbis,
                    link2,
                    link3,
                    edgeChildren[sbdEbis | 0],
                    edgeChildren[sbdEbis | 1],
                    edgeChildren[sbdEbis | 2],
                    edgeChildren[sbdEbis | 3],
                    link2 >= 0 ? pool.GetEdgeId(ns2, s) : 0,
                    isEdgeStrong);
                MarkDirty();
            }
        }

        return vis;
    }

    /// <summary>
    /// Bit 5 marks a queued node, so a node reached through several paths is pushed only once.
    /// </summary>
    private void Enqueue(int ebi)
    {
        if ((edgeLinks[ebi | 3] & 1 << 5) != 0)
        {
            return;
        }
        edgeLinks[ebi | 3] |= 1 << 5;
        pendingEdges.PushBack(ebi);
    }

    /// <summary>
    /// Queues the node when its own vertex or the vertex of link 0, link 1, link 2 or its parent
    /// lies inside the bounds. Missing links count as outside, and already queued nodes are
    /// skipped.
    /// </summary>
    private void EnqueueIfInside(int ebi, CubeBounds bounds)
    {
        if ((edgeLinks[ebi | 3] & 1 << 5) != 0)
        {
            return;
        }

        if (!bounds.Contains(CoordHelper.Position(ebi >> 2)))
        {
            int ret0;
            if ((ret0 = edgeLinks[ebi | 0]) < 0 || !bounds.Contains(CoordHelper.Position(ret0 >> 2)))
            {
                int ret1;
                if ((ret1 = edgeLinks[ebi | 1]) < 0 || !bounds.Contains(CoordHelper.Position(ret1 >> 2)))
                {
                    int bs2;
                    if ((bs2 = edgeLinks[ebi | 2]) < 0 || !bounds.Contains(CoordHelper.Position(bs2 >> 2)))
                    {
                        int r3;
                        if ((r3 = NodeParentLookup.FindParent(edgeLinks, ebi)) < 0 || !bounds.Contains(CoordHelper.Position(r3 >> 2)))
                        {
                            return;
                        }
                    }
                }
            }
        }

        edgeLinks[ebi | 3] |= 1 << 5;
        pendingEdges.PushBack(ebi);
    }

    /// <summary>
    /// Queues the whole subtree under a span that lies fully inside the region. Children 1 and 3
    /// are queued without descending, while children 0 and 2 expand through EnqueueHalfSubtree.
    /// </summary>
    private void EnqueueSubtree(int ebi)
    {
        Enqueue(ebi);

        int k;

        if ((k = edgeChildren[ebi | 0]) >= 0)
        {
            EnqueueHalfSubtree(k);
        }
        if ((k = edgeChildren[ebi | 1]) >= 0)
        {
            Enqueue(k);
        }
        if ((k = edgeChildren[ebi | 2]) >= 0)
        {
            EnqueueHalfSubtree(k);
        }
        if ((k = edgeChildren[ebi | 3]) >= 0)
        {
            Enqueue(k);
        }
    }

    /// <summary>
    /// Compares the span from link 2's vertex to firstCoord's vertex with the region. The code
    /// skips the node on -1 and queues its whole subtree on 1; for any other result it tests each
    /// node individually and recurses.
    /// </summary>
    private void EnqueueInBounds(int ebi, int firstCoord, CubeBounds bounds)
    {
        CubeBounds mt = CubeBounds.Span(CoordHelper.Position(edgeLinks[ebi | 2] >> 2), CoordHelper.Position(firstCoord >> 2));

        {
            int q;
            if ((q = mt.Compare(bounds)) == -1)
            {
                return;
            }
            else if (q == 1)
            {
                EnqueueSubtree(ebi);
                return;
            }
        }

        EnqueueIfInside(ebi, bounds);

        int k;

        // Children 0 and 2 continue the descent, with this node passed on as the span corner for
        // their own children.
        if ((k = edgeChildren[ebi | 0]) >= 0)
        {
            EnqueueChildrenInBounds(k, ebi, bounds);
        }
        if ((k = edgeChildren[ebi | 1]) >= 0)
        {
            EnqueueIfInside(k, bounds);
        }
        if ((k = edgeChildren[ebi | 2]) >= 0)
        {
            EnqueueChildrenInBounds(k, ebi, bounds);
        }
        if ((k = edgeChildren[ebi | 3]) >= 0)
        {
            EnqueueIfInside(k, bounds);
        }
    }

    /// <summary>
    /// Queues the node and the full subtrees under its children 0 and 1.
    /// </summary>
    private void EnqueueHalfSubtree(int ebi)
    {
        Enqueue(ebi);

        int k;
        if ((k = edgeChildren[ebi | 0]) >= 0)
        {
            EnqueueSubtree(k);
        }
        if ((k = edgeChildren[ebi | 1]) >= 0)
        {
            EnqueueSubtree(k);
        }
    }

    /// <summary>
    /// Tests this node, then recurses into children 0 and 1 with the corner inherited from the node
    /// above.
    /// </summary>
    private void EnqueueChildrenInBounds(int ebi, int firstCoord, CubeBounds bounds)
    {
        EnqueueIfInside(ebi, bounds);

        int k;
        if ((k = edgeChildren[ebi | 0]) >= 0)
        {
            EnqueueInBounds(k, firstCoord, bounds);
        }
        if ((k = edgeChildren[ebi | 1]) >= 0)
        {
            EnqueueInBounds(k, firstCoord, bounds);
        }
    }

    /// <summary>
    /// Deletes a queued node only if it has no children and is not active, fixed or non-removable.
    /// It clears its links, releases its link targets and resets their child slots to -2 so the
    /// node can be rebuilt on demand later. Neighbours reached through those links are marked for
    /// reposition.
    /// </summary>
    private bool TryRemoveEdge(int ebi)
    {
        if (edgeChildren[ebi + 0] >= 0
            || edgeChildren[ebi + 1] >= 0
            || edgeChildren[ebi + 2] >= 0
            || edgeChildren[ebi + 3] >= 0)
        {
            return false;
        }

        int t;
        int q;

        int flags = edgeLinks[ebi + 3];

        if (flags < 0) // already removed
        {
            return false;
        }

        if ((flags & (1 << 4 | 1 << 8)) != 0) // nonremovable
        {
            return false;
        }

        // The centre bit selects which child slots of the link targets pointed at this node,
        // matching how FindEast/FindSouth (centre) and FindNorth/FindWest (non-centre) set them.
        bool notCenter = (flags & 1 << 6) == 0;

        q = -1;

        // q ends up as the node reached through link 1 when that link exists, otherwise through
        // link 0.
        if ((t = edgeLinks[ebi + 0]) >= 0)
        {
            edgeLinks[ebi | 0] = -2;
            pool.Release(t);
            if (notCenter)
            {
                edgeChildren[t | 0] = -2;
                q = edgeLinks[t | 0];
            }
            else
            {
                edgeChildren[t | 2] = -2;
                q = edgeLinks[t | 1];
            }
        }

        if ((t = edgeLinks[ebi + 1]) >= 0)
        {
            edgeLinks[ebi | 1] = -2;
            pool.Release(t);
            if (notCenter)
            {
                edgeChildren[t | 3] = -2;
                q = edgeLinks[t | 1];
            }
            else
            {
                edgeChildren[t | 1] = -2;
                q = edgeLinks[t | 0];
            }
        }

        if (q >= 0)
        {
            edgeLinks[q | 3] |= 1 << 3;
        }

        if (notCenter)
        {
            q = edgeLinks[ebi + 2];
            if (q >= 0)
            {
                edgeLinks[q | 3] |= 1 << 3;
            }
        }

        edgeLinks[ebi | 2] = -2;
        // A zeroed flag word also clears the queued bit, so the node can be queued again later.
        edgeLinks[ebi | 3] = 0;

        return true;
    }

    private bool IsFixed(int ebi)
    {
        // Negative indices count as not fixed.
        return ebi >= 0 && (edgeLinks[ebi + 3] & 1 << 4) != 0;
    }

    /// <summary>
    /// Frees all descendants depth first and resets each child slot to -1, then frees the node
    /// itself.
    /// </summary>
    internal void ReleaseSubtree(int ebi)
    {
        if (ebi < 0)
        {
            return;
        }

        for (int i = 0; i <= 3; i++)
        {
            int a1 = edgeChildren[ebi + i];
            ReleaseSubtree(a1);
            FreeNode(a1);
            edgeChildren[ebi + i] = -1;
        }

        FreeNode(ebi);
    }

    /// <summary>
    /// Drops every pool hold on the node, resets all eight slots to their empty values and returns
    /// the vertex to the pool.
    /// </summary>
    internal void FreeNode(int ebi)
    {
        if (ebi < 0)
        {
            return;
        }

        // The loop only ends once pool.Release has brought the four-bit field at bits 9–12 to
        // zero.
        while ((edgeLinks[ebi + 3] & 15 << 9) > 0)
        {
            pool.Release(ebi);
        }

        edgeChildren[ebi + 0] = -1;
        edgeChildren[ebi + 1] = -1;
        edgeChildren[ebi + 2] = -1;
        edgeChildren[ebi + 3] = -1;
        edgeLinks[ebi + 0] = -1;
        edgeLinks[ebi + 1] = -1;
        edgeLinks[ebi + 2] = -1;
        edgeLinks[ebi + 3] = 0;

        pool.Vertices.Free(ebi >> 2);
    }

    #endregion

    #region Subdiv evaluation

    internal override TileCoverage GetCoverage()
    {
        // No coverage is reported while queued work from Add has not yet been processed.
        if (pendingEdges != null)
        {
            return null;
        }

        return base.GetCoverage();
    }

    /// <summary>
    /// Decides whether the caller should descend into, or create, a child. Fixed children are
    /// counted and stop the descent. An active child with no active dependents is deactivated
    /// unless burnOnEnd is set. An inactive child is activated when burnOnEnd is set. A missing
    /// child returns burnOnEnd, so the caller creates it.
    /// </summary>
    private bool VisitChild(int bi, bool burnOnEnd)
    {
        if (bi >= 0)
        {
            visitCount++;
            int tt = edgeLinks[bi + 3];
            if ((tt & 1 << 4) != 0)
            {
                fixedCount++;
            }
            else if (tt < 0)
            {
                if (burnOnEnd || (tt & 7) != 0)
                {
                    return true;
                }

                DecrementRefs(bi);
            }
            else if (burnOnEnd)
            {
                IncrementRefs(bi);
                return true;
            }
        }
        else if (burnOnEnd)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Refines through child slots 0 and 2, handing each child to SubdivideNodeWithLimit with this
    /// node's link 0 or link 1 as the limit. The two methods alternate, and times drops by one per
    /// level, so times 0 stops after the visit.
    /// </summary>
    internal void SubdivideNode(int times, int ebi, int erootEbi)
    {
        if ((ebi = VisitNode(ebi, erootEbi)) < 0)
        {
            return;
        }
        if (times == 0)
        {
            return;
        }

        int ebi0;
        int ebi2;
        ebi0 = edgeChildren[ebi + 0];
        ebi2 = edgeChildren[ebi + 2];
        // When a child still has active dependents, both children are descended without the
        // refinement test.
        if (HasStrongChildren(ebi0, ebi2))
        {
            times--;
            SubdivideNodeWithLimit(times, ebi0, ebi, edgeLinks[ebi + 0]);
            SubdivideNodeWithLimit(times, ebi2, ebi, edgeLinks[ebi + 1]);
            return;
        }

        bool burnOnEnd;
        // The refinement test is made once per node and applies to both children.
        burnOnEnd = CanRefine(ebi, erootEbi);

        if (VisitChild(ebi0, burnOnEnd))
        {
            if (ebi0 >= 0)
            {
                SubdivideNodeWithLimit(times - 1, ebi0, ebi, edgeLinks[ebi + 0]);
            }
            else
            {
                // The child is missing but refinement is wanted, so it is created; times is passed
                // as the depth argument, and the new node is not descended into in this pass.
                FindNorthNeighbor(ebi, times);
            }
        }

        if (VisitChild(ebi2, burnOnEnd))
        {
            if (ebi2 >= 0)
            {
                SubdivideNodeWithLimit(times - 1, ebi2, ebi, edgeLinks[ebi + 1]);
            }
            else
            {
                FindSouthNeighbor(ebi, times);
            }
        }
    }

    /// <summary>
    /// Same as SubdivideNode, but with side flags that also make it visit side children 1 and 3
    /// with VisitSide or RepositionIfMarked. When no flag is set it falls back to the plain pass.
    /// </summary>
    internal void SubdivideNodeFlagged(
        int times, int ebi,
        int erootEbi,
        bool burnOnAF, bool burnOnBB, bool burnOnCL, bool burnOnDD)
    {
        if (!(burnOnAF || burnOnBB || burnOnCL || burnOnDD))
        {
            SubdivideNode(times, ebi, erootEbi);
            return;
        }

        if ((ebi = VisitNode(ebi, erootEbi)) < 0)
        {
            return;
        }
        if (times == 0)
        {
            return;
        }

        int ebi0, ebi2, link0, link1;
        link0 = edgeLinks[ebi + 0];
        link1 = edgeLinks[ebi + 1];

        ebi0 = edgeChildren[ebi + 0];
        ebi2 = edgeChildren[ebi + 2];
        if (HasStrongChildren(ebi0, ebi2))
        {
            times--;
            // The flags are permuted for each child: child 0 gets (AF, BB, DD) and child 2 gets
            // (CL, DD, BB).
            SubdivideNodeWithLimitFlagged(times, ebi0, ebi, link0, burnOnAF, burnOnBB, burnOnDD);
            SubdivideNodeWithLimitFlagged(times, ebi2, ebi, link1, burnOnCL, burnOnDD, burnOnBB);
            if (burnOnBB)
            {
                RepositionIfMarked(edgeChildren[ebi + 1], link0);
            }
            if (burnOnDD)
            {
                RepositionIfMarked(edgeChildren[ebi + 3], link1);
            }
            return;
        }

        bool burnOnEnd;
        burnOnEnd = CanRefine(ebi, erootEbi);

        if (VisitChild(ebi0, burnOnEnd))
        {
            if (ebi0 >= 0)
            {
                SubdivideNodeWithLimitFlagged(times - 1, ebi0, ebi, link0, burnOnAF, burnOnBB, burnOnDD);
            }
            else
            {
                FindNorthNeighbor(ebi, times);
            }
        }

        if (VisitChild(ebi2, burnOnEnd))
        {
            if (ebi2 >= 0)
            {
                SubdivideNodeWithLimitFlagged(times - 1, ebi2, ebi, link1, burnOnCL, burnOnDD, burnOnBB);
            }
            else
            {
                FindSouthNeighbor(ebi, times);
            }
        }

        // Side children are handled after the main children, using this node's links as reposition
        // roots.
        if (burnOnBB)
        {
            VisitSide(edgeChildren[ebi + 1], link0, burnOnEnd);
        }
        if (burnOnDD)
        {
            VisitSide(edgeChildren[ebi + 3], link1, burnOnEnd);
        }
    }

    /// <summary>
    /// Repositions a side child marked with bit 3 but not fixed, then counts it if it is fixed. An
    /// active, unfixed side child with no active dependents is deactivated unless burnOnEnd is set.
    /// </summary>
    private void VisitSide(int bi, int erootEbi, bool burnOnEnd)
    {
        if (bi < 0)
        {
            return;
        }

        visitCount++;
        int f = edgeLinks[bi + 3];
        if ((f & (1 << 3 | 1 << 4)) == 1 << 3)
        {
            Reposition(bi, erootEbi);
            f = edgeLinks[bi + 3];
        }

        if ((f & 1 << 4) != 0)
        {
            fixedCount++;
        }
        else if (f < 0 && !burnOnEnd && (f & (7 | 1 << 4)) == 0)
        {
            DecrementRefs(bi);
        }
    }

    /// <summary>
    /// Only repositions a marked, unfixed node; it never activates or deactivates anything.
    /// </summary>
    private void RepositionIfMarked(int bi, int erootEbi)
    {
        if (bi < 0)
        {
            return;
        }

        visitCount++;
        if ((edgeLinks[bi + 3] & (1 << 3 | 1 << 4)) == 1 << 3)
        {
            Reposition(bi, erootEbi);
        }
    }

    /// <summary>
    /// The alternate half of the descent: it refines through child slots 0 and 1 and creates a
    /// missing child 1 as an east neighbour. It checks nodes against limitEbi but passes erootEbi
    /// back to SubdivideNode.
    /// </summary>
    internal void SubdivideNodeWithLimit(int times, int ebi, int erootEbi, int limitEbi)
    {
        if ((ebi = VisitNode(ebi, limitEbi)) < 0)
        {
            return;
        }
        if (times == 0)
        {
            return;
        }

        int ebi0 = edgeChildren[ebi + 0];
        int ebi1 = edgeChildren[ebi + 1];
        bool burnOnEnd;

        if (HasStrongChildren(ebi0, ebi1))
        {
            times--;
            SubdivideNode(times, ebi0, erootEbi);
            SubdivideNode(times, ebi1, erootEbi);
            return;
        }

        burnOnEnd = CanRefine(ebi, limitEbi);

        if (VisitChild(ebi0, burnOnEnd))
        {
            if (ebi0 >= 0)
            {
                SubdivideNode(times - 1, ebi0, erootEbi);
            }
            else
            {
                FindNorthNeighbor(ebi, times);
            }
        }

        if (VisitChild(ebi1, burnOnEnd))
        {
            if (ebi1 >= 0)
            {
                SubdivideNode(times - 1, ebi1, erootEbi);
            }
            else
            {
                FindEastNeighbor(ebi, times);
            }
        }
    }

    /// <summary>
    /// Flagged form of SubdivideNodeWithLimit. Its children re-enter SubdivideNodeFlagged with the
    /// first and last flags cleared, so only the BB and DD side visits continue below this level.
    /// </summary>
    private void SubdivideNodeWithLimitFlagged(
        int times, int ebi, int erootEbi, int limitEbi,
        bool burnOnAB, bool burnOnBA, bool burnOnCD)
    {
        if ((ebi = VisitNode(ebi, limitEbi)) < 0)
        {
            return;
        }
        if (times == 0)
        {
            return;
        }

        int ebi0 = edgeChildren[ebi + 0];
        int ebi1 = edgeChildren[ebi + 1];

        if (HasStrongChildren(ebi0, ebi1))
        {
            times--;
            SubdivideNodeFlagged(times, ebi0, erootEbi, false, burnOnAB, burnOnBA, false);
            SubdivideNodeFlagged(times, ebi1, erootEbi, false, burnOnCD, burnOnAB, false);
            return;
        }

        bool burnOnEnd;
        burnOnEnd = CanRefine(ebi, limitEbi);

        if (VisitChild(ebi0, burnOnEnd))
        {
            if (ebi0 >= 0)
            {
                SubdivideNodeFlagged(times - 1, ebi0, erootEbi, false, burnOnAB, burnOnBA, false);
            }
            else
            {
                FindNorthNeighbor(ebi, times);
            }
        }

        if (VisitChild(ebi1, burnOnEnd))
        {
            if (ebi1 >= 0)
            {
                SubdivideNodeFlagged(times - 1, ebi1, erootEbi, false, burnOnCD, burnOnAB, false);
            }
            else
            {
                FindEastNeighbor(ebi, times);
            }
        }
    }

    /// <summary>
    /// True only when both children exist and at least one has a nonzero count of active
    /// dependents.
    /// </summary>
    private bool HasStrongChildren(int ebi0, int ebi1)
    {
        if (ebi0 < 0 || ebi1 < 0)
        {
            return false;
        }

        if ((edgeLinks[ebi0 + 3] & 7) == 0 && (edgeLinks[ebi1 + 3] & 7) == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Marks the node's tile dirty and counts the visit. It returns -1 for fixed nodes so the
    /// descent stops there. A queued node is fixed now and its reposition mark cleared; a marked
    /// node is repositioned.
    /// </summary>
    private int VisitNode(int ebi, int erootEbi)
    {
        visitCount++;

        MarkTileDirty(ebi >> 2);
        int f = edgeLinks[ebi + 3];

        if ((f & 1 << 4) != 0)
        {
            fixedCount++;
            return -1;
        }

        if ((f & 1 << 5) != 0)
        {
            if (FixPending(ebi) > 0)
            {
                edgeLinks[ebi | 3] &= ~(1 << 3);
            }
            return ebi;
        }

        if ((f & (1 << 3 | 1 << 4)) == 1 << 3)
        {
            Reposition(ebi, erootEbi);
        }

        return ebi;
    }

    #endregion

    internal override bool TryInitialize()
    {
        // A null result means allocation failed; the unwind in BuildBaseEdges has already released
        // what it could.
        baseEdges = BuildBaseEdges(CreateStateSet());

        if (baseEdges == null)
        {
            return false;
        }

        if (pool.IsTracing(32))
        {
            pool.TraceMesh(this);
            MarkDirty();
        }

        return true;
    }

    /// <summary>
    /// For non-strong nodes, a seam mask is computed against each link's vertex and propagated up
    /// from that link when nonzero. Strong nodes propagate seamSeed from the node itself.
    /// </summary>
    private void UpdateSeams(int i)
    {
        if ((edgeLinks[i | 3] & 1 << 7) == 0)
        {
            int bi0 = edgeLinks[i + 0];
            int bi1 = edgeLinks[i + 1];
            if (bi0 >= 0)
            {
                int vi;
                if ((vi = this.ComputeSeamMask(seamSeed, i >> 2, bi0 >> 2)) != 0)
                {
                    PropagateSeam(vi, bi0);
                }
            }

            if (bi1 >= 0)
            {
                int vi;
                if ((vi = this.ComputeSeamMask(seamSeed, i >> 2, bi1 >> 2)) != 0)
                {
                    PropagateSeam(vi, bi1);
                    return;
                }
            }

            return;
        }

        PropagateSeam(seamSeed, i);
    }

    /// <summary>
    /// Walks up through parents, narrowing the mask with ComputeFaceMask at each step, and stops at
    /// the root or when the mask becomes zero.
    /// </summary>
    private void PropagateSeam(int start, int bi)
    {
        while (true)
        {
            int r = NodeParentLookup.FindParent(edgeLinks, bi);
            if (r < 0 || (start = ComputeFaceMask(start, bi >> 2, r >> 2)) == 0)
            {
                return;
            }

            bi = r;
        }
    }

    /// <summary>
    /// Marks a newly created node as fixed, adds the centre bit when flags is negative and copies
    /// the strong bit from ctrlV. It then traces a constraint with code |flags| - 1; for example,
    /// FindEastNeighbor passes -2, which sets the centre bit and traces code 1.
    /// </summary>
    private void FixEdge(int ebi, int ctrlV, int flags)
    {
        int w = 1 << 4;
        if (flags < 0)
        {
            w |= 1 << 6;
            flags = -flags;
        }
        if ((edgeLinks[ctrlV + 3] & (1 << 7)) != 0)
        {
            w |= 1 << 7;
        }
        edgeLinks[ebi + 3] |= w;

        fixedCount++;

        ebi >>= 2;
        w = ebi * 3;
        pool.TraceConstraint(constraintTag, ebi,
            ctrlV >> 2,
            vertexCoords[w + 0] >> levelShift,
            vertexCoords[w + 1] >> levelShift,
            vertexCoords[w + 2] >> levelShift,
            flags - 1);
    }

    /// <summary>
    /// Activates vertex ebi as a new node: it emits its sample, applies it as new, updates seams
    /// and activates its link parents. The split node q, and link 2 for centre nodes, are marked
    /// for reposition.
    /// </summary>
    internal void BuildNode(int ebi, int q, Sample clr)
    {
        // The top bits of q carry extra data; for example, q = 0x20000005 gives features 1 and q 5
        // once bits 28–30 are cleared.
        int features = q >> 29 & 3;
        q &= ~(7 << 28);

        int ebi4, bi0, bi1, a2, a3, vi0, vi1;
        ebi4 = ebi << 2;
        vi0 = (a2 = edgeLinks[ebi4 + 0]) >> 2;
        vi1 = (a3 = edgeLinks[ebi4 + 1]) >> 2;
        bi0 = q << 2;
        int bi2, bi5;
        bi1 = (bi2 = edgeLinks[ebi4 + 2]) >> 2;
        // Setting bits 31 and 30 directly is matched by the two Retain calls below, as in
        // IncrementRefs.
        bi5 = edgeLinks[ebi4 + 3] | unchecked((int)0x80000000) | 0x40000000;
        edgeLinks[ebi4 + 3] = bi5;

        activationCount++;
        activeCount++;

        pool.Retain(ebi4);
        pool.Retain(ebi4);

        Edge position = CoordHelper.Position(ebi);
        position = position.Scale(levelShift);

        sampleBuilder.Reset(position, clr);

        if (sampleFilter != null)
        {
            sampleFilter.Apply(sampleBuilder);
        }
        sampleBuilder.Emit(); // emits

        if (vertexSink != null)
        {
            vertexSink.Store(ebi, sampleBuilder.Output);
        }

        this.ApplyTriangleSample(ebi, vi0, vi1, q, bi1, sampleBuilder, position, false, (bi5 & (1 << 7)) != 0);

        UpdateSeams(ebi4);

        // The post-increment tests the old word: a non-negative value means the parent was
        // inactive, so it is activated as well, recursively up the links.
        if (a2 >= 0)
        {
            if (edgeLinks[a2 | 3]++ >= 0)
            {
                IncrementRefs(a2);
            }
        }

        if (a3 >= 0)
        {
            if (edgeLinks[a3 | 3]++ >= 0)
            {
                IncrementRefs(a3);
            }
        }

        edgeLinks[bi0 | 3] |= 1 << 3;

        bool burnOnAF;
        if ((bi5 & (1 << 6)) != 0)
        {
            // Centre nodes also mark link 2, and the trace then reports them as non-burning.
            edgeLinks[bi2 | 3] |= 1 << 3;
            burnOnAF = false;
        }
        else
        {
            burnOnAF = true;
        }

        if (pool.IsTracing(10))
        {
            pool.TraceVertex(ebi);
            pool.TraceSplit(
                ebi4,
                q,
                bi1,
                features);
            pool.TraceActivate(
                burnOnAF,
                ebi4,
                a2,
                a3);
            MarkDirty();
        }
    }

    /// <summary>
    /// Allocates a node at the midpoint of two node vertices and returns its ebi, or -2 when the
    /// pool is out of memory. The sums use long so two coordinates near 1 &lt;&lt; 30 do not
    /// overflow; for example, 0x40000000 and 0 average to 0x20000000.
    /// </summary>
    private int CreateMidpoint(int ctrl0, int ctrl1)
    {
        int rs0, s3, rs1;
        long length;

        int ssoo = (ctrl0 >> 2) * 3;
        rs0 = vertexCoords[ssoo + 0];
        rs1 = vertexCoords[ssoo + 1];
        s3 = vertexCoords[ssoo + 2];

        ssoo = (ctrl1 >> 2) * 3;
        rs0 = (int)((rs0 + (long)vertexCoords[ssoo + 0]) >> 1);
        rs1 = (int)((rs1 + (long)vertexCoords[ssoo + 1]) >> 1);
        s3 = (int)((s3 + (long)vertexCoords[ssoo + 2]) >> 1);

        // A coordinate at 0 or 0x40000000 lies on a cube face, so the key is built from the other
        // two coordinates.
        if (s3 == 0 || s3 == 0x40000000)
        {
            length = LodCodec.EncodeCell(rs0, rs1).Key;
        }
        else if (rs1 == 0 || rs1 == 0x40000000)
        {
            length = LodCodec.EncodeCell(rs0, s3).Key;
        }
        else
        {
            length = LodCodec.EncodeCell(rs1, s3).Key;
        }

        int ret;

        if ((ret = pool.AllocateEdge(length)) < 0)
        {
            // out of memory

            return -2;
        }

        ssoo = (ret >> 2) * 3;
        vertexCoords[ssoo++] = rs0;
        vertexCoords[ssoo++] = rs1;
        vertexCoords[ssoo] = s3;

        return ret;
    }

    /// <summary>
    /// Activates a node: each link parent's dependent count is raised, activating inactive parents
    /// first by recursion, then the node's active bit is set with one retain. The extra bit-30
    /// retain is taken only the first time.
    /// </summary>
    internal void IncrementRefs(int ebi)
    {
        int bi0 = edgeLinks[ebi + 0];
        int bi1 = edgeLinks[ebi + 1];
        if (bi0 >= 0)
        {
            if (edgeLinks[bi0 | 3]++ >= 0)
            {
                IncrementRefs(bi0);
            }
        }
        if (bi1 >= 0)
        {
            if (edgeLinks[bi1 | 3]++ >= 0)
            {
                IncrementRefs(bi1);
            }
        }

        edgeLinks[ebi | 3] |= unchecked((int)0x80000000);
        activationCount++;
        activeCount++;

        pool.Retain(ebi);

        if ((edgeLinks[ebi | 3] & 1 << 30) == 0)
        {
            edgeLinks[ebi | 3] |= 1 << 30;
            pool.Retain(ebi);
        }

        if (pool.IsTracing(4))
        {
            pool.TraceActivate((edgeLinks[ebi | 3] & 1 << 6) == 0, ebi, bi0, bi1);
            MarkDirty();
        }
    }

    /// <summary>
    /// Reverses one activation: parents' counts are lowered without deactivating the parents, the
    /// active bit is cleared and one retain is released. Bit 30 and its retain are kept.
    /// </summary>
    internal void DecrementRefs(int ebi)
    {
        int bi0 = edgeLinks[ebi + 0];
        int bi1 = edgeLinks[ebi + 1];
        if (bi0 >= 0)
        {
            edgeLinks[bi0 | 3]--;
        }
        if (bi1 >= 0)
        {
            edgeLinks[bi1 | 3]--;
        }

        edgeLinks[ebi | 3] &= ~unchecked((int)0x80000000);
        activationCount++;
        activeCount--;

        pool.Release(ebi);

        if (pool.IsTracing(4))
        {
            pool.TraceDeactivate((edgeLinks[ebi | 3] & 1 << 6) == 0, ebi, bi0, bi1);
            MarkDirty();
        }
    }

    /// <summary>
    /// Turns a queued node into a fixed one and recursively fixes queued nodes around it. It
    /// returns -1 for a missing or unqueued node, 0 if the node is already fixed and 1 after fixing
    /// it.
    /// </summary>
    private int FixPending(int ebi)
    {
        if (ebi < 0)
        {
            return -1;
        }

        int f = edgeLinks[ebi | 3];

        if ((f & 1 << 5) == 0)
        {
            return -1;
        }

        if ((f & 1 << 4) != 0)
        {
            return 0;
        }

        edgeLinks[ebi | 3] &= ~(1 << 5);
        edgeLinks[ebi | 3] |= 1 << 4;
        fixedCount++;

        pool.Retain(ebi);

        int c0 = edgeLinks[ebi + 0];
        int c1 = edgeLinks[ebi + 1];

        int cB;
        // cB is the node across from this one, reached through link 0 or else link 1; the centre
        // bit picks the opposite slot of that link.
        if ((f & 1 << 6) == 0)
        {
            if (c0 >= 0)
            {
                cB = edgeLinks[c0 | 0];
            }
            else if (c1 >= 0)
            {
                cB = edgeLinks[c1 | 1];
            }
            else
            {
                cB = -1;
            }
        }
        else
        {
            if (c0 >= 0)
            {
                cB = edgeLinks[c0 | 1];
            }
            else if (c1 >= 0)
            {
                cB = edgeLinks[c1 | 0];
            }
            else
            {
                cB = -1;
            }
        }

        // Each recursive call returns at once unless its target is still queued, so the recursion
        // ends even on shared neighbours.
        FixPending(c0);
        FixPending(c1);
        FixPending(cB);
        FixPending(edgeLinks[ebi + 2]);

        ebi >>= 2;
        f = ebi * 3;
        pool.TraceConstraint(constraintTag, ebi, cB >> 2,
            vertexCoords[f] >> levelShift,
            vertexCoords[f + 1] >> levelShift,
            vertexCoords[f + 2] >> levelShift,
            8);
        return 1;
    }

    /// <summary>
    /// Recomputes a node's vertex from up to four surrounding nodes, found by walking child chains
    /// on the side(s) lacking links. It gives up if any chosen neighbour is fixed. Otherwise it
    /// fixes the node and calls UpdateVertexData.
    /// </summary>
    private void Reposition(int ebi, int erootEbi)
    {
        int vi = ebi >> 2;
        int a0 = edgeLinks[ebi + 0];
        int a1 = edgeLinks[ebi + 1];
        int aEb = erootEbi;
        int ring4Ebi = edgeLinks[ebi + 2];
        int rt;

        // Without link 0, a1 and the two ring nodes are found by descending child 2 and then
        // alternating child slots 0, 1 and 2, keeping the deepest hits.
        if (a0 < 0)
        {
            if ((rt = edgeChildren[ebi + 3]) >= 0)
            {
                if ((rt = edgeChildren[rt + 2]) >= 0)
                {
                    aEb = rt;
                }
            }
            if ((rt = edgeChildren[ebi + 2]) >= 0)
            {
                int rt2;
                if ((rt2 = edgeChildren[rt + 1]) >= 0)
                {
                    ring4Ebi = rt2;
                }
                if ((rt = edgeChildren[rt + 0]) >= 0)
                {
                    if ((rt2 = edgeChildren[rt + 3]) >= 0)
                    {
                        if ((rt2 = edgeChildren[rt2 + 1]) >= 0)
                        {
                            aEb = rt2;
                        }
                    }
                    rt = edgeChildren[(a1 = rt) + 0];
                    while (rt >= 0)
                    {
                        if ((rt2 = edgeChildren[rt + 2]) >= 0)
                        {
                            ring4Ebi = rt2;
                        }
                        if ((rt = edgeChildren[rt + 1]) < 0)
                        {
                            break;
                        }
                        if ((rt2 = edgeChildren[rt + 1]) >= 0)
                        {
                            if ((rt2 = edgeChildren[rt2 + 1]) >= 0)
                            {
                                aEb = rt2;
                            }
                        }
                        rt = edgeChildren[(a1 = rt) + 2];
                    }
                }
            }
            if (IsFixed(a1) || IsFixed(aEb) || IsFixed(ring4Ebi))
            {
                return;
            }
        }
        else if (a1 < 0)
        {
            // Mirror case without link 1: the search runs down child 0 for a0 and swaps the roles
            // of aEb and ring4Ebi.
            if ((rt = edgeChildren[ebi + 1]) >= 0)
            {
                if ((rt = edgeChildren[rt + 2]) >= 0)
                {
                    ring4Ebi = rt;
                }
            }
            if ((rt = edgeChildren[ebi + 0]) >= 0)
            {
                int rt2;
                if ((rt2 = edgeChildren[rt + 1]) >= 0)
                {
                    aEb = rt2;
                }
                if ((rt = edgeChildren[rt + 0]) >= 0)
                {
                    if ((rt2 = edgeChildren[rt + 3]) >= 0)
                    {
                        if ((rt2 = edgeChildren[rt2 + 1]) >= 0)
                        {
                            ring4Ebi = rt2;
                        }
                    }
                    rt = edgeChildren[(a0 = rt) + 0];
                    while (rt >= 0)
                    {
                        if ((rt2 = edgeChildren[rt + 2]) >= 0)
                        {
                            aEb = rt2;
                        }
                        if ((rt = edgeChildren[rt + 1]) < 0)
                        {
                            break;
                        }
                        if ((rt2 = edgeChildren[rt + 1]) >= 0)
                        {
                            if ((rt2 = edgeChildren[rt2 + 1]) >= 0)
                            {
                                ring4Ebi = rt2;
                            }
                        }
                        rt = edgeChildren[(a0 = rt) + 2];
                    }
                }
            }
            if (IsFixed(a0) || IsFixed(aEb) || IsFixed(ring4Ebi))
            {
                return;
            }
        }
        else
        {
            // With both links present, a0 and aEb come from the child 0 chain and are checked
            // before a1 and ring4Ebi are looked up along the child 2 chain.
            if ((rt = edgeChildren[ebi + 0]) >= 0)
            {
                int rt2;
                if ((rt2 = edgeChildren[rt + 1]) >= 0)
                {
                    aEb = rt2;
                }
                if ((rt = edgeChildren[rt + 0]) >= 0)
                {
                    rt = edgeChildren[(a0 = rt) + 0];
                    while (rt >= 0)
                    {
                        if ((rt2 = edgeChildren[rt + 2]) >= 0)
                        {
                            aEb = rt2;
                        }
                        if ((rt = edgeChildren[rt + 1]) < 0)
                        {
                            break;
                        }
                        rt = edgeChildren[(a0 = rt) + 2];
                    }
                }
            }
            if (IsFixed(a0) || IsFixed(aEb))
            {
                return;
            }

            if ((rt = edgeChildren[ebi + 2]) >= 0)
            {
                int rt2;
                if ((rt2 = edgeChildren[rt + 1]) >= 0)
                {
                    ring4Ebi = rt2;
                }
                if ((rt = edgeChildren[rt + 0]) >= 0)
                {
                    rt = edgeChildren[(a1 = rt) + 0];
                    while (rt >= 0)
                    {
                        if ((rt2 = edgeChildren[rt + 2]) >= 0)
                        {
                            ring4Ebi = rt2;
                        }
                        if ((rt = edgeChildren[rt + 1]) < 0)
                        {
                            break;
                        }
                        rt = edgeChildren[(a1 = rt) + 2];
                    }
                }
            }
            if (IsFixed(a1) || IsFixed(ring4Ebi))
            {
                return;
            }
        }

        edgeLinks[ebi | 3] &= ~(1 << 3);
        edgeLinks[ebi | 3] |= 1 << 4;
        fixedCount++;

        pool.Retain(ebi);

        // Missing ring nodes collapse all four inputs onto the node itself; a missing single link
        // is replaced by the node alone.
        if (aEb < 0 || ring4Ebi < 0)
        {
            ring4Ebi = ebi;
            aEb = ebi;
            a1 = ebi;
            a0 = ebi;
        }
        else
        {
            if (a0 < 0)
            {
                a0 = ebi;
            }
            if (a1 < 0)
            {
                a1 = ebi;
            }
        }

        this.UpdateVertexData(vi, a0 >> 2, a1 >> 2, aEb >> 2, ring4Ebi >> 2, true);

        if (pool.IsTracing(2))
        {
            pool.TraceVertex(vi);
            MarkDirty();
        }
    }

    /// <summary>
    /// Returns false when nothing is queued. Otherwise it removes every queued node it can, then
    /// fixes the rest. The second loop pushes nothing back, so the queue ends empty and is dropped.
    /// </summary>
    internal override bool ProcessPending()
    {
        if (pendingEdges == null)
        {
            return false;
        }

        bool repeat;

        repeat = true;

        int cnt;

        // Each pass tries every entry once; any success repeats the pass, because a removal resets
        // the parents' child slots to -2 and may leave those parents childless.
        while (repeat && (cnt = pendingEdges.Count) > 0)
        {
            repeat = false;

            for (int i = 0; i < cnt; i++)
            {
                int ebi = pendingEdges.PopFront();

                if (TryRemoveEdge(ebi))
                {
                    // anything can be removed next time
                    repeat = true;
                    continue;
                }

                pendingEdges.PushBack(ebi);
            }
        }

        // strips outdated marks, emits a constraint vertex

        cnt = pendingEdges.Count;

        // Entries fixed now lose their reposition mark. Entries that were already fixed only lose
        // their queued bit, and unqueued entries, which FixPending returns as -1, are left as they
        // are.
        for (int i = 0; i < cnt; i++)
        {
            int ebi = pendingEdges.PopFront();

            int rt = FixPending(ebi);

            if (rt > 0)
            {
                edgeLinks[ebi | 3] &= ~(1 << 3);
            }
            else if (rt == 0)
            {
                edgeLinks[ebi | 3] &= ~(1 << 5);
            }
        }

        if (pendingEdges.Count == 0)
        {
            pendingEdges = null;
        }

        return true;
    }

    /// <summary>
    /// Re-emits the sample of an already active node and applies it as an update. It then refreshes
    /// seams and marks q, and link 2 for centre nodes, for reposition, without changing activation
    /// or counts.
    /// </summary>
    internal void UpdateNode(int bi, int q, Sample clr)
    {
        int a1, a3, bi4, ovv, ma;
        int vi0, vi1;
        vi0 = edgeLinks[(bi4 = bi << 2) + 0] >> 2;
        vi1 = edgeLinks[bi4 + 1] >> 2;
        ovv = q << 2;
        a3 = (a1 = edgeLinks[bi4 + 2]) >> 2;
        ma = edgeLinks[bi4 + 3];

        Edge position;

        position = CoordHelper.Position(bi).Scale(levelShift);

        sampleBuilder.Reset(position, clr);

        if (sampleFilter != null)
        {
            sampleFilter.Apply(sampleBuilder);
        }
        sampleBuilder.Emit(); // emits

        if (vertexSink != null)
        {
            vertexSink.Store(bi, sampleBuilder.Output);
        }

        this.ApplyTriangleSample(bi, vi0, vi1, q, a3, sampleBuilder, position, true, (ma & (1 << 7)) != 0);

        UpdateSeams(bi4);

        // q << 2 keeps the sign of q, so a negative q skips the mark.
        if (ovv >= 0)
        {
            edgeLinks[ovv | 3] |= 1 << 3;
        }
        if (a1 >= 0 && (ma & (1 << 6)) != 0)
        {
            edgeLinks[a1 | 3] |= 1 << 3;
        }

        if (pool.IsTracing(2))
        {
            pool.TraceVertex(bi);
            MarkDirty();
        }
    }

    /// <summary>
    /// Vertex attribute 0 or 2 blocks refinement outright; otherwise levelLimiter decides from the
    /// node, root and link 2 vertices against maxLevel.
    /// </summary>
    private bool CanRefine(int ebi, int erootEbi)
    {
        if (vertexAttributes != null)
        {
            int att;
            if ((att = vertexAttributes[ebi >> 2]) == 0
                || att == 2)
            {
                return false;
            }
        }

        return levelLimiter.CanRefine(ebi >> 2, erootEbi >> 2, edgeLinks[ebi + 2] >> 2, maxLevel);
    }
}
