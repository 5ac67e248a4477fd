/// <summary>
/// Tracks full tiles on each face as a quad tree of rectangles and answers
/// whether tiles or rectangles are covered.
/// </summary>
internal sealed class TileCoverage : TileCoverageBase, IMatchTest<CubemapRect>
{
    /// <summary>
    /// Four values per node. For a leaf, the inclusive bounds (min X, min Y, max X, max Y)
    /// of its full rectangle relative to the node; for an inner node,
    /// <see cref="int.MinValue"/> followed by unspecified values.
    /// </summary>
    private int[] bounds;

    /// <summary>
    /// The number of allocated nodes.
    /// </summary>
    private int capacity;

    /// <summary>
    /// A subroutine sets this to <see langword="true"/> if it changed the coverage.
    /// </summary>
    private bool changed;

    /// <summary>
    /// Four values per node: the children in the order NW NE SW SE, each one of -1
    /// (empty), -2 (full) or a node index. For a free node, the first value links to
    /// the next free node.
    /// </summary>
    private int[] children;

    /// <summary>
    /// The visibility reported by <see cref="Bounds"/>.
    /// </summary>
    private readonly Visibility visibility;

    /// <summary>
    /// The larger of width and height minus one.
    /// </summary>
    private readonly int extentMinusOne;

    /// <summary>
    /// The first face that is tracked.
    /// </summary>
    private readonly Orientation firstFace;

    /// <summary>
    /// The last face that is tracked.
    /// </summary>
    private readonly Orientation lastFace;

    /// <summary>
    /// The index of the head of the free list or -1 if none exist.
    /// </summary>
    private int freeHead;

    /// <summary>
    /// The largest coordinate of the root quad tree, one less than a power of two.
    /// </summary>
    private readonly int rootMax;

    /// <summary>
    /// For each tracked face, one of -1, -2 or the index of its root node.
    /// </summary>
    private readonly int[] roots;

    /// <summary>
    /// Hidden coverage reports its plain region size, while visible coverage reports inclusive
    /// maximum coordinates, hence the minus one.
    /// </summary>
    public override RasterGridPosition Bounds
    {
        get
        {
            if (visibility == Visibility.Hidden)
            {
                return RasterGridPosition.CreateRegion(Width, Height, Visibility.Hidden);
            }
            return RasterGridPosition.CreateShaped(Kind, Width - 1, Height - 1, Visibility.Visible);
        }
    }

    /// <summary>
    /// Returns an empty coverage for a grid position.
    /// </summary>
    /// 
    /// <param name="position">The shape, size and kind of the coverage.</param>
    /// 
    /// <returns>The described instance.</returns>
    [Factory]
    public static TileCoverage Create(RasterGridPosition position)
    {
        Size2 size = position.AsPoint;
        return new TileCoverage(position.Shape, size.Width, size.Height, position.Kind);
    }

    /// <summary>
    /// Returns an empty coverage for the grid position of a layer.
    /// </summary>
    /// 
    /// <param name="layer">The layer whose grid position is used.</param>
    /// 
    /// <returns>The described instance.</returns>
    [Factory]
    public static TileCoverage Create(ILayerInfo layer)
    {
        return Create(layer.Layer);
    }

    /// <summary>
    /// Returns an empty rectangular coverage.
    /// </summary>
    /// 
    /// <param name="width">The value of <see cref="TileCoverageBase.Width"/>.</param>
    /// <param name="height">The value of <see cref="TileCoverageBase.Height"/>.</param>
    /// <param name="visibility">The visibility reported by <see cref="Bounds"/>.</param>
    /// 
    /// <returns>The described instance.</returns>
    [Factory]
    public static TileCoverage Create(int width, int height, Visibility visibility = Visibility.Visible)
    {
        return new TileCoverage(SwitchState.Rectangle, width, height, visibility);
    }

    public bool Add(CubemapRect rect)
    {
        // Clipping first keeps all tree coordinates within the face; an empty result or an
        // untracked face leaves the tree unchanged.
        CubemapRect clipped = rect.Clip(Width, Height);
        int index;
        if (clipped.IsEmpty)
        {
            return false;
        }
        index = (int)clipped.Face - (int)firstFace;
        if (index < 0 || index >= roots.Length)
        {
            return false;
        }
        // The recursive marking sets changed only when a node really changes, so it is reset
        // before each call.
        changed = false;
        roots[index] = MarkFull(roots[index], rootMax, clipped.Left, clipped.Top, clipped.Right, clipped.Bottom);
        return changed;
    }

