/// <summary>
/// Octree search that finds the item nearest to a point and casts rays against the items.
/// </summary>
internal abstract class BoundingTreeQuery<TItem, TComparer, TEvaluator, TRayCast> : SpatialTreeBase<TItem, Bounds32, Vector3, TComparer, BoxBoundsOps, TEvaluator>
    where TItem : struct
    where TComparer : class, IValueComparer<TItem, Bounds32>
    where TEvaluator : struct, IValueEvaluator<TItem, Vector3>
    where TRayCast : struct, IAreaEvaluator<TItem>
{
    /// <summary>
    /// The ray-cast evaluator is read only by CastItems.
    /// </summary>
    private readonly TRayCast rayCast;

    /// <summary>
    /// The result is the smallest item distance below maxDistance, or maxDistance when nothing is
    /// nearer.
    /// </summary>
    public sealed override double Cost(int node, Vector3 point, double maxDistance = double.MaxValue)
    {
        return Nearest(point, maxDistance, node);
    }

    public sealed override double Cost(int node, Vector3 point, out Edge hit, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        // These defaults survive when no item beats maxDistance.
        hit = Edge.None;
        weights = Vector3.Zero;
        return Nearest(point, maxDistance, node, ref hit, ref weights);
    }

    /// <summary>
    /// The 8 matches the eight child slots per node reached through node &lt;&lt; 3.
    /// </summary>
    protected BoundingTreeQuery(TComparer comparer, TEvaluator evaluator, TRayCast rayCast)
        : base(8, Bounds32.FromCorners(-1d, -1d, -1d, 1d, 1d, 1d), Bounds32.Serializer, comparer, evaluator)
    {
        this.rayCast = rayCast;
    }

    /// <summary>
    /// Returns -1 when the node lies beyond the search radius, 0 for a leaf, and
    /// otherwise the order in which its eight children are visited, three bits each.
    /// </summary>
    private static int ChildOrder(bool isLeaf, Vector3 point, double radius, Bounds32 bounds)
    {
        // Each axis pair gives a slab test. The max offsets work out to point minus max
        // coordinate, assuming Width, Height and Depth are max minus min.
        double dxMin = bounds.MinX - point.X;
        if (dxMin >= radius)
            return -1;
        double dxMax = -dxMin - bounds.Width;
        if (dxMax >= radius)
            return -1;
        double dyMin = bounds.MinY - point.Y;
        if (dyMin >= radius)
            return -1;
        double dyMax = -dyMin - bounds.Height;
        if (dyMax >= radius)
            return -1;
        double dzMin = bounds.MinZ - point.Z;
        if (dzMin >= radius)
            return -1;
        double dzMax = -dzMin - bounds.Depth;
        if (dzMax >= radius)
            return -1;

        double x0 = dxMin * dxMin, x1 = dxMax * dxMax;
        double y0 = dyMin * dyMin, y1 = dyMax * dyMax;
        double z0 = dzMin * dzMin, z1 = dzMax * dzMax;

        // These are squared distances to the eight corners. The digits name the x, y and z sides,
        // so the index is x + 2y + 4z; for example, d110 is index 3. This matches the octant bits
        // of BoxBoundsOps.Scale.
        double d000 = x0 + y0 + z0;
        double d100 = x1 + y0 + z0;
        double d010 = x0 + y1 + z0;
        double d110 = x1 + y1 + z0;
        double d001 = x0 + y0 + z1;
        double d101 = x1 + y0 + z1;
        double d011 = x0 + y1 + z1;
        double d111 = x1 + y1 + z1;

        double radiusSquared = radius * radius;
        // The exact corner test applies only where the point lies outside on all three axes.
        // Points beside an edge or face keep the node, which adds visits but never drops a nearer
        // item.
        if (dxMin > 0d)
        {
            if (dyMin > 0d)
            {
                if (dzMin > 0d && d000 >= radiusSquared)
                    return -1;
                if (dzMax > 0d && d001 >= radiusSquared)
                    return -1;
            }
            if (dyMax > 0d)
            {
                if (dzMin > 0d && d010 >= radiusSquared)
                    return -1;
                if (dzMax > 0d && d011 >= radiusSquared)
                    return -1;
            }
        }
        if (dxMax > 0d)
        {
            if (dyMin > 0d)
            {
                if (dzMin > 0d && d100 >= radiusSquared)
                    return -1;
                if (dzMax > 0d && d101 >= radiusSquared)
                    return -1;
            }
            if (dyMax > 0d)
            {
                if (dzMin > 0d && d110 >= radiusSquared)
                    return -1;
                if (dzMax > 0d && d111 >= radiusSquared)
                    return -1;
            }
        }

        if (isLeaf)
            return 0;

        // The eight corner indices are packed three bits each, 24 bits in all. Nearest treats 0 as
        // a leaf.
        return ArrayUtil.SortOrder(d000, d100, d010, d110, d001, d101, d011, d111);
    }

    /// <summary>
    /// best shrinks as items are found and is used as each node's pruning radius, so near items
    /// found early prune later subtrees.
    /// </summary>
    private double Nearest(Vector3 point, double best, int node)
    {
        int head = leafItems[node];
        int order = ChildOrder(head >= 0, point, best, nodeBounds[node]);
        if (order < 0)
            return best;

        // Items at this node are scanned before its children, so the children see the smaller
        // radius.
        best = ScanItems(point, best, head);
        best = ScanItems(point, best, sharedItems[node]);
        if (order == 0)
            return best;

        // The children of node n occupy childNodes 8n to 8n+7.
        int firstChild = node << 3;
        for (int i = 0; i < 8; i++)
        {
            // This takes the i-th three-bit field of the packed order.
            int child = childNodes[firstChild | ((order >> (i * 3)) & 7)];
            if (child >= 0)
                best = Nearest(point, best, child);
        }
        return best;
    }

    /// <summary>
    /// hit and weights change only alongside best, so they describe the item that gave the returned
    /// distance.
    /// </summary>
    private double Nearest(Vector3 point, double best, int node, ref Edge hit, ref Vector3 weights)
    {
        int head = leafItems[node];
        int order = ChildOrder(head >= 0, point, best, nodeBounds[node]);
        if (order < 0)
            return best;

        best = ScanItems(point, best, head, ref hit, ref weights);
        best = ScanItems(point, best, sharedItems[node], ref hit, ref weights);
        if (order == 0)
            return best;

        int firstChild = node << 3;
        for (int i = 0; i < 8; i++)
        {
            int child = childNodes[firstChild | ((order >> (i * 3)) & 7)];
            if (child >= 0)
                best = Nearest(point, best, child, ref hit, ref weights);
        }
        return best;
    }

    [HotPath]
    private double ScanItems(Vector3 point, double best, int item)
    {
        while (item >= 0)
        {
            TEvaluator evaluator = splitter;
            double distance = evaluator.Evaluate(point, best, itemValues[item]);
            if (distance < best)
                best = distance;
            item = nextItem[item];
        }
        return best;
    }

    private double ScanItems(Vector3 point, double best, int item, ref Edge hit, ref Vector3 weights)
    {
        while (item >= 0)
        {
            Edge itemHit;
            Vector3 itemWeights;
            TEvaluator evaluator = splitter;
            double distance = evaluator.Distance(point, best, itemValues[item], out itemHit, out itemWeights);
            // Only a strictly smaller distance wins, so ties keep the earlier item.
            if (distance < best)
            {
                best = distance;
                hit = itemHit;
                weights = itemWeights;
            }
            item = nextItem[item];
        }
        return best;
    }

    /// <summary>
    /// Casts a ray through a node. The low three bits of the visiting order tell
    /// on which side of each axis the ray enters.
    /// </summary>
    [HotPath]
    private double CastNode(Box ray, double best, int node, ref Edge hit, ref Vector3 weights, int order)
    {
        // The node is skipped outright when bounds.Intersects rejects the ray for the current
        // best.
        Bounds32 bounds = nodeBounds[node];
        if (!bounds.Intersects(ray, best))
            return best;

        int head = leafItems[node];
        // Nodes with a negative list head get the corner test below. A set order bit flips an axis
        // so that the near value is the max side, while a clear bit keeps min near.
        if (head < 0)
        {
            double nearX, farX;
            if ((order & 1) == 0)
            {
                nearX = bounds.MinX;
                farX = bounds.MaxX;
            }
            else
            {
                nearX = bounds.MaxX;
                farX = bounds.MinX;
            }
            double nearY, farY;
            if ((order & 2) == 0)
            {
                nearY = bounds.MinY;
                farY = bounds.MaxY;
            }
            else
            {
                nearY = bounds.MaxY;
                farY = bounds.MinY;
            }
            double nearZ, farZ;
            if ((order & 4) == 0)
            {
                nearZ = bounds.MinZ;
                farZ = bounds.MaxZ;
            }
            else
            {
                nearZ = bounds.MaxZ;
                farZ = bounds.MinZ;
            }
            // The node is skipped when the projection of the far corner onto the ray is below
            // zero, or that of the near corner exceeds best.
            if (ray.Project(farX, farY, farZ) < 0d || ray.Project(nearX, nearY, nearZ) > best)
                return best;
        }
        else
        {
            // An order of 0 ends the walk after this node's items.
            order = 0;
        }

        // Items here are cast before any child, so a hit tightens best for the children.
        best = CastItems(ray, best, head, ref hit, ref weights);
        best = CastItems(ray, best, sharedItems[node], ref hit, ref weights);
        if (order == 0)
            return best;

        int firstChild = node << 3;
        for (int i = 0; i < 8; i++)
        {
            // The same order value is passed down unchanged, so every level uses the same slot
            // sequence and entry sides.
            int child = childNodes[firstChild | ((order >> (i * 3)) & 7)];
            if (child >= 0)
                best = CastNode(ray, best, child, ref hit, ref weights, order);
        }
        return best;
    }

    private double CastItems(Box ray, double best, int item, ref Edge hit, ref Vector3 weights)
    {
        while (item >= 0)
        {
            Edge itemHit;
            Vector3 itemWeights;
            // Integrate gets best as its limit, and a closer result replaces hit and weights
            // together.
            double distance = rayCast.Integrate(ray, best, itemValues[item], out itemHit, out itemWeights);
            if (distance < best)
            {
                best = distance;
                hit = itemHit;
                weights = itemWeights;
            }
            item = nextItem[item];
        }
        return best;
    }
}

