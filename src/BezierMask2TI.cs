/*
 * Holds abstract tables that keep per-index linked chains, signed levels and lazily allocated
 * marks, and a Boundaries struct that Alphabet.Root builds for index 0. ShapeWriter converts each
 * inserted sample level into a new color buffer for an inner sink. ResolutionUtil composes,
 * inverts and applies eight axis-aligned transforms through a 64-entry table and per-case
 * coordinate formulas. PartitionUtil triangulates a point set by growing a hull outward from a
 * seed triangle, then flipping edges that fail an in-circle test.
 */
using System;

[Tag]
[Flag]
[Inline]
internal partial struct Boundaries<T0> where T0 : struct
{
    public readonly T0 Value;

    internal readonly int Width;

    private readonly int Cost;

    internal readonly int Position;

    internal readonly Alphabet<T0> Owner;

    /// <summary>
    /// True only for a value built with an owner at position 0, as Alphabet.Root builds it.
    /// </summary>
    public bool IsRoot => Owner != null && Position == 0;

    /// <summary>
    /// Stores ymin as Position, x as Width and y as Cost. Alphabet.Root passes 0, Radix and
    /// Cost(0), so its result reports IsRoot.
    /// </summary>
    internal Boundaries(T0 value, int ymin, int x, int y, Alphabet<T0> owner)
    {
        Position = ymin;
        Width = x;
        Cost = y;
        Owner = owner;
        Value = value;
    }
}

/// <summary>
/// Per-index state lives in parallel arrays that subclasses allocate; the constructor sets only
/// Radix, LastIndex, ShiftBits and Mask. Heads, Next and Levels must be filled before Depth or Cost
/// is called.
/// </summary>
internal abstract class CodeTable
{
    protected readonly int ShiftBits;

    protected int Capacity;

    protected int Total;

    protected int LastIndex;

    protected internal int[] Next;

    protected int Pending;

    protected internal int[] Links;

    protected int Limit;

    protected sbyte[] Levels;

    protected readonly int Mask;

    protected internal int[] Index;

    protected internal int[] Heads;

    protected internal int[] Order;

    protected bool[] Marked;

    internal readonly int Radix;

    public int Count => Total;

    protected CodeTable(int radix)
    {
        Radix = radix;
        LastIndex = -1;
        ShiftBits = MathUtil.Log2((long)radix);
        // Radix 4 gives 15 and radix 16 gives 255. The product is int arithmetic, so a radix above
        // 46340 overflows it.
        Mask = radix * radix - 1;
    }

    [HotPath]
    protected int Depth(int index)
    {
        var count = 0;
        var node = Heads[index];
        while (node >= 0)
        {
            count++;
            node = Next[node];
        }
        return count;
    }

    [HotPath]
    protected bool IsMarked(int index)
    {
        // Reports false for every index while Marked has not been allocated.
        return Marked != null && Marked[index];
    }

    /// <summary>
    /// Allocates Marked at Capacity entries on the first true value. Clearing a mark before then is
    /// a no-op, so IsMarked keeps returning false. Capacity is read only at that moment, so a later
    /// change to it does not resize the array.
    /// </summary>
    protected void SetMarked(int index, bool value)
    {
        if (Marked == null)
        {
            if (!value)
                return;
            Marked = new bool[Capacity];
        }
        Marked[index] = value;
    }

    [HotPath]
    protected int Cost(int index)
    {
        // Negative levels count as zero before the chain length is added. Level -3 with a chain of
        // 2 gives 2, and level 4 with the same chain gives 6.
        return MathUtil.Max(0, Levels[index]) + Depth(index);
    }
}

internal abstract class Alphabet<T> : CodeTable where T : struct
{
    protected T DefaultValue;

    protected internal T[] Values;

    /// <summary>
    /// Needs Values, Levels, Heads and Next in place, since Cost(0) walks the chain at index 0.
    /// </summary>
    public Boundaries<T> Root => new Boundaries<T>(Values[0], 0, Radix, Cost(0), this);