    /// <summary>
    /// A convenience method that delegates to <see cref="Add"/>.
    /// </summary>
    /// 
    /// <param name="left">The left edge of the rectangle.</param>
    /// <param name="top">The top edge of the rectangle.</param>
    /// <param name="width">The width of the rectangle.</param>
    /// <param name="height">The height of the rectangle.</param>
    /// <param name="face">The face of the rectangle.</param>
    /// 
    /// <returns>The return value of <see cref="Add"/>.</returns>
    public bool Insert(int left, int top, int width, int height, Orientation face = Orientation.NegativeZ)
    {
        return Add(new CubemapRect(left, top, width, height, face));
    }

    /// <summary>
    /// Resets the state of this instance.
    /// </summary>
    public void InsertLevels()
    {
        // Every tile of each tracked face is cleared here, using the rectangle overload of Insert.
        for (Orientation face = firstFace; (int)face <= (int)lastFace; face = (Orientation)(face + 1))
        {
            Insert(new CubemapRect(0, 0, Width, Height, face));
        }
    }

    public override bool IsInside(int x, int y, Orientation face = Orientation.NegativeZ)
    {
        int index = (int)face - (int)firstFace;
        if (index < 0 || index >= roots.Length)
        {
            return false;
        }
        int root;
        // An empty root answers at once; a full root (-2) is handled by ContainsPoint with the
        // root bounds.
        if ((root = roots[index]) == -1)
        {
            return false;
        }
        return ContainsPoint(root, rootMax, x, y);
    }

    public override int Intersects(int x, int y, int width, int height, Orientation face = Orientation.NegativeZ)
    {
        if (width <= 0 || height <= 0)
        {
            return -1;
        }
        int index = (int)face - (int)firstFace;
        if (index < 0 || index >= roots.Length)
        {
            return -1;
        }
        int root;
        if ((root = roots[index]) == -1)
        {
            return -1;
        }
        // A full face covers any rectangle, even one partly outside the face.
        if (root == -2)
        {
            return 1;
        }
        return Overlap(root, rootMax, x, y, width, height);
    }

    /// <summary>
    /// Marks every tile on each tracked face as full.
    /// </summary>
    public void Fill()
    {
        for (Orientation face = firstFace; (int)face <= (int)lastFace; face = (Orientation)(face + 1))
        {
            Add(new CubemapRect(0, 0, Width, Height, face));
        }
    }

    /// <summary>
    /// Marks every tile of a region as not full.
    /// </summary>
    /// 
    /// <param name="region">The region whose rectangles are cleared.</param>
    public void InsertAll(Region region)
    {
        foreach (CubemapRect rect in RasterExtensions.CollectRects(region))
        {
            Insert(rect);
        }
    }

    /// <summary>
    /// Marks every tile of a rectangle as not full.
    /// </summary>
    /// 
    /// <param name="rect">The rectangle.</param>
    /// 
    /// <returns><see langword="true"/> if the coverage changed, and otherwise
    /// <see langword="false"/>.</returns>
    public bool Insert(CubemapRect rect)
    {
        CubemapRect clipped = rect.Clip(Width, Height);
        int index;
        if (clipped.IsEmpty)
        {
            return false;
        }
        index = (int)clipped.Face - (int)firstFace;
        if (index < 0 || index >= roots.Length)
        {
            return false;
        }
        changed = false;
        roots[index] = MarkEmpty(roots[index], rootMax, clipped.Left, clipped.Top, clipped.Right, clipped.Bottom);
        return changed;
    }

    protected override void EnumerateCore(Predicate2<CubemapRect> callback)
    {
        for (Orientation face = firstFace; (int)face <= (int)lastFace; face = (Orientation)(face + 1))
        {
            int root;
            // Negative roots are whole-face states: -1 emits nothing, -2 emits the whole face as
            // one rectangle.
            if ((root = roots[(int)face - (int)firstFace]) < 0)
            {
                if (root == -2)
                {
                    callback(new CubemapRect(0, 0, Width, Height, face));
                }
            }
            else
            {
                // The quadrant size passed is half the power-of-two root side; for example, a
                // rootMax of 255 gives 128.
                HilbertA(root, 0, 0, (rootMax >> 1) + 1, face, callback);
            }
        }
    }

