/// <summary>
/// Quadtree search that finds the item nearest to a point in the plane.
/// </summary>
internal abstract class BoundingGridQuery<TItem, TComparer, TEvaluator> : SpatialTreeBase<TItem, Rect2d, Point2, TComparer, RectBoxOps, TEvaluator>
    where TItem : struct
    where TComparer : class, IValueComparer<TItem, Rect2d>
    where TEvaluator : struct, IValueEvaluator<TItem, Point2>
{
    /// <summary>
    /// Starts the nearest search at the given node with maxDistance as the bound, so the result is
    /// the smallest item distance below maxDistance, or maxDistance itself when no item is closer.
    /// </summary>
    public sealed override double Cost(int node, Point2 point, double maxDistance = double.MaxValue)
    {
        return Nearest(point, maxDistance, node);
    }

    public sealed override double Cost(int node, Point2 point, out Edge hit, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        // These defaults are what the caller gets back when no item beats maxDistance, because the
        // search overwrites them only on an improvement.
        hit = Edge.None;
        weights = Vector3.Zero;
        return Nearest(point, maxDistance, node, ref hit, ref weights);
    }

    /// <summary>
    /// The 4 matches the four child slots per node that Nearest reaches through node &lt;&lt; 2.
    /// </summary>
    protected BoundingGridQuery(TComparer comparer, TEvaluator evaluator)
        : base(4, Rect2d.FromCorners(-1d, -1d, 1d, 1d), Rect2d.Serializer, comparer, evaluator)
    {
    }

    /// <summary>
    /// Returns -1 when the node lies beyond the search radius, 0 for a leaf, and
    /// otherwise the order in which its four children are visited, two bits each.
    /// </summary>
    private static int ChildOrder(bool isLeaf, Point2 point, double radius, Rect2d bounds)
    {
        // Each axis gets a cheap slab test. For example, MinX 3, point X 1 and radius 2 give 2 >=
        // 2, so no point inside can be nearer and the node is dropped.
        double dxMin = bounds.MinX - point.X;
        if (dxMin >= radius)
            return -1;
        // With Width as MaxX - MinX, this works out to point.X - MaxX, which is positive when the
        // square lies left of the point.
        double dxMax = -dxMin - bounds.Width;
        if (dxMax >= radius)
            return -1;
        double dyMin = bounds.MinY - point.Y;
        if (dyMin >= radius)
            return -1;
        double dyMax = -dyMin - bounds.Height;
        if (dyMax >= radius)
            return -1;

        // The d values are squared distances from the point to the four corners, named x side
        // first; for example, d10 pairs MaxX with MinY.
        double x0 = dxMin * dxMin, x1 = dxMax * dxMax;
        double y0 = dyMin * dyMin, y1 = dyMax * dyMax;

        double d00 = x0 + y0;
        double d10 = x1 + y0;
        double d01 = x0 + y1;
        double d11 = x1 + y1;

        double radiusSquared = radius * radius;
        // A corner is the nearest spot of the square only when the point lies outside on both
        // axes. For example, square [1,2]x[1,2], point (0,0) and radius 1.2 pass both slab tests,
        // yet d00 = 2 >= 1.44 prunes the node. In the other cases the node is kept, which costs
        // visits but loses no item.
        if (dxMin > 0d)
        {
            if (dyMin > 0d && d00 >= radiusSquared)
                return -1;
            if (dyMax > 0d && d01 >= radiusSquared)
                return -1;
        }
        if (dxMax > 0d)
        {
            if (dyMin > 0d && d10 >= radiusSquared)
                return -1;
            if (dyMax > 0d && d11 >= radiusSquared)
                return -1;
        }

        if (isLeaf)
            return 0;

        // The corner index uses bit 0 for x and bit 1 for y, matching the quadrant bits of
        // RectBoxOps.Scale. Nearest reads 0 as a leaf, so a node with children needs a nonzero
        // order here.
        return ArrayUtil.SortOrder(d00, d10, d01, d11);
    }

    /// <summary>
    /// best only shrinks through the recursion and serves as each node's pruning radius, so a close
    /// item found early cuts off later subtrees.
    /// </summary>
    private double Nearest(Point2 point, double best, int node)
    {
        int head = leafItems[node];
        int order = ChildOrder(head >= 0, point, best, nodeBounds[node]);
        if (order < 0)
            return best;

        // The node's own lists are scanned before its children, so the children are pruned against
        // the tightened best.
        best = ScanItems(point, best, head);
        best = ScanItems(point, best, sharedItems[node]);
        if (order == 0)
            return best;

        // The children of node n sit at childNodes 4n to 4n+3, and a negative entry marks an empty
        // slot.
        int firstChild = node << 2;
        for (int i = 0; i < 4; i++)
        {
            // This takes the i-th two-bit field, so order 27 (binary 00 01 10 11) visits slots 3,
            // 2, 1 and 0.
            int child = childNodes[firstChild | ((order >> (i * 2)) & 3)];
            if (child >= 0)
                best = Nearest(point, best, child);
        }
        return best;
    }

    /// <summary>
    /// This is the same walk, but hit and weights follow the item behind the returned distance, or
    /// keep their defaults if nothing beat the start value.
    /// </summary>
    private double Nearest(Point2 point, double best, int node, ref Edge hit, ref Vector3 weights)
    {
        int head = leafItems[node];
        int order = ChildOrder(head >= 0, point, best, nodeBounds[node]);
        if (order < 0)
            return best;

        best = ScanItems(point, best, head, ref hit, ref weights);
        best = ScanItems(point, best, sharedItems[node], ref hit, ref weights);
        if (order == 0)
            return best;

        int firstChild = node << 2;
        for (int i = 0; i < 4; i++)
        {
            int child = childNodes[firstChild | ((order >> (i * 2)) & 3)];
            if (child >= 0)
                best = Nearest(point, best, child, ref hit, ref weights);
        }
        return best;
    }

    [HotPath]
    private double ScanItems(Point2 point, double best, int item)
    {
        while (item >= 0)
        {
            TEvaluator evaluator = splitter;
            double distance = evaluator.Evaluate(point, best, itemValues[item]);
            // The strict comparison keeps the first item found when distances tie.
            if (distance < best)
                best = distance;
            // nextItem chains a list's items, and a negative index ends the list.
            item = nextItem[item];
        }
        return best;
    }

    private double ScanItems(Point2 point, double best, int item, ref Edge hit, ref Vector3 weights)
    {
        while (item >= 0)
        {
            Edge itemHit;
            Vector3 itemWeights;
            TEvaluator evaluator = splitter;
            double distance = evaluator.Distance(point, best, itemValues[item], out itemHit, out itemWeights);
            if (distance < best)
            {
                best = distance;
                hit = itemHit;
                weights = itemWeights;
                // Boundary hits are rewritten. With SegmentDistance2D, weights.X below 1 means the
                // closest point lies inside the segment, so both vertices stay. A value of 1 marks
                // an endpoint, and only V0 is kept.
                if (IsBoundaryItem(item))
                {
                    if (weights.X < 1d)
                        hit = new Edge(hit.V0, hit.V1, 0);
                    else
                        hit = new Edge(hit.V0, -1, -1);
                }
            }
            item = nextItem[item];
        }
        return best;
    }
}