/// <summary>
/// Box operations for the octree.
/// </summary>
[Flag]
[Inline]
internal struct BoxBoundsOps : IScalarArithmetic<Vector3, Bounds32>
{
    public Bounds32 Identity
    {
        get
        {
            return Bounds32.Inverted;
        }
    }

    [HotPath]
    public Bounds32 Scale(Vector3 origin, double size, int octant)
    {
        // Octant bits 0, 1 and 2 shift the child cube along x, y and z by size. For example,
        // octant 5 moves x and z but not y.
        double x = origin.X;
        double y = origin.Y;
        double z = origin.Z;
        if ((octant & 1) != 0)
            x += size;
        if ((octant & 2) != 0)
            y += size;
        if ((octant & 4) != 0)
            z += size;
        return new Bounds32(x, y, z, x + size, y + size, z + size);
    }

    [HotPath]
    public bool IsEqual(Bounds32 left, Bounds32 right)
    {
        // Compared as equal when Classify returns 1 for left in right; this is not symmetric.
        return right.Classify(left) == 1;
    }

    [HotPath]
    public Bounds32 Negate(Bounds32 value)
    {
        // Every coordinate is doubled, scaling the box about the origin.
        return Bounds32.FromCorners(value.MinX * 2d, value.MinY * 2d, value.MinZ * 2d, value.MaxX * 2d, value.MaxY * 2d, value.MaxZ * 2d);
    }

    [HotPath]
    public Bounds32 Add(Bounds32 left, Bounds32 right)
    {
        return left.Union(right);
    }

    [HotPath]
    public Vector3 ToSource(Bounds32 value)
    {
        // The min corner is the origin form that Scale expects.
        return new Vector3(value.MinX, value.MinY, value.MinZ);
    }

    [HotPath]
    public double Norm(Bounds32 value)
    {
        // Only Width is used, which equals the side length for the cubes that Scale builds.
        return value.Width;
    }
}