    protected Alphabet(int size, T nilValue) : base(size)
    {
        DefaultValue = nilValue;
    }

    protected internal abstract Boundaries<T> GetChild(Boundaries<T> cell, int child);
}

/// <summary>
/// When callers omit bias it defaults to double.MaxValue. The second overload also reports an Edge
/// and a center through out parameters.
/// </summary>
internal abstract class Coder<T0, T1> : Alphabet<T0> where T0 : struct where T1 : struct
{
    [HotPath]
    public abstract double Cost(int index, T1 value, double bias = double.MaxValue);

    [HotPath]
    public abstract double Cost(int index, T1 value, out Edge edge, out Vector3 center, double bias = double.MaxValue);

    protected Coder(int size, T0 nilValue) : base(size, nilValue)
    {
    }
}

internal abstract class BufferedCoder<T0, T1, T2> : Coder<T0, T1> where T0 : struct where T1 : struct where T2 : struct
{
    /// <summary>
    /// Left for subclasses to allocate.
    /// </summary>
    protected internal T2[] Buffer;

    protected BufferedCoder(int size, T0 nilValue) : base(size, nilValue)
    {
    }
}

internal sealed class ShapeWriter : IItemSink<SampleLevel>
{
    private readonly IItemSink<ColorBuffer> buffers;

    public int Capacity => buffers.Capacity;

    /// <summary>
    /// The new buffer goes into the inner sink before the level's region is copied into it and it
    /// is marked dirty. The sink therefore holds the same object that later receives the contents.
    /// </summary>
    public void Insert(SampleLevel level, int index)
    {
        ColorBuffer buffer = ColorBuffer.Create(level.Width, level.Height);
        buffers.Insert(buffer, index);
        level.CopyRegion(buffer, PlanTier.None);
        buffer.MarkDirty();
    }
}

internal static partial class ResolutionUtil
{
    /// <summary>
    /// The first access runs CreateRegistry through the singleton holder, and later reads return
    /// the instance it built.
    /// </summary>
    public static IBinder<ErrorCode> Registry => registryHolder.GetInstance();

    static readonly SingletonBase<IBinder<ErrorCode>> registryHolder = new FactorySingleton<IBinder<ErrorCode>>(new FactoryMethod<IBinder<ErrorCode>>(CreateRegistry));

    /// <summary>
    /// Eight rows of eight, where entry a*8+b holds Compose(a, b), so each code needs an integer
    /// value from 0 to 7. Every row lists each code exactly once, so Solve and Invert find exactly
    /// one answer for any valid first argument.
    /// </summary>
    static readonly ErrorCode[] compositionTable = new ErrorCode[]
    {
        ErrorCode.None, ErrorCode.Rotate, ErrorCode.RotateInv, ErrorCode.Center,
        ErrorCode.Vertical, ErrorCode.Horizontal, ErrorCode.Diagonal, ErrorCode.DiagonalInv,
        ErrorCode.Rotate, ErrorCode.Center, ErrorCode.None, ErrorCode.RotateInv,
        ErrorCode.DiagonalInv, ErrorCode.Diagonal, ErrorCode.Vertical, ErrorCode.Horizontal,
        ErrorCode.RotateInv, ErrorCode.None, ErrorCode.Center, ErrorCode.Rotate,
        ErrorCode.Diagonal, ErrorCode.DiagonalInv, ErrorCode.Horizontal, ErrorCode.Vertical,
        ErrorCode.Center, ErrorCode.RotateInv, ErrorCode.Rotate, ErrorCode.None,
        ErrorCode.Horizontal, ErrorCode.Vertical, ErrorCode.DiagonalInv, ErrorCode.Diagonal,
        ErrorCode.Vertical, ErrorCode.Diagonal, ErrorCode.DiagonalInv, ErrorCode.Horizontal,
        ErrorCode.None, ErrorCode.Center, ErrorCode.Rotate, ErrorCode.RotateInv,
        ErrorCode.Horizontal, ErrorCode.DiagonalInv, ErrorCode.Diagonal, ErrorCode.Vertical,
        ErrorCode.Center, ErrorCode.None, ErrorCode.RotateInv, ErrorCode.Rotate,
        ErrorCode.Diagonal, ErrorCode.Horizontal, ErrorCode.Vertical, ErrorCode.DiagonalInv,
        ErrorCode.RotateInv, ErrorCode.Rotate, ErrorCode.None, ErrorCode.Center,
        ErrorCode.DiagonalInv, ErrorCode.Vertical, ErrorCode.Horizontal, ErrorCode.Diagonal,
        ErrorCode.Rotate, ErrorCode.RotateInv, ErrorCode.Center, ErrorCode.None
    };