/// <summary>
/// Rectangle operations for the quadtree.
/// </summary>
[Flag]
[Inline]
internal struct RectBoxOps : IScalarArithmetic<Point2, Rect2d>
{
    public Rect2d Identity
    {
        get
        {
            return Rect2d.Inverted;
        }
    }

    [HotPath]
    public Rect2d Scale(Point2 origin, double size, int quadrant)
    {
        // Quadrant bit 0 shifts the child along x and bit 1 along y. For example, origin (0,0),
        // size 0.5 and quadrant 3 give (0.5,0.5) to (1,1).
        double x = origin.X;
        double y = origin.Y;
        if ((quadrant & 1) != 0)
            x += size;
        if ((quadrant & 2) != 0)
            y += size;
        return new Rect2d(x, y, x + size, y + size);
    }

    [HotPath]
    public bool IsEqual(Rect2d left, Rect2d right)
    {
        // Compared as equal when Classify returns 1 for left in right; this is not symmetric.
        return right.Classify(left) == 1;
    }

    [HotPath]
    public Rect2d Negate(Rect2d value)
    {
        // Every coordinate is doubled about the origin, so (-1,-1)-(1,1) becomes (-2,-2)-(2,2).
        return Rect2d.FromCorners(value.MinX * 2d, value.MinY * 2d, value.MaxX * 2d, value.MaxY * 2d);
    }