    /// <summary>
    /// Creates an empty coverage.
    /// </summary>
    /// 
    /// <param name="shape">The value of <see cref="TileCoverageBase.Kind"/>.</param>
    /// <param name="width">The requested width.</param>
    /// <param name="height">The requested height.</param>
    /// <param name="visibility">The visibility reported by <see cref="Bounds"/>.</param>
    internal TileCoverage(SwitchState shape, int width, int height, Visibility visibility)
    {
        this.visibility = visibility;
        Init(shape, width, height);
        // The PowerOfTwo shape tracks a range of faces, and any other shape tracks only NegativeZ.
        firstFace = shape == SwitchState.PowerOfTwo ? Orientation.PositiveX : Orientation.NegativeZ;
        lastFace = shape == SwitchState.PowerOfTwo ? Orientation.NegativeZ : Orientation.NegativeZ;
        extentMinusOne = MathUtil.Max(Width, Height) - 1;
        // Rounding the side up to a power of two lets each node split into equal halves; for
        // example, 600 by 300 gives a rootMax of 1023.
        rootMax = (int)(MathUtil.CeilingPowerOfTwo(extentMinusOne + 1) - 1L);
        roots = new int[(int)lastFace - (int)firstFace + 1];
        for (int i = 0; i < roots.Length; i++)
        {
            roots[i] = -1;
        }
        freeHead = -1;
    }