    /// <summary>
    /// Registers eight names with None as the default value, then builds the binder.
    /// </summary>
    private static IBinder<ErrorCode> CreateRegistry()
    {
        IBuilder<ErrorCode> pb = EnumFactory<ErrorCode>.Create("Tinman.Transform", TerrainCacheConfig.Instance, null, null, false);
        pb.AddDefault("None", ErrorCode.None, null);
        pb.Add("Center", ErrorCode.Center, null);
        pb.Add("Vertical", ErrorCode.Vertical, null);
        pb.Add("Horizontal", ErrorCode.Horizontal, null);
        pb.Add("Rotate", ErrorCode.Rotate, null);
        pb.Add("RotateInv", ErrorCode.RotateInv, null);
        pb.Add("Diagonal", ErrorCode.Diagonal, null);
        pb.Add("DiagonalInv", ErrorCode.DiagonalInv, null);
        return pb.Build(false, false);
    }

    [HotPath]
    public static ErrorCode Compose(ErrorCode a, ErrorCode b)
    {
        return compositionTable[((int)a << 3) | (int)b];
    }

    [HotPath]
    public static int Classify(double sdx, double rdx, double sdy, double rdy)
    {
        if (sdx < 0)
        {
            if (rdx != 0 || sdy != 0 || rdy == 0)
                return -1;
            return rdy < 0 ? 3 : 5;
        }
        else if (sdx > 0)
        {
            if (rdx != 0 || sdy != 0 || rdy == 0)
                return -1;
            return rdy < 0 ? 4 : 0;
        }
        else if (sdy < 0)
        {
            if (rdx == 0 || sdy >= 0 || rdy != 0)
                return -1;
            return rdx < 0 ? 7 : 2;
        }
        else if (sdy > 0)
        {
            if (rdx == 0 || sdy <= 0 || rdy != 0)
                return -1;
            return rdx < 0 ? 1 : 6;
        }
        return -1;
    }

    [HotPath]
    public static ErrorCode Invert(ErrorCode a)
    {
        return Solve(a, ErrorCode.None);
    }

    [HotPath]
    public static ErrorCode Solve(ErrorCode a, ErrorCode b)
    {
        for (var result = ErrorCode.None; result <= ErrorCode.DiagonalInv; result++)
            if (Compose(a, result) == b)
                return result;
        TinmanException.Report("Transforms.SolveRight", null);
        return ErrorCode.None;
    }

    [HotPath]
    public static Matrix4 ToMatrix(ErrorCode transform)
    {
        switch (transform)
        {
            case ErrorCode.None:
                return Matrix4.Identity;
            case ErrorCode.Rotate:
                return new Matrix4(0, -1, 1, 0);
            case ErrorCode.RotateInv:
                return new Matrix4(0, 1, -1, 0);
            case ErrorCode.Center:
                return new Matrix4(-1, 0, 0, -1);
            case ErrorCode.Vertical:
                return new Matrix4(1, 0, 0, -1);
            case ErrorCode.Horizontal:
                return new Matrix4(-1, 0, 0, 1);
            case ErrorCode.Diagonal:
                return new Matrix4(0, 1, 1, 0);
            case ErrorCode.DiagonalInv:
                return new Matrix4(0, -1, -1, 0);
        }
        TinmanException.ReportUnknownItem("Transforms.ToMat2F", "Transform", (int)transform);
        return new Matrix4();
    }

