/// <summary>
/// Finds the destination tiles that a projection maps each source rectangle to and
/// passes them on in blocks.
/// </summary>
internal sealed class CoverageTracer : IMatchTest<CubemapRect>
{
    /// <summary>
    /// The source rectangle being traced.
    /// </summary>
    private CubemapRect current;

    /// <summary>
    /// The projection from source to destination.
    /// </summary>
    private readonly ITransformPair projection;

    /// <summary>
    /// The inverse of <see cref="projection"/>.
    /// </summary>
    private readonly ITransformPair inverse;

    /// <summary>
    /// The extent of the source grid.
    /// </summary>
    private readonly int sourceExtent;

    /// <summary>
    /// The extent of the destination grid.
    /// </summary>
    private readonly int targetExtent;

    /// <summary>
    /// The side of the blocks in which destination tiles are marked.
    /// </summary>
    private readonly int blockSize;

    /// <summary>
    /// The method that is given all covered destination rectangles.
    /// </summary>
    private readonly IMatchTest<CubemapRect> target;

    /// <summary>
    /// The covered destination tiles.
    /// </summary>
    private readonly TileCoverage coverage;

    public bool Add(CubemapRect rect)
    {
        if (rect.IsEmpty)
        {
            return false;
        }
        current = rect;
        // Tracing the four source edges marks the destination blocks along the outline before the
        // interior is filled.
        TraceEdge((double)rect.Left, (double)rect.Top, (double)rect.Right, (double)rect.Top,
            rect.Face);
        TraceEdge((double)rect.Left, (double)rect.Bottom, (double)rect.Right, (double)rect.Bottom,
            rect.Face);
        TraceEdge((double)rect.Left, (double)rect.Top, (double)rect.Left, (double)rect.Bottom,
            rect.Face);
        TraceEdge((double)rect.Right, (double)rect.Top, (double)rect.Right, (double)rect.Bottom,
            rect.Face);
        Orientation face =
            projection.Right.PrimaryFace;
        // Every destination face in the projection's range is refined against the current source
        // rectangle.
        for (; (int)face <= (int)projection.Right.SecondaryFace;
            face = (Orientation)(face + 1))
        {
            Refine(face, 0, 0, coverage.Width - 1, coverage.Height - 1);
        }
        return true;
    }

    /// <summary>
    /// Passes all covered destination rectangles to <see cref="target"/>.
    /// </summary>
    public void Run()
    {
        coverage.Bind(target.Add);
    }

    /// <summary>
    /// Creates an instance.
    /// </summary>
    /// 
    /// <param name="projection">The projection from source to destination.</param>
    /// <param name="target">The method that is given the covered destination
    /// rectangles.</param>
    internal CoverageTracer(ITransformPair projection, IMatchTest<CubemapRect> target)
    {
        this.target = target;
        current = CubemapRect.Empty;
        coverage = TileCoverage.Create(projection.Right);
        this.projection = projection;
        inverse = projection.Invert();
        sourceExtent = projection.Left.Extent;
        targetExtent = projection.Right.Extent;
        // The block side is about the square root of the target extent, rounded up to a power of
        // two and kept between 16 and 512; for example, an extent of 4096 gives 64.
        blockSize = MathUtil.Clamp((int)MathUtil.CeilingPowerOfTwo((int)MathUtil.Sqrt((float)targetExtent)), 16, 512);
    }

    /// <summary>
    /// Marks the destination tiles of a rectangle on one face that the current source
    /// rectangle maps to, splitting the rectangle where needed.
    /// </summary>
    /// <param name="face">The face.</param>
    /// <param name="left">The left edge.</param>
    /// <param name="top">The top edge.</param>
    /// <param name="right">The right edge.</param>
    /// <param name="bottom">The bottom edge.</param>
    private void Refine(Orientation face, int left, int top, int right, int bottom)
    {
        int width = right - left + 1;
        int height = bottom - top + 1;
        int overlap = coverage.Intersects(left, top, width, height, face);
        // Regions that are already fully covered need no more work.
        if (overlap == 1)
        {
            return;
        }
        // The sampling test runs only on regions with no coverage yet, since a partly covered
        // region must be split anyway.
        if (overlap == -1)
        {
            bool allInside = true, noneInside = true;
            bool inside =
                IsInsideCurrent(left + width * 0.5, top + height * 0.5, face);
            allInside &= inside;
            noneInside &= !inside;
            inside = IsInsideCurrent((double)left, (double)top, face);
            allInside &= inside;
            noneInside &= !inside;
            inside = IsInsideCurrent((double)right, (double)top, face);
            allInside &= inside;
            noneInside &= !inside;
            inside = IsInsideCurrent((double)left, (double)bottom, face);
            allInside &= inside;
            noneInside &= !inside;
            inside = IsInsideCurrent((double)right, (double)bottom, face);
            allInside &= inside;
            noneInside &= !inside;
            // The center and four corners are sampled; agreement on all five decides the region
            // without splitting it.
            if (allInside)
            {
                // Insert clears tiles rather than marking them full.
                coverage.Insert(left, top, width, height, face);
                return;
            }
            if (noneInside)
            {
                return;
            }
        }
        // Regions are split along the longer side until they are smaller than twice the block
        // size, and are then marked whole.
        if (MathUtil.Max(width, height) >> 1 >= blockSize)
        {
            if (width >= height)
            {
                // The midpoint rounds up, so the left half gets the smaller share; for example, 0
                // to 9 splits into 0 to 4 and 5 to 9.
                int middle = left + right + 1 >> 1;
                Refine(face, left, top, middle - 1, bottom);
                Refine(face, middle, top, right, bottom);
            }
            else
            {
                int middle = top + bottom + 1 >> 1;
                Refine(face, left, top, right, middle - 1);
                Refine(face, left, middle, right, bottom);
            }
        }
        else
        {
            coverage.Add(
                new CubemapRect(left, top, right - left + 1, bottom - top + 1, face));
        }
    }

