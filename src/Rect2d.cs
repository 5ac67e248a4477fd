using System;

#pragma warning disable 1591

/// <summary>
/// Axis-aligned rectangle represented by min and max value.
/// </summary>
[Tag]
[Inline]
internal struct Rect2d : IEquatable<Rect2d>
{
    /// <summary>
    /// The minimum X value.
    /// </summary>
    public readonly double MinX;
    /// <summary>
    /// The maximum X value.
    /// </summary>
    public readonly double MaxX;
    /// <summary>
    /// The minimum Y value.
    /// </summary>
    public readonly double MinY;
    /// <summary>
    /// The maximum Y value.
    /// </summary>
    public readonly double MaxY;

    /// <summary>
    /// 
    /// </summary>
    public Point2 TopLeft
    {
        // MaxY is treated as the top edge, so Y grows upward: TopLeft is (MinX, MaxY) and
        // BottomLeft is (MinX, MinY).
        get { return new Point2(MinX, MaxY); }
    }

    /// <summary>
    /// 
    /// </summary>
    public Point2 TopRight
    {
        get { return new Point2(MaxX, MaxY); }
    }

    /// <summary>
    /// 
    /// </summary>
    public Point2 Center
    {
        get
        {
            // Midpoint of each axis; for [0,4]x[2,6] this gives (2, 4).
            return new Point2(0.5 * (MinX + MaxX), 0.5 * (MinY + MaxY));
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public double Height
    {
        // Clamped at zero, so an inverted rectangle such as Inverted reports height 0, not a
        // negative value.
        get { return MathUtil.Max(0d, MaxY - MinY); }
    }

    /// <summary>
    /// Returns whether this rectangle has no area.
    /// </summary>
    public bool IsEmpty
    {
        // A rectangle of zero width or height counts as empty even though Contains still accepts
        // points on it.
        get { return MinX >= MaxX || MinY >= MaxY; }
    }

    /// <summary>
    /// 
    /// </summary>
    public Point2 BottomLeft
    {
        get { return new Point2(MinX, MinY); }
    }

    /// <summary>
    /// 
    /// </summary>
    public Point2 BottomRight
    {
        get { return new Point2(MaxX, MinY); }
    }

    /// <summary>
    /// 
    /// </summary>
    public double Width
    {
        // Clamped at zero like Height, so Width never goes negative.
        get { return MathUtil.Max(0d, MaxX - MinX); }
    }

    /// <summary>
    /// Creates a rectangle from two arbitrary corners.
    /// </summary>
    [HotPath]
    public static Rect2d FromCorners(double x1, double y1, double x2, double y2)
    {
        // Corners may arrive in any order; sorting each axis keeps MinX <= MaxX and MinY <= MaxY.
        if (x1 > x2)
        {
            double swap = x1;
            x1 = x2;
            x2 = swap;
        }
        if (y1 > y2)
        {
            double swap = y1;
            y1 = y2;
            y2 = swap;
        }
        return new Rect2d(x1, y1, x2, y2);
    }

    /// <summary>
    /// Creates a rectangle from two arbitrary corners.
    /// </summary>
    [HotPath]
    public static Rect2d FromCorners(Point2 corner1, Point2 corner2)
    {
        return FromCorners(corner1.X, corner1.Y, corner2.X, corner2.Y);
    }

    /// <summary>
    /// Creates a rectangle from an origin and a size; negative sizes are flipped.
    /// </summary>
    [HotPath]
    public static Rect2d FromOriginAndSize(double x, double y, double width, double height)
    {
        // A negative size extends back from the origin: x=5, width=-3 gives the span [2,5].
        if (width < 0d)
        {
            x += width;
            width = -width;
        }
        if (height < 0d)
        {
            y += height;
            height = -height;
        }
        // The max edge comes from adding the size, so float rounding can differ slightly from a
        // value passed in directly.
        return new Rect2d(x, y, x + width, y + height);
    }

    /// <summary>
    /// Returns -1 if the rectangles are disjoint, 1 if this rectangle lies
    /// inside the other one and 0 otherwise.
    /// </summary>
    [HotPath]
    public int Classify(Rect2d other)
    {
        // Touching edges are not disjoint, so rectangles sharing only a border return 0 or 1,
        // never -1.
        if (MinX > other.MaxX || MinY > other.MaxY || MaxX < other.MinX || MaxY < other.MinY)
        {
            return -1;
        }
        // Containment includes the borders, so equal rectangles return 1.
        if (MinX >= other.MinX && MinY >= other.MinY && MaxX <= other.MaxX && MaxY <= other.MaxY)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Classifies the segment between the given points against this rectangle.
    /// </summary>
    [HotPath]
    public int ClassifySegment(Point2 start, Point2 end)
    {
        return ClassifySegment(start.X, start.Y, end.X, end.Y);
    }

    /// <summary>
    /// Classifies the segment (x1,y1)-(x2,y2) against this rectangle:
    /// -1 outside, 1 inside, 0 one end inside, 2 crossing.
    /// </summary>
    [HotPath]
    public int ClassifySegment(double x1, double y1, double x2, double y2)
    {
        // Each end starts as inside and is cleared when it lies beyond a border on either axis.
        bool firstInside = true;
        bool secondInside = true;
        // The branch sorts the X coordinates so a single test against each border can reject the
        // whole segment when both ends lie on the same side.
        if (x1 < x2)
        {
            if (x2 < MinX)
            {
                return -1;
            }
            if (x1 > MaxX)
            {
                return -1;
            }
            if (x1 < MinX)
            {
                firstInside = false;
            }
            if (x2 > MaxX)
            {
                secondInside = false;
            }
        }
        else
        {
            // Here x1 >= x2, so x1 is the larger end: x1 < MinX puts both ends left of the box.
            if (x1 < MinX)
            {
                return -1;
            }
            if (x2 > MaxX)
            {
                return -1;
            }
            if (x2 < MinX)
            {
                secondInside = false;
            }
            if (x1 > MaxX)
            {
                firstInside = false;
            }
        }
        // The Y axis repeats the X logic; a -1 from either axis already proves the segment misses.
        if (y1 < y2)
        {
            if (y2 < MinY)
            {
                return -1;
            }
            if (y1 > MaxY)
            {
                return -1;
            }
            if (y1 < MinY)
            {
                firstInside = false;
            }
            if (y2 > MaxY)
            {
                secondInside = false;
            }
        }
        else
        {
            if (y1 < MinY)
            {
                return -1;
            }
            if (y2 > MaxY)
            {
                return -1;
            }
            if (y2 < MinY)
            {
                secondInside = false;
            }
            if (y1 > MaxY)
            {
                firstInside = false;
            }
        }
        // Both ends inside on both axes means the whole segment lies in the box.
        if (firstInside & secondInside)
        {
            return 1;
        }
        // Exactly one end inside means the segment must cross a border, so no edge test is needed.
        if (firstInside | secondInside)
        {
            return 0;
        }
        // Both ends are outside yet the segment may still pass through, so the edges decide
        // between -1 and 2.
        if (!SegmentIntersects(x1, y1, x2, y2))
        {
            return -1;
        }
        return 2;
    }

    /// <summary>
    /// Returns whether the segment (x1,y1)-(x2,y2) crosses an edge of this rectangle.
    /// </summary>
    [HotPath]
    public bool SegmentIntersects(double x1, double y1, double x2, double y2)
    {
        // Offsets are relative to the first point, so the segment runs from (0,0) to (dx,dy) in
        // this frame.
        double dx = x2 - x1;
        double dy = y2 - y1;
        double left = MinX - x1;
        double bottom = MinY - y1;
        double right = MaxX - x1;
        double top = MaxY - y1;

        // This denominator serves the bottom and top edges, which are horizontal; the second
        // parameter is the position along the edge in the range 0..1.
        double denominator = dy * (right - left);
        // The first parameter is the position along the segment. If dy is zero the division gives
        // infinity or NaN, so the range test fails and horizontal edges are skipped.
        double t = bottom / dy;
        if (t >= 0d && t <= 1d)
        {
            t = (dx * bottom - dy * left) / denominator;
            if (t >= 0d && t <= 1d)
            {
                return true;
            }
        }
        t = top / dy;
        if (t >= 0d && t <= 1d)
        {
            t = (dx * top - dy * left) / denominator;
            if (t >= 0d && t <= 1d)
            {
                return true;
            }
        }

        // This is the same test for the vertical left and right edges, with the roles of dx and dy
        // swapped.
        denominator = dx * (top - bottom);
        t = left / dx;
        if (t >= 0d && t <= 1d)
        {
            t = (dy * left - dx * bottom) / denominator;
            if (t >= 0d && t <= 1d)
            {
                return true;
            }
        }
        t = right / dx;
        if (t >= 0d && t <= 1d)
        {
            t = (dy * right - dx * bottom) / denominator;
            if (t >= 0d && t <= 1d)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns whether this rectangle contains the given point (borders included).
    /// </summary>
    [HotPath]
    public bool Contains(Point2 p)
    {
        return this.Contains(p.X, p.Y);
    }

    /// <summary>
    /// Returns whether this rectangle contains the given point (borders included).
    /// </summary>
    [HotPath]
    public bool Contains(double x, double y)
    {
        // Borders are inclusive; a NaN coordinate fails every comparison and is never contained.
        return x >= MinX && x <= MaxX && y >= MinY && y <= MaxY;
    }

    /// <summary>
    /// 
    /// </summary>
    [HotPath]
    public bool Equals(Rect2d other)
    {
        // Exact comparison; since NaN != NaN, a rectangle containing NaN is not equal to itself.
        return
            this.MinX == other.MinX &&
            this.MinY == other.MinY &&
            this.MaxX == other.MaxX &&
            this.MaxY == other.MaxY;
    }

    /// <summary>
    /// Returns the smallest rectangle that contains both rectangles.
    /// </summary>
    public Rect2d Union(Rect2d other)
    {
        // The union of Inverted with any rectangle returns that rectangle, so Inverted can serve
        // as a start value for accumulation.
        return new Rect2d(MathUtil.Min(other.MinX, MinX), MathUtil.Min(other.MinY, MinY), MathUtil.Max(other.MaxX, MaxX), MathUtil.Max(other.MaxY, MaxY));
    }

    /// <summary>
    /// Creates a new Rect2d that is extended by the specified point.
    /// </summary>
    public Rect2d Expand(Point2 point)
    {
        return Expand(point.X, point.Y);
    }

    /// <summary>
    /// Creates a new Rect2d that is extended by the specified point.
    /// </summary>
    public Rect2d Expand(double x, double y)
    {
        // Starting from Inverted, the first Expand yields a rectangle that is just that point.
        return new Rect2d(MathUtil.Min(x, MinX), MathUtil.Min(y, MinY), MathUtil.Max(x, MaxX), MathUtil.Max(y, MaxY));
    }

    /// <summary>
    /// Returns the intersection of both rectangles or <see cref="Empty"/> if they are disjoint.
    /// </summary>
    [HotPath]
    public Rect2d Intersect(Rect2d other)
    {
        double minX = MathUtil.Max(MinX, other.MinX);
        double minY = MathUtil.Max(MinY, other.MinY);
        double maxX = MathUtil.Min(MaxX, other.MaxX);
        double maxY = MathUtil.Min(MaxY, other.MaxY);
        // Rectangles that only touch produce a zero-area result rather than Empty, because the
        // comparison is strict.
        if (minX > maxX || minY > maxY)
        {
            // Empty is all zeros, the degenerate rectangle at the origin.
            return Empty;
        }
        return new Rect2d(minX, minY, maxX, maxY);
    }

    /// <summary>
    /// 
    /// </summary>
    [HotPath]
    public override string ToString()
    {
        // Fields are written in the order MinX, MinY, MaxX, MaxY, not in declaration order.
        return TextBuilder.CreateWriter("[#,#|#,#]")
            .Arg(MinX, NumberStyle.Default)
            .Arg(MinY, NumberStyle.Default)
            .Arg(MaxX, NumberStyle.Default)
            .Arg(MaxY, NumberStyle.Default);
    }

    /// <summary>
    /// 
    /// </summary>
    internal Rect2d(double minX, double minY, double maxX, double maxY)
    {
        // No ordering is enforced here; callers that need min <= max should use FromCorners or
        // FromOriginAndSize.
        MinX = minX;
        MinY = minY;
        MaxX = maxX;
        MaxY = maxY;
    }

    /// <summary>
    /// 
    /// </summary>
    public static readonly IDeserializer<Rect2d> Serializer = new Rect2dSerializer();

    /// <summary>
    /// 
    /// </summary>
    public static readonly Rect2d Empty = default(Rect2d);

    /// <summary>
    /// 
    /// </summary>
    public static readonly Rect2d Inverted = new Rect2d(double.MaxValue, double.MaxValue, -double.MaxValue, -double.MaxValue);

    /// <summary>
    /// 
    /// </summary>
    public static readonly Rect2d Unbounded = new Rect2d(-double.MaxValue, -double.MaxValue, double.MaxValue, double.MaxValue);
}

/// <summary>
/// Reads and writes <see cref="Rect2d"/> values.
/// </summary>
internal sealed class Rect2dSerializer : SerializerBase<Rect2d>
{
    public override Rect2d ReadValue(BinaryStream2 stream)
    {
        // The read order must match WriteValue: MinX, MinY, MaxX, MaxY.
        double minX = stream.ReadDouble();
        double minY = stream.ReadDouble();
        double maxX = stream.ReadDouble();
        double maxY = stream.ReadDouble();
        return new Rect2d(minX, minY, maxX, maxY);
    }

    public override void WriteValue(BinaryStream2 stream, Rect2d value)
    {
        // Four doubles, 32 bytes per rectangle, in the same order that ReadValue expects.
        stream.WriteDouble(value.MinX);
        stream.WriteDouble(value.MinY);
        stream.WriteDouble(value.MaxX);
        stream.WriteDouble(value.MaxY);
    }
}