    [HotPath]
    public static AffineMatrix ToTransform(ErrorCode transform, Vector2f diagAt = default)
    {
        var translation = AffineMatrix.Translate(diagAt);
        return translation.Transform(MatrixCodec.ToTransform2d(ToMatrix(transform)).Transform(AffineMatrix.Translate(diagAt.Negate())));
    }

    [HotPath]
    public static Size2 TransformPoint(int x, int y, ErrorCode transform, int cx = 0, int cy = 0)
    {
        x -= cx;
        y -= cy;
        int ix, iy;
        switch (transform)
        {
            case ErrorCode.None: ix = x; iy = y; break;
            case ErrorCode.Rotate: ix = -y; iy = x; break;
            case ErrorCode.RotateInv: ix = y; iy = -x; break;
            case ErrorCode.Center: ix = -x; iy = -y; break;
            case ErrorCode.Vertical: ix = x; iy = -y; break;
            case ErrorCode.Horizontal: ix = -x; iy = y; break;
            case ErrorCode.Diagonal: ix = y; iy = x; break;
            case ErrorCode.DiagonalInv: ix = -y; iy = -x; break;
            default:
                TinmanException.ReportUnknownItem("Transforms.TransformPointI", "Transform", (int)transform);
                return new Size2();
        }
        return new Size2(ix + cx, iy + cy);
    }

    [HotPath]
    public static LongVector2 TransformPoint(long x, long y, ErrorCode transform, long cx = 0, long cy = 0)
    {
        x -= cx;
        y -= cy;
        long ix, iy;
        switch (transform)
        {
            case ErrorCode.None: ix = x; iy = y; break;
            case ErrorCode.Rotate: ix = -y; iy = x; break;
            case ErrorCode.RotateInv: ix = y; iy = -x; break;
            case ErrorCode.Center: ix = -x; iy = -y; break;
            case ErrorCode.Vertical: ix = x; iy = -y; break;
            case ErrorCode.Horizontal: ix = -x; iy = y; break;
            case ErrorCode.Diagonal: ix = y; iy = x; break;
            case ErrorCode.DiagonalInv: ix = -y; iy = -x; break;
            default:
                TinmanException.ReportUnknownItem("Transforms.TransformPointL", "Transform", (int)transform);
                return new LongVector2();
        }
        return new LongVector2(ix + cx, iy + cy);
    }

    [HotPath]
    public static Size2 TransformRect(int x, int y, ErrorCode transform, int width, int height)
    {
        --width;
        --height;
        int ix, iy;
        switch (transform)
        {
            case ErrorCode.None: ix = x; iy = y; break;
            case ErrorCode.Rotate: ix = height - y; iy = x; break;
            case ErrorCode.RotateInv: ix = y; iy = width - x; break;
            case ErrorCode.Center: ix = width - x; iy = height - y; break;
            case ErrorCode.Vertical: ix = x; iy = height - y; break;
            case ErrorCode.Horizontal: ix = width - x; iy = y; break;
            case ErrorCode.Diagonal: ix = y; iy = x; break;
            case ErrorCode.DiagonalInv: ix = height - y; iy = width - x; break;
            default:
                TinmanException.ReportUnknownItem("Transforms.TransformRectI", "Transform", (int)transform);
                return new Size2();
        }
        return new Size2(ix, iy);
    }

    [HotPath]
    public static bool SwapsAxes(ErrorCode transform)
    {
        switch (transform)
        {
            case ErrorCode.None:
            case ErrorCode.Center:
            case ErrorCode.Vertical:
            case ErrorCode.Horizontal:
                return false;
            case ErrorCode.Rotate:
            case ErrorCode.RotateInv:
            case ErrorCode.Diagonal:
            case ErrorCode.DiagonalInv:
                return true;
        }
        TinmanException.ReportUnknownItem("Transforms.WillSwapAxes", "Transform", (int)transform);
        return false;
    }
}