    /// <summary>
    /// Checks if a destination point maps back into the current source rectangle.
    /// </summary>
    /// <param name="x">The X coordinate on the destination face.</param>
    /// <param name="y">The Y coordinate on the destination face.</param>
    /// <param name="face">The destination face.</param>
    /// <returns><see langword="true"/> if the point maps into the current source
    /// rectangle, and otherwise <see langword="false"/>.</returns>
    private bool IsInsideCurrent(double x, double y, Orientation face)
    {
        CubeDirection direction = CubemapMath.VectorToFaceCoord(ProjectionExtensions.ProjectPoint(inverse,
            CubemapMath.FaceCoordToVector(x, y, face, targetExtent)), current.Face, sourceExtent);
        // The point counts only if it maps back onto the same face and within the inclusive bounds
        // of the current rectangle.
        return direction.Face == current.Face && direction.U >= current.Left && direction.U <= current.Right &&
            direction.V >= current.Top && direction.V <= current.Bottom;
    }

    /// <summary>
    /// Marks the destination blocks along a source edge.
    /// </summary>
    /// <param name="startX">The X coordinate of the start.</param>
    /// <param name="startY">The Y coordinate of the start.</param>
    /// <param name="endX">The X coordinate of the end.</param>
    /// <param name="endY">The Y coordinate of the end.</param>
    /// <param name="face">The source face.</param>
    private void TraceEdge(double startX, double startY, double endX, double endY, Orientation face)
    {
        Edge startBlock = MarkBlockAt(startX, startY, face);
        Edge endBlock = MarkBlockAt(endX, endY, face);
        // When both ends fall in one block, the edge needs no subdivision.
        if (startBlock.Equals(endBlock))
        {
            return;
        }
        Subdivide(startX, startY, startBlock, endX, endY, endBlock, face);
    }

    /// <summary>
    /// Halves a source segment until its endpoints fall into the same or adjacent
    /// destination blocks, marking the block of each midpoint.
    /// </summary>
    /// <param name="startX">The X coordinate of the start.</param>
    /// <param name="startY">The Y coordinate of the start.</param>
    /// <param name="startBlock">The block of the start.</param>
    /// <param name="endX">The X coordinate of the end.</param>
    /// <param name="endY">The Y coordinate of the end.</param>
    /// <param name="endBlock">The block of the end.</param>
    /// <param name="face">The source face.</param>
    private void Subdivide(double startX, double startY, Edge startBlock, double endX, double endY,
        Edge endBlock, Orientation face)
    {
        // Recursion stops once the segment has shrunk to a point, even if its ends still lie in
        // different blocks.
        if (MathUtil.AreClose(startX, endX) && MathUtil.AreClose(startY, endY))
        {
            return;
        }
        double middleX = (startX + endX) / 2d;
        double middleY = (startY + endY) / 2d;
        Edge middleBlock = MarkBlockAt(middleX, middleY, face);
        if (!middleBlock.Equals(startBlock))
        {
            Subdivide(startX, startY, startBlock, middleX, middleY, middleBlock, face);
        }
        if (!middleBlock.Equals(endBlock))
        {
            Subdivide(middleX, middleY, middleBlock, endX, endY, endBlock, face);
        }
    }

    /// <summary>
    /// Projects a source point, marks the destination block that contains it as full and
    /// returns the center of that block.
    /// </summary>
    /// 
    /// <param name="x">The X coordinate on the source face.</param>
    /// <param name="y">The Y coordinate on the source face.</param>
    /// <param name="face">The source face.</param>
    /// 
    /// <returns>The center of the destination block.</returns>
    private Edge MarkBlockAt(double x, double y, Orientation face)
    {
        CubeDirection direction = CubemapMath.VectorToCubeFace(projection.Apply(
            CubemapMath.FaceCoordToVector(x, y, face, sourceExtent).X,
            CubemapMath.FaceCoordToVector(x, y, face, sourceExtent).Y,
            CubemapMath.FaceCoordToVector(x, y, face, sourceExtent).Z), targetExtent);
        int left = (int)MathUtil.Floor(direction.U / blockSize) * blockSize;
        int top = (int)MathUtil.Floor(direction.V / blockSize) * blockSize;
        int width, height;
        width = height = blockSize;
        // A block ending exactly at the extent grows by one, so the last coordinate of the face is
        // covered.
        if (left + width == targetExtent)
        {
            width++;
        }
        if (top + height == targetExtent)
        {
            height++;
        }
        coverage.Add(new CubemapRect(left, top, width, height, direction.Face));
        // The block center is returned so that two points in the same block compare equal.
        return CubemapMath.IntFaceCoordToVector(left + blockSize / 2, top + blockSize / 2, direction.Face, targetExtent);
    }
}