    public Rect2d Add(Rect2d left, Rect2d right)
    {
        return left.Union(right);
    }

    [HotPath]
    public Point2 ToSource(Rect2d value)
    {
        // The min corner is the origin form that Scale takes.
        return new Point2(value.MinX, value.MinY);
    }

    [HotPath]
    public double Norm(Rect2d value)
    {
        // For the squares that Scale builds, the width equals the side length.
        return value.Width;
    }
}

/// <summary>
/// Distance from a point to a segment in the plane.
/// </summary>
[Tag]
[Flag]
[Inline]
internal struct SegmentDistance2D : IValueEvaluator<int, Point2>
{
    /// <summary>
    /// Each entry holds two indices into points: Width for the start and Height for the end.
    /// </summary>
    private readonly Size2[] segments;
    private readonly Point2[] points;

    public SegmentDistance2D(Point2[] points, Size2[] segments)
    {
        this.points = points;
        this.segments = segments;
    }

    [HotPath]
    public double Evaluate(Point2 point, double maxDistance, int index)
    {
        Size2 segment = segments[index];
        Point2 start = points[segment.Width];
        Point2 end = points[segment.Height];
        // Both ends are shifted so that the query point sits at the origin.
        return GeometryUtil.SegmentDistance(start.X - point.X, start.Y - point.Y, end.X - point.X, end.Y - point.Y);
    }

    /// <summary>
    /// Distance to the segment; the hit names the nearer end first and the
    /// weights split the closest point between the ends.
    /// </summary>
    [HotPath]
    public double Distance(Point2 point, double maxDistance, int index, out Edge hit, out Vector3 weights)
    {
        Size2 segment = segments[index];
        Point2 start = points[segment.Width];
        Point2 end = points[segment.Height];
        Point2 closest;
        GeometryUtil.ClosestOnSegment(start.X - point.X, start.Y - point.Y, end.X - point.X, end.Y - point.Y, out closest);
        // The code reads closest.X as the returned distance and closest.Y as the position t, which
        // is 0 at the start and 1 at the end.
        double t = closest.Y;
        // Up to the midpoint the start is named first. For example, t 0.25 gives Edge(start, end,
        // 0) with weights (0.75, 0.25, 0), and t of exactly 0 keeps the start alone.
        if (t <= 0.5)
        {
            if (t == 0d)
            {
                hit = new Edge(segment.Width, 0, 0);
                weights = new Vector3(1d, 0d, 0d);
            }
            else
            {
                hit = new Edge(segment.Width, segment.Height, 0);
                weights = new Vector3(1d - t, t, 0d);
            }
        }
        else if (t == 1d)
        {
            hit = new Edge(segment.Height, 0, 0);
            weights = new Vector3(1d, 0d, 0d);
        }
        else
        {
            // Past the midpoint the end comes first and carries weight t. For example, t 0.8 gives
            // Edge(end, start, 0) with weights (0.8, 0.2, 0).
            hit = new Edge(segment.Height, segment.Width, 0);
            weights = new Vector3(t, 1d - t, 0d);
        }
        return closest.X;
    }
}