internal static class PartitionUtil
{
    /// <summary>
    /// Returns triangles as Edge triples of point indices; fewer than three points returns the
    /// shared empty array. Each point is joined to the visible edges of the current hull, and the
    /// new edges are flipped until they pass InCircle.
    /// </summary>
    public static Edge[] Triangulate(Point2[] points)
    {
        int[] idsLast;
        int t, vert_count = points.Length;
        const int EMPTY = -1;
        var tris = EmptyTris;
        if (vert_count < 3)
            return tris;
        // Sizes the buffers for at most 2n-5 triangles. Three points give 1 triangle and 3 slots
        // in each array.
        var trisEstimate = 2 * vert_count - 5;
        var triangles = new int[trisEstimate * 3];
        var trianglesNeighs = new int[trisEstimate * 3];
        // Ten points give four buckets.
        int hashSize = MathUtil.Ceiling(MathUtil.Sqrt((float)vert_count));
        var hash = new int[hashSize];
        var hullPrev = new int[vert_count];
        var hullNext = new int[vert_count];
        var hullTri = new int[vert_count];
        var ids = new int[vert_count];
        Point2 point;
        Rect2d bbox = Rect2d.Inverted;
        for (int vert_cur = 0; vert_cur < vert_count; vert_cur++)
        {
            // ids starts as the identity order, so the sort below can reorder indices alongside
            // their distances.
            bbox = bbox.Expand(points[vert_cur]);
            ids[vert_cur] = vert_cur;
        }
        // Pick a seed point close to the center
        var center = bbox.Center;
        double minDist = double.MaxValue;
        int ii0 = EMPTY;
        for (int vert_cur = 0; vert_cur < vert_count; vert_cur++)
        {
            point = center.Subtract(points[vert_cur]);
            var dist = point.LengthSquared;
            if (dist < minDist)
            {
                minDist = dist;
                ii0 = vert_cur;
            }
        }
        if (ii0 < 0)
            return tris;

        // Find the point closest to the seed
        minDist = double.MaxValue;
        var ii1 = EMPTY;
        for (int vert_cur = 0; vert_cur < vert_count; vert_cur++)
        {
            if (vert_cur == ii0)
                continue;
            point = points[ii0].Subtract(points[vert_cur]);
            var dist = point.LengthSquared;
            // A point sitting exactly on the seed has distance zero and is never chosen as the
            // second seed.
            if (dist < minDist && dist > 0)
            {
                minDist = dist;
                ii1 = vert_cur;
            }
        }
        if (ii1 < 0)
            return tris;

        // Find the third point which forms the smallest circumcircle with the first two
        minDist = double.MaxValue;
        int ii2 = EMPTY;
        for (int vert_cur = 0; vert_cur < vert_count; vert_cur++)
        {
            if (vert_cur == ii0 ||
                vert_cur == ii1)
                continue;
            // For collinear points the cross product in Circumcenter is zero. The division then
            // gives non-finite components, whose squared length never compares below minDist. If
            // every candidate is collinear, ii2 stays -1 and no triangles are returned.
            point = Circumcenter(points[ii0], points[ii1], points[vert_cur]);
            var dist = point.LengthSquared;
            if (dist < minDist)
            {
                minDist = dist;
                ii2 = vert_cur;
            }
        }
        if (ii2 < 0)
            return tris;

        // Give the seed triangle a consistent orientation
        if (GeometryUtil.Orient(points[ii0], points[ii1], points[ii2]) > 0)
        {
            var swap = ii1;
            ii1 = ii2;
            ii2 = swap;
        }

        // Sort the points by distance from the seed triangle circumcenter
        center = Circumcenter(points[ii0], points[ii1], points[ii2]).Add(points[ii0]);
        var centDist = new double[vert_count];
        for (int ix = 0; ix < vert_count; ix++)
        {
            centDist[ix] = center.Subtract(points[ix]).LengthSquared;
        }
        // Points are processed nearest the circumcenter first, which keeps each new point outside
        // the hull built so far.
        ArrayUtil2<double>.Sort(centDist, ids, ArrayUtil.CompareDoubles);

        // Set up the seed triangle as the starting point
        var add_point = ii0;
        triangles[0] = ii0;
        hash[AngleBucket(points[ii0], hashSize)] = ii0;
        hullPrev[ii1] = ii0;
        hullNext[ii2] = ii0;
        hullTri[ii0] = 0;
        triangles[1] = ii1;
        hash[AngleBucket(points[ii1], hashSize)] = ii1;
        hullPrev[ii2] = ii1;
        hullNext[ii0] = ii1;
        hullTri[ii1] = 1;
        triangles[2] = ii2;
        hash[AngleBucket(points[ii2], hashSize)] = ii2;
        hullPrev[ii0] = ii2;
        hullNext[ii1] = ii2;
        hullTri[ii2] = 2;
        // -1 in trianglesNeighs marks a half-edge with no twin, meaning it lies on the hull.
        trianglesNeighs[0] = trianglesNeighs[1] = trianglesNeighs[2] = EMPTY;
        t = 3;
        // Shared edge stack for FlipTriangles. Pushes beyond its 512 entries are dropped, so those
        // edges are not re-checked.
        Point2 idpoint = Point2.Zero; idsLast = new int[512];
        for (int ix = 0; ix < ids.Length; ix++)
        {
            int id = ids[ix];
            point = points[id];

            // Skip near-duplicate points
            if (ix > 0 && MathUtil.Abs(point.X - idpoint.X) <= 1e-15 && MathUtil.Abs(point.Y - idpoint.Y) <= 1e-15)
                continue;
            idpoint = point;

            // Skip seed triangle points
            if (id == ii0 || id == ii1 || id == ii2)
                continue;

            var closer_face = 0;
            int start = AngleBucket(point, hashSize);
            // Scans buckets from the point's own bucket, wrapping around. It stops at a vertex
            // still on the hull, because removed vertices have hullNext pointing to themselves.
            for (int iy = 0; iy < hashSize; iy++)
            {
                closer_face = hash[(start + iy) % hashSize];
                if (closer_face != EMPTY && closer_face != hullNext[closer_face])
                    break;
            }

            // Search the closest face to the new point
            closer_face = hullPrev[closer_face];
            int e = closer_face;
            int q = hullNext[e];
            while (GeometryUtil.Orient(point, points[q], points[e]) > 0)
            {
                e = q;
                if (e == closer_face)
                {
                    e = EMPTY;
                    break;
                }
                q = hullNext[e];
            }
            if (e == EMPTY)
                continue; // Likely a near-duplicate point

            // Add the first triangle from the point
            triangles[t] = e;
            trianglesNeighs[t] = EMPTY;
            triangles[++t] = id;
            trianglesNeighs[t] = EMPTY;
            triangles[++t] = hullNext[e];
            if ((trianglesNeighs[t] = hullTri[e]) >= 0)
                trianglesNeighs[hullTri[e]] = t;
            hullTri[id] = FlipTriangles(t, points, trianglesNeighs, add_point, hullTri, hullPrev, triangles, idsLast);
            hullTri[e] = t++ - 2;

            // Walk forward through the hull, adding more triangles and flipping
            // recursively
            q = hullNext[e];
            var next = hullNext[q];
            while (GeometryUtil.Orient(point, points[q], points[next]) > 0)
            {
                triangles[t] = q;
                if ((trianglesNeighs[t] = hullTri[id]) >= 0)
                {
                    trianglesNeighs[hullTri[id]] = t;
                }
                triangles[++t] = id;
                trianglesNeighs[t] = EMPTY;
                triangles[++t] = next;
                if ((trianglesNeighs[t] = hullTri[q]) >= 0)
                {
                    trianglesNeighs[hullTri[q]] = t;
                }
                hullTri[id] = FlipTriangles(t++, points, trianglesNeighs, add_point, hullTri, hullPrev, triangles, idsLast);
                hullNext[q] = q;
                q = next;
                next = hullNext[q];
            }

            // Walk backward from the other side, adding more triangles and flipping
            if (e == closer_face)
            {
                next = hullPrev[e];
                while (GeometryUtil.Orient(point, points[next], points[e]) > 0)
                {
                    triangles[t] = next;
                    trianglesNeighs[t] = EMPTY;
                    triangles[++t] = id;
                    if ((trianglesNeighs[t] = hullTri[e]) >= 0)
                    {
                        trianglesNeighs[hullTri[e]] = t;
                    }
                    triangles[++t] = e;
                    if ((trianglesNeighs[t] = hullTri[next]) >= 0)
                    {
                        trianglesNeighs[hullTri[next]] = t;
                    }
                    FlipTriangles(t, points, trianglesNeighs, add_point, hullTri, hullPrev, triangles, idsLast);
                    hullTri[next] = t++ - 2;
                    hullNext[e] = e;
                    e = next;
                    next = hullPrev[e];
                }
            }

            // Update the hull indices
            hullNext[id] = q;
            hullPrev[q] = id;
            hullNext[e] = id;
            hash[AngleBucket(point, hashSize)] = id;
            hullPrev[id] = e;
            add_point = e;
            hash[AngleBucket(points[e], hashSize)] = e;
        }

        // t equals three times the number of triangles built.
        return FromIndices(triangles, t);
    }