    /// <summary>
    /// Checks if a tile is full.
    /// </summary>
    /// <param name="node">One of -1, -2 or a node index.</param>
    /// <param name="size">The largest coordinate of the node.</param>
    /// <param name="x">The X coordinate.</param>
    /// <param name="y">The Y coordinate.</param>
    /// <returns>If the tile is full, <see langword="true"/>, and otherwise
    /// <see langword="false"/>.</returns>
    private bool ContainsPoint(int node, int size, int x, int y)
    {
        if (node == -1)
        {
            return false;
        }
        if (node == -2)
        {
            // A full child covers its whole square from 0 to size inclusive.
            return x >= 0 && y >= 0 && x <= size && !(y > size);
        }
        if (IsLeaf(node))
        {
            return x >= bounds[node] && x <= bounds[node + 2] && y >= bounds[node + 1] &&
                !(y > bounds[node + 3]);
        }
        // Children split at half, so the low quadrant holds 0 to half and the high one holds
        // half+1 to size, rebased to 0.
        int half = size >> 1;
        if (y <= half)
        {
            if (x <= half)
            {
                if (ContainsPoint(children[node], half, x, y))
                {
                    return true;
                }
            }
            else if (ContainsPoint(children[node + 1], half, x - half - 1, y))
            {
                return true;
            }
        }
        else if (x <= half)
        {
            if (ContainsPoint(children[node + 2], half, x, y - half - 1))
            {
                return true;
            }
        }
        else if (ContainsPoint(children[node + 3], half, x - half - 1, y - half - 1))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks how a rectangle overlaps the full tiles of a node.
    /// </summary>
    /// <param name="node">A node index.</param>
    /// <param name="size">The largest coordinate of the node.</param>
    /// <param name="x">The X coordinate.</param>
    /// <param name="y">The Y coordinate.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <returns>-1 if no tile is full, 1 if every tile is full, and 0 otherwise.</returns>
    private int Overlap(int node, int size, int x, int y, int width, int height)
    {
        int minX, minY, maxX, maxY;
        // An inner node stores int.MinValue as its first bound, so a negative minX marks a node
        // with children.
        if ((minX = bounds[node]) < 0)
        {
            // Here half is the side of a child, one more than its largest coordinate.
            int half = (size >> 1) + 1;
            int child;
            bool disjoint, inside;
            disjoint = inside = true;
            int left = x;
            int top = y;
            // Each quadrant's part of the query is clipped to that child and rebased to the
            // child's origin before recursing.
            int right = MathUtil.Min(x + width, half);
            int bottom = MathUtil.Min(y + height, half);
            if (left < right && top < bottom)
            {
                if ((child = children[node]) >= 0)
                {
                    int result;
                    // A partial result in any child makes the whole answer partial, so the search
                    // stops there.
                    if ((result = Overlap(child, half - 1, left, top, right - left, bottom - top)) == 0)
                    {
                        return 0;
                    }
                    inside &= result == 1;
                    disjoint &= result == -1;
                }
                else if (child == -2)
                {
                    disjoint = false;
                }
                else
                {
                    inside = false;
                }
            }
            left = MathUtil.Max(0, x - half);
            top = y;
            right = MathUtil.Clamp(x - half + width, 0, half);
            bottom = MathUtil.Min(y + height, half);
            if (left < right && top < bottom)
            {
                // Node indices are multiples of four, so OR with 1, 2 or 3 is the same as adding
                // that offset.
                if ((child = children[node | 1]) >= 0)
                {
                    int result;
                    if ((result = Overlap(child, half - 1, left, top, right - left, bottom - top)) == 0)
                    {
                        return 0;
                    }
                    inside &= result == 1;
                    disjoint &= result == -1;
                }
                else if (child == -2)
                {
                    disjoint = false;
                }
                else
                {
                    inside = false;
                }
            }
            left = x;
            top = MathUtil.Max(0, y - half);
            right = MathUtil.Min(x + width, half);
            bottom = MathUtil.Clamp(y - half + height, 0, half);
            if (left < right && top < bottom)
            {
                if ((child = children[node | 2]) >= 0)
                {
                    int result;
                    if ((result = Overlap(child, half - 1, left, top, right - left, bottom - top)) == 0)
                    {
                        return 0;
                    }
                    inside &= result == 1;
                    disjoint &= result == -1;
                }
                else if (child == -2)
                {
                    disjoint = false;
                }
                else
                {
                    inside = false;
                }
            }
            left = MathUtil.Max(0, x - half);
            top = MathUtil.Max(0, y - half);
            right = MathUtil.Clamp(x - half + width, 0, half);
            bottom = MathUtil.Clamp(y - half + height, 0, half);
            if (left < right && top < bottom)
            {
                if ((child = children[node | 3]) >= 0)
                {
                    int result;
                    if ((result = Overlap(child, half - 1, left, top, right - left, bottom - top)) == 0)
                    {
                        return 0;
                    }
                    inside &= result == 1;
                    disjoint &= result == -1;
                }
                else if (child == -2)
                {
                    disjoint = false;
                }
                else
                {
                    inside = false;
                }
            }
            // Untouched empty children clear the inside flag and full children clear the disjoint
            // flag, giving -1, 1 or 0.
            if (!disjoint)
            {
                return inside ? 1 : 0;
            }
            return -1;
        }
        minY = bounds[node + 1];
        maxX = bounds[node + 2];
        maxY = bounds[node + 3];
        // A leaf holds one inclusive rectangle, so the query is tested against it directly.
        if (x + width <= minX || y + height <= minY || x > maxX || y > maxY)
        {
            return -1;
        }
        if (x >= minX && y >= minY && x + width - 1 <= maxX && y + height - 1 <= maxY)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Frees a node and, recursively, its children.
    /// </summary>
    /// 
    /// <param name="node">One of -1, -2 or a node index.</param>
    private void FreeTree(int node)
    {
        if (node < 0)
        {
            return;
        }
        for (int i = 0; i < 4; i++)
        {
            FreeTree(children[node + i]);
        }
        // Children are freed before the node, because Free overwrites the node's first child slot
        // with the free-list link.
        Free(node);
    }

    /// <summary>
    /// Returns the full rectangle of a child, offset by its position in the parent.
    /// </summary>
    /// 
    /// <param name="node">One of -1, -2 or a leaf node index.</param>
    /// <param name="size">The largest coordinate of the child.</param>
    /// <param name="x">The X offset of the child.</param>
    /// <param name="y">The Y offset of the child.</param>
    /// 
    /// <returns>An empty rectangle for -1, the whole child for -2, and otherwise the
    /// offset bounds of the leaf.</returns>
    private Rect GetBounds(int node, int size, int x, int y)
    {
        if (node == -1)
        {
            return Rect.Empty;
        }
        if (node == -2)
        {
            return Rect.FromCorners(x, y, x + size, y + size);
        }
        return Rect.FromCorners(x + bounds[node], y + bounds[node + 1], x + bounds[node + 2], y + bounds[node + 3]);
    }

    /// <summary>
    /// Enlarges <see cref="bounds"/> and <see cref="children"/> and adds the new nodes to
    /// the free list.
    /// </summary>
    private void Grow()
    {
        // The capacity grows to at least 12 nodes; each node uses four slots in both arrays.
        int newCapacity = ArrayUtil.GrowCapacity(capacity, MathUtil.Max(12L, capacity + 1L), 5, 4);
        bounds = ArrayUtil2<int>.Resize(bounds, capacity*4, newCapacity*4L);
        children = ArrayUtil2<int>.Resize(children, capacity*4, newCapacity*4L);
        // New nodes are freed from the highest index down so that the lowest index ends at the
        // list head.
        for (int i = newCapacity - 1; i >= capacity; i--)
        {
            Free(i*4);
        }
        capacity = newCapacity;
    }

    /// <summary>
    /// Checks if a value has no children.
    /// </summary>
    /// 
    /// <param name="node">One of -1, -2 or a node index.</param>
    /// 
    /// <returns><see langword="true"/> if <paramref name="node"/> is negative or a leaf,
    /// and otherwise <see langword="false"/>.</returns>
    private bool IsLeaf(int node)
    {
        // Negative values stand for empty or full and have no children; a leaf's bounds start with
        // a non-negative minX.
        return node < 0 || !(bounds[node] < 0);
    }

    /// <summary>
    /// Marks the tiles of a rectangle as full if <paramref name="full"/> is
    /// <see langword="true"/>, and as not full otherwise.
    /// </summary>
    /// <param name="node">One of -1, -2 or a node index.</param>
    /// <param name="size">The largest coordinate of the node.</param>
    /// <param name="left">The left edge.</param>
    /// <param name="top">The top edge.</param>
    /// <param name="right">The right edge.</param>
    /// <param name="bottom">The bottom edge.</param>
    /// <param name="full">Whether the tiles are marked as full.</param>
    /// <returns>The new value of the node.</returns>
    private int Mark(int node, int size, int left, int top, int right, int bottom, bool full)
    {
        if (full)
        {
            return MarkFull(node, size, left, top, right, bottom);
        }
        return MarkEmpty(node, size, left, top, right, bottom);
    }

    /// <summary>
    /// Marks the tiles of a rectangle as full.
    /// </summary>
    /// 
    /// <param name="node">One of -1, -2 or a node index.</param>
    /// <param name="size">The largest coordinate of the node.</param>
    /// <param name="left">The left edge.</param>
    /// <param name="top">The top edge.</param>
    /// <param name="right">The right edge.</param>
    /// <param name="bottom">The bottom edge.</param>
    /// 
    /// <returns>The new value of the node.</returns>
    private int MarkFull(int node, int size, int left, int top, int right, int bottom)
    {
        if (node == -2)
        {
            return -2;
        }
        // A rectangle spanning the whole node collapses it to full and frees any subtree.
        if (left == 0 && top == 0 && right == size && bottom == size)
        {
            if (node >= 0)
            {
                FreeTree(node);
            }
            changed = true;
            return -2;
        }
        // An empty node becomes a leaf holding just this rectangle.
        if (node < 0)
        {
            node = Allocate();
            SetBounds(node, left, top, right, bottom);
            changed = true;
            return node;
        }
        int half = size >> 1;
        if (IsLeaf(node))
        {
            int minX = bounds[node];
            int minY = bounds[node + 1];
            int maxX = bounds[node + 2];
            int maxY = bounds[node + 3];
            // A rectangle already inside the leaf's rectangle changes nothing.
            if (left >= minX && top >= minY && right <= maxX && bottom <= maxY)
            {
                return node;
            }
            // The leaf's own rectangle is first pushed down into the children without merging,
            // then the node becomes inner before the new rectangle is added.
            MarkChildren(node, half, minX, minY, maxX, maxY, true, false);
            SetBounds(node, int.MinValue, 0, 0, 0);
        }
        return MarkChildren(node, half, left, top, right, bottom, true, true);
    }

    /// <summary>
    /// Marks the tiles of a rectangle in the children of an inner node, and if
    /// <paramref name="merge"/> is set, collapses the node where possible.
    /// </summary>
    /// <param name="node">The node index.</param>
    /// <param name="half">The largest coordinate of each child.</param>
    /// <param name="left">The left edge.</param>
    /// <param name="top">The top edge.</param>
    /// <param name="right">The right edge.</param>
    /// <param name="bottom">The bottom edge.</param>
    /// <param name="full">Whether the tiles are marked as full.</param>
    /// <param name="merge">Whether the node is collapsed afterwards.</param>
    /// <returns><paramref name="node"/>, -2 or -1.</returns>
    private int MarkChildren(int node, int half, int left, int top, int right, int bottom, bool full, bool merge)
    {
        int child;
        bool allFull = true;
        bool allEmpty = true;
        // The summed child areas are compared with the union area to see whether the children form
        // one rectangle.
        long area = 0L;
        Rect childBounds;
        Rect union = Rect.None;
        // A quadrant is visited only if the rectangle reaches it, with coordinates rebased and
        // clipped to that child.
        if (left <= half && top <= half)
        {
            child = Mark(children[node], half, left, top, MathUtil.Min(half, right), MathUtil.Min(half, bottom), full);
            children[node] = child;
        }
        else
        {
            child = children[node];
        }
        if (merge)
        {
            allFull &= child == -2;
            allEmpty &= child == -1;
            childBounds = GetBounds(child, half, 0, 0);
            if (!childBounds.IsEmpty)
            {
                area += childBounds.Area;
                union = union.Union(childBounds);
            }
        }
        if (right > half && top <= half)
        {
            child = Mark(children[node + 1], half, MathUtil.Max(0, left - half - 1), top, right - half - 1,
                MathUtil.Min(half, bottom), full);
            children[node + 1] = child;
        }
        else
        {
            child = children[node + 1];
        }
        if (merge)
        {
            allFull &= child == -2;
            allEmpty &= child == -1;
            childBounds = GetBounds(child, half, half + 1, 0);
            if (!childBounds.IsEmpty)
            {
                area += childBounds.Area;
                union = union.Union(childBounds);
            }
        }
        if (left <= half && bottom > half)
        {
            child = Mark(children[node + 2], half, left, MathUtil.Max(0, top - half - 1), MathUtil.Min(half, right),
                bottom - half - 1, full);
            children[node + 2] = child;
        }
        else
        {
            child = children[node + 2];
        }
        if (merge)
        {
            allFull &= child == -2;
            allEmpty &= child == -1;
            childBounds = GetBounds(child, half, 0, half + 1);
            if (!childBounds.IsEmpty)
            {
                area += childBounds.Area;
                union = union.Union(childBounds);
            }
        }
        if (right > half && bottom > half)
        {
            child = Mark(children[node + 3], half, MathUtil.Max(0, left - half - 1), MathUtil.Max(0, top - half - 1),
                right - half - 1, bottom - half - 1, full);
            children[node + 3] = child;
        }
        else
        {
            child = children[node + 3];
        }
        if (merge)
        {
            allFull &= child == -2;
            allEmpty &= child == -1;
            childBounds = GetBounds(child, half, half + 1, half + 1);
            if (!childBounds.IsEmpty)
            {
                area += childBounds.Area;
                union = union.Union(childBounds);
            }
        }
        if (!merge)
        {
            return node;
        }
        if (allEmpty)
        {
            FreeTree(node);
            return -1;
        }
        if (allFull)
        {
            FreeTree(node);
            return -2;
        }
        // A partial merge is possible only when every child is empty or a leaf; an inner child
        // gives a negative union minX. When the children form exactly one rectangle they are
        // replaced by a single leaf.
        if (union.MinX < 0 || union.Area != area)
        {
            return node;
        }
        // The merged node becomes a leaf, so its children are freed and reset to empty.
        SetBounds(node, union.MinX, union.MinY, union.MaxX, union.MaxY);
        for (int i = 0; i < 4; i++)
        {
            FreeTree(children[node + i]);
            children[node + i] = -1;
        }
        return node;
    }

    /// <summary>
    /// Marks the tiles of a rectangle as not full.
    /// </summary>
    /// <param name="node">One of -1, -2 or a node index.</param>
    /// <param name="size">The largest coordinate of the node.</param>
    /// <param name="left">The left edge.</param>
    /// <param name="top">The top edge.</param>
    /// <param name="right">The right edge.</param>
    /// <param name="bottom">The bottom edge.</param>
    /// <returns>The new value of the node.</returns>
    private int MarkEmpty(int node, int size, int left, int top, int right, int bottom)
    {
        if (node == -1)
        {
            return -1;
        }
        if (left == 0 && top == 0 && right == size && bottom == size)
        {
            if (node >= 0)
            {
                FreeTree(node);
            }
            changed = true;
            return -1;
        }
        int half = size >> 1;
        // A full node being partly cleared becomes a leaf covering the whole node, so it can then
        // be split.
        if (node < 0)
        {
            node = Allocate();
            SetBounds(node, 0, 0, size, size);
        }
        if (IsLeaf(node))
        {
            int minX = bounds[node];
            int minY = bounds[node + 1];
            int maxX = bounds[node + 2];
            int maxY = bounds[node + 3];
            // A rectangle that misses the leaf changes nothing.
            if (left > maxX || right < minX || top > maxY || bottom < minY)
            {
                return node;
            }
            if (left <= minX && top <= minY && right >= maxX && bottom >= maxY)
            {
                FreeTree(node);
                changed = true;
                return -1;
            }
            // The first pass still marks as full, because it copies the existing full rectangle
            // into the children before the clear.
            MarkChildren(node, half, minX, minY, maxX, maxY, true, false);
            SetBounds(node, int.MinValue, 0, 0, 0);
        }
        return MarkChildren(node, half, left, top, right, bottom, false, true);
    }

    /// <summary>
    /// Takes a node from the free list, growing the storage if the list is empty.
    /// </summary>
    /// 
    /// <returns>The index of a node without children.</returns>
    private int Allocate()
    {
        if (freeHead < 0)
        {
            Grow();
        }
        int node = freeHead;
        // The first child slot of a free node holds the next free index.
        freeHead = children[node];
        children[node] = -1;
        children[node + 1] = -1;
        children[node + 2] = -1;
        children[node + 3] = -1;
        return node;
    }

    /// <summary>
    /// Puts a node at the head of the free list.
    /// </summary>
    /// 
    /// <param name="node">The index of the node.</param>
    private void Free(int node)
    {
        children[node] = freeHead;
        freeHead = node;
    }

    /// <summary>
    /// Sets the four values of a node in <see cref="bounds"/>.
    /// </summary>
    /// 
    /// <param name="node">The index.</param>
    /// <param name="minX">The value at <paramref name="node"/>.</param>
    /// <param name="minY">The value at <paramref name="node"/> + 1.</param>
    /// <param name="maxX">The value at <paramref name="node"/> + 2.</param>
    /// <param name="maxY">The value at <paramref name="node"/> + 3.</param>
    private void SetBounds(int node, int minX, int minY, int maxX, int maxY)
    {
        bounds[node++] = minX;
        bounds[node++] = minY;
        bounds[node++] = maxX;
        bounds[node] = maxY;
    }

    /// <summary>
    /// Calls once with a rectangle for each full leaf of a node, in Hilbert curve order.
    /// </summary>
    /// <param name="node">A node index.</param>
    /// <param name="x">The X offset of the node.</param>
    /// <param name="y">The Y offset of the node.</param>
    /// <param name="halfSize">Half the size of the node.</param>
    /// <param name="face">The face of every rectangle.</param>
    /// <param name="callback">The receiving method.</param>
    private void HilbertA(int node, int x, int y, int halfSize, Orientation face,
        Predicate2<CubemapRect> callback)
    {
        if (IsLeaf(node))
        {
            EmitLeaf(node, x, y, halfSize, face, callback);
            return;
        }
        int child;
        // Here quarter is the half size of each child.
        int quarter = halfSize >> 1;
        // The four variants visit the quadrants in the orders and orientations that make a Hilbert
        // curve, so neighbouring leaves come out close together.
        if ((child = children[node | 0]) != -1)
        {
            HilbertB(child, x, y, quarter, face, callback);
        }
        if ((child = children[node | 1]) != -1)
        {
            HilbertA(child, x + halfSize, y, quarter, face, callback);
        }
        if ((child = children[node | 3]) != -1)
        {
            HilbertA(child, x + halfSize, y + halfSize, quarter, face, callback);
        }
        if ((child = children[node | 2]) != -1)
        {
            HilbertC(child, x, y + halfSize, quarter, face, callback);
        }
    }

    /// <summary>
    /// Calls once with a rectangle for each full leaf of a node, in Hilbert curve order.
    /// </summary>
    /// <param name="node">A node index.</param>
    /// <param name="x">The X offset of the node.</param>
    /// <param name="y">The Y offset of the node.</param>
    /// <param name="halfSize">Half the size of the node.</param>
    /// <param name="face">The face of every rectangle.</param>
    /// <param name="callback">The receiving method.</param>
    private void HilbertB(int node, int x, int y, int halfSize, Orientation face,
        Predicate2<CubemapRect> callback)
    {
        if (IsLeaf(node))
        {
            EmitLeaf(node, x, y, halfSize, face, callback);
            return;
        }
        int child;
        int quarter = halfSize >> 1;
        if ((child = children[node | 0]) != -1)
        {
            HilbertA(child, x, y, quarter, face, callback);
        }
        if ((child = children[node | 2]) != -1)
        {
            HilbertB(child, x, y + halfSize, quarter, face, callback);
        }
        if ((child = children[node | 3]) != -1)
        {
            HilbertB(child, x + halfSize, y + halfSize, quarter, face, callback);
        }
        if ((child = children[node | 1]) != -1)
        {
            HilbertD(child, x + halfSize, y, quarter, face, callback);
        }
    }

    /// <summary>
    /// Calls once with a rectangle for each full leaf of a node, in Hilbert curve order.
    /// </summary>
    /// <param name="node">A node index.</param>
    /// <param name="x">The X offset of the node.</param>
    /// <param name="y">The Y offset of the node.</param>
    /// <param name="halfSize">Half the size of the node.</param>
    /// <param name="face">The face of every rectangle.</param>
    /// <param name="callback">The receiving method.</param>
    private void HilbertC(int node, int x, int y, int halfSize, Orientation face,
        Predicate2<CubemapRect> callback)
    {
        if (IsLeaf(node))
        {
            EmitLeaf(node, x, y, halfSize, face, callback);
            return;
        }
        int child;
        int quarter = halfSize >> 1;
        if ((child = children[node | 3]) != -1)
        {
            HilbertD(child, x + halfSize, y + halfSize, quarter, face, callback);
        }
        if ((child = children[node | 1]) != -1)
        {
            HilbertC(child, x + halfSize, y, quarter, face, callback);
        }
        if ((child = children[node | 0]) != -1)
        {
            HilbertC(child, x, y, quarter, face, callback);
        }
        if ((child = children[node | 2]) != -1)
        {
            HilbertA(child, x, y + halfSize, quarter, face, callback);
        }
    }

    /// <summary>
    /// Calls once with a rectangle for each full leaf of a node, in Hilbert curve order.
    /// </summary>
    /// <param name="node">A node index.</param>
    /// <param name="x">The X offset of the node.</param>
    /// <param name="y">The Y offset of the node.</param>
    /// <param name="halfSize">Half the size of the node.</param>
    /// <param name="face">The face of every rectangle.</param>
    /// <param name="callback">The receiving method.</param>
    private void HilbertD(int node, int x, int y, int halfSize, Orientation face,
        Predicate2<CubemapRect> callback)
    {
        if (IsLeaf(node))
        {
            EmitLeaf(node, x, y, halfSize, face, callback);
            return;
        }
        int child;
        int quarter = halfSize >> 1;
        if ((child = children[node | 3]) != -1)
        {
            HilbertC(child, x + halfSize, y + halfSize, quarter, face, callback);
        }
        if ((child = children[node | 2]) != -1)
        {
            HilbertD(child, x, y + halfSize, quarter, face, callback);
        }
        if ((child = children[node | 0]) != -1)
        {
            HilbertD(child, x, y, quarter, face, callback);
        }
        if ((child = children[node | 1]) != -1)
        {
            HilbertB(child, x + halfSize, y, quarter, face, callback);
        }
    }

    /// <summary>
    /// Calls once with the full rectangle of a leaf.
    /// </summary>
    /// <param name="node">-2 or a leaf node index.</param>
    /// <param name="x">The X offset of the node.</param>
    /// <param name="y">The Y offset of the node.</param>
    /// <param name="halfSize">Half the size of the node.</param>
    /// <param name="face">The face of the rectangle.</param>
    /// <param name="callback">The receiving method.</param>
    private void EmitLeaf(int node, int x, int y, int halfSize, Orientation face,
        Predicate2<CubemapRect> callback)
    {
        if (node == -2)
        {
            // At the deepest level halfSize is 0, which would give a side of 0, so the side is at
            // least 1.
            int size = MathUtil.Max(1, halfSize << 1);
            callback(new CubemapRect(x, y, size, size, face));
            return;
        }
        int minX = bounds[node];
        int minY = bounds[node + 1];
        callback(new CubemapRect(x + minX, y + minY, bounds[node + 2] - minX + 1,
            bounds[node + 3] - minY + 1, face));
    }
}