    [HotPath]
    internal static int AngleBucket(Point2 point, int n)
    {
        double angle;
        if (point.Y < point.X)
        {
            if (point.Y > -point.X)
            {
                angle = 8 + point.Y / point.X;
            }
            else
            {
                angle = 6 - point.X / point.Y;
            }
        }
        else
        {
            if (point.Y > -point.X)
            {
                angle = 2 - point.X / point.Y;
            }
            else
            {
                angle = 4 + point.Y / point.X;
            }
        }
        // angle runs counter-clockwise from about 0 to 8: (1,0) gives 8, (0,1) gives 2, (-1,0) gives
        // 4, (0,-1) gives 6. Values of 8 or more wrap through % n, so (1,0) lands in bucket 0.
        return MathUtil.Max(0, (int)(angle / 8 * n)) % n;
    }

    [HotPath]
    static Point2 Circumcenter(Point2 a, Point2 b, Point2 c)
    {
        var ab = b.Subtract(a);
        var abLength = ab.LengthSquared;
        var ac = c.Subtract(a);
        var acLength = ac.LengthSquared;
        return new Point2(ac.Y * abLength - ab.Y * acLength, ab.X * acLength - ac.X * abLength).Divide(ab.Cross(ac) * 2d);
    }

    [HotPath]
    private static int CompareQuadEdges(Edge a, Edge b)
    {
        int cmp;
        if ((cmp = ArrayUtil.Compare(a.A, b.A)) != 0)
            return cmp;
        if ((cmp = ArrayUtil.Compare(a.B, b.B)) != 0)
            return cmp;
        if ((cmp = ArrayUtil.Compare(a.C, b.C)) != 0)
            return cmp;
        return 0;
    }

    /// <summary>
    /// Checks half-edge a against its twin and flips the shared edge when the opposite point lies
    /// inside the circle. It repeats for edges pushed on edgeStack until the stack is empty. The
    /// return value is the previous half-edge of the last triangle examined, which callers store as
    /// a hull edge.
    /// </summary>
    static int FlipTriangles(int a, [ArrayParam] Point2[] points, [ArrayParam] int[] halfedges, int hullStart, [ArrayParam] int[] hullTri, [ArrayParam] int[] hullPrev, [ArrayParam] int[] triangles, int[] edgeStack)
    {
        int i = 0;
        int ar;
        while (true)
        {
            int b;
            var a0 = a - a % 3;
            // Half-edges of a triangle fill three consecutive slots. For a = 7, a0 is 6, ar is 6
            // and the next edge is 8.
            ar = a0 + (a + 2) % 3;
            if ((b = halfedges[a]) == -1)
            {
                if (i == 0)
                    break;
                a = edgeStack[--i];
                continue;
            }
            var b0 = b - b % 3;
            var bl = b0 + (b + 2) % 3;
            // p0 is opposite a in its own triangle, pr and pl are a's endpoints, and p1 is
            // opposite the twin in the neighboring triangle.
            var p0 = triangles[ar];
            var pr = triangles[a];
            var pl = triangles[a0 + (a + 1) % 3];
            var p1 = triangles[bl];
            if (InCircle(points[p1], points[p0], points[pr], points[pl]))
            {
                // Flips the shared diagonal so the two triangles use p0 and p1 as the new
                // endpoints. The half-edge links are then rewired to match.
                triangles[a] = p1;
                triangles[b] = p0;
                var hbl = halfedges[bl];
                // When bl was a hull edge, its slot now belongs to a. The hull is walked backward
                // from hullStart to find the vertex whose hullTri pointed at bl and repoint it to
                // a.
                if (hbl == -1)
                {
                    var e = hullStart;
                    do
                    {
                        if (hullTri[e] == bl)
                        {
                            hullTri[e] = a;
                            break;
                        }
                        e = hullPrev[e];
                    } while (e != hullStart);
                }
                if ((halfedges[a] = hbl) >= 0)
                    halfedges[hbl] = a;
                if ((halfedges[b] = halfedges[ar]) >= 0)
                    halfedges[halfedges[ar]] = b;
                if ((halfedges[ar] = bl) >= 0)
                    halfedges[bl] = ar;
                // Queues the other outer edge of the flipped pair for re-checking, dropping it if
                // the stack is full.
                if (i < edgeStack.Length)
                    edgeStack[i++] = b0 + (b + 1) % 3;
                continue;
            }
            if (i == 0)
                break;
            a = edgeStack[--i];
        }
        return ar;
    }

    [HotPath]
    private static bool InCircle(Point2 p, Point2 a, Point2 b, Point2 c)
    {
        var da = a.Subtract(p);
        var db = b.Subtract(p);
        var dc = c.Subtract(p);
        var ap = da.LengthSquared;
        var bp = db.LengthSquared;
        var cp = dc.LengthSquared;
        return da.X * (db.Y * cp - dc.Y * bp) - da.Y * (db.X * cp - dc.X * bp) + ap * (db.X * dc.Y - dc.X * db.Y) < 0d;
    }

    [HotPath]
    internal static Edge[] FromIndices([ArrayParam] int[] array, int count)
    {
        Edge[] edges = new Edge[count / 3];
        for (int index = 0; index < edges.Length; index++)
        {
            Edge tri = new Edge(array[index * 3], array[index * 3 + 1], array[index * 3 + 2]);
            // Rotates each triple so its smallest index comes first while keeping the cyclic
            // order. Example: (5, 2, 9) becomes (2, 9, 5).
            if (tri.B < tri.A && tri.B < tri.C)
                tri = new Edge(tri.B, tri.C, tri.A);
            else if (tri.C < tri.A && tri.C < tri.B)
                tri = new Edge(tri.C, tri.A, tri.B);
            edges[index] = tri;
        }
        // Sorting makes the output order independent of the order in which triangles were built.
        ArrayUtil2<Edge>.Sort(edges, new Comparison2<Edge>(CompareQuadEdges));
        return edges;
    }

    /// <summary>
    /// A single shared instance, returned for every input that yields no triangles.
    /// </summary>
    private static readonly Edge[] EmptyTris = new Edge[0];
}
