/*
 * Turns a line given in source (x, y) coordinates into straight pieces between integer cube-face
 * or plane points. Trace skips stretches where source.Apply yields NaN, and AddSegment maps both
 * ends and the midpoint through ToCubePoint, bisecting until a piece stays on one face and bends
 * no more than the tolerance. SearchFromStart and SearchFromEnd binary-search the point where a
 * piece leaves a face or the valid region. Each accepted piece appends its face to lineFaces and
 * two vertex indices to lineIndices, with AddVertex sharing vertices through vertexIndices, while
 * setting Tolerance, Center or EndPoint marks the builder dirty so the next read of Lines reruns
 * Rebuild.
 */
using System;

sealed partial class GridLineBuilder {
    private IDictionaryBase<long, int> vertexIndices;
    private IIndexedList<Orientation> lineFaces;
    private IIndexedList<GridLine> lines;
    private IIndexedList<int> lineIndices;
    private IIndexedList<BlockLoadJob<int, double, bool>> segments;
    private IIndexedList<Point2> vertices;
    private bool dirty;
    private double tolerance;
    private Point2 center;
    private IReadOnlyList<GridLine> result;
    private readonly bool isCubemap;
    private readonly bool wrapX;
    private readonly bool wrapY;
    private readonly int cubeScale;
    private readonly double scaleX;
    private readonly double scaleY;
    private readonly int extent;
    private Point2 origin;
    private readonly ITransformPair source;
    private Point2 startPoint;
    private Point2 endPoint;
    private readonly Matrix3 matrix;
    /// <summary>
    /// ToCubePoint returns this when the source gives NaN; later checks spot it through X &lt; 0 or
    /// IsOnFace(..., None).
    /// </summary>
    private static readonly Edge Invalid = new Edge(-1, -1, -1);

    /// <summary>
    /// Assigning the current value leaves dirty untouched, so it does not force a rebuild.
    /// </summary>
    public double Tolerance {
        set {
            if (value == tolerance) {
                return;
            }
            tolerance = value;
            dirty = true;
        }
    }

    public Point2 Center {
        get {
            return center;
        }
        set {
            if (ProjectionMath.TransformPoint(value, source.LeftBound, source.RightBound).Equals(center)) {
                return;
            }
            center = value;
            dirty = true;
        }
    }

    /// <summary>
    /// dirty is cleared only after Rebuild returns, so if Rebuild throws, the next read tries
    /// again.
    /// </summary>
    public IReadOnlyList<GridLine> Lines {
        get {
            if (dirty) {
                Rebuild();
                dirty = false;
            }
            return result;
        }
    }

    public ITransformPair Source {
        get {
            return source;
        }
    }

    public Point2 StartPoint {
        set {
            startPoint = value;
        }
    }

    public Point2 EndPoint {
        get {
            return endPoint;
        }
        set {
            if (ProjectionMath.TransformPoint(value, source.LeftBound, source.RightBound).Equals(endPoint)) {
                return;
            }
            endPoint = value;
            dirty = true;
        }
    }

    /// <summary>
    /// cubeScale is the integer quotient of 2^30 by the face extent, which is assigned inside that
    /// expression: an extent of 1024 gives 1048576. Plane sources use separate floating scales per
    /// axis, and wrapping is never enabled for cubemaps.
    /// </summary>
    public GridLineBuilder(ITransformPair transform, Matrix3 matrix) {
        source = transform;
        this.matrix = matrix;
        isCubemap = transform.Right.Shape == SwitchState.On;
        wrapX = !isCubemap && transform.UpperBound.IsPeriodic;
        wrapY = !isCubemap && transform.LowerBound.IsPeriodic;
        dirty = true;
        tolerance = 1d;
        cubeScale = 1073741824 / (extent = transform.Right.Extent);
        scaleX = 1.073741824e+09 / transform.Right.X;
        scaleY = 1.073741824e+09 / transform.Right.Y;
        origin = Point2.Zero;
        startPoint = new Point2(1d, 1d);
        center = Point2.Zero;
        endPoint = new Point2(transform.Left.X, transform.Left.Y);
    }

    /// <summary>
    /// Face None tests for the Invalid marker (any negative coordinate); the other faces test
    /// whether the matching coordinate lies on 0 or on the 2^30 upper bound.
    /// </summary>
    private static bool IsOnFace(Edge point, Orientation face) {
        switch (face) {
        case Orientation.None:
            return point.X < 0 || point.Y < 0 || point.Z < 0;
        case Orientation.PositiveX:
            return point.X == 1073741824;
        case Orientation.NegativeX:
            return point.X == 0;
        case Orientation.PositiveY:
            return point.Y == 1073741824;
        case Orientation.NegativeY:
            return point.Y == 0;
        case Orientation.PositiveZ:
            return point.Z == 1073741824;
        case Orientation.NegativeZ:
            return point.Z == 0;
        default:
            TinmanException.ReportUnknownItem("GridLineBuilder.OnFace", "CubemapFace", (int)face);
            return false;
        }
    }

    private void AddSegment(double x0, double y0, double x1, double y1, Edge start, Edge end) {
        double midX = (x0 + x1) / 2d;
        double midY = (y0 + y1) / 2d;
        Edge mid;
        Edge from = start;
        Edge to = end;
        mid = ToCubePoint(midX, midY);
        // On a horizontal piece with horizontal wrapping, a start on the upper X bound is moved to
        // 0 and an end at 0 to the upper bound, with Z set to 0; the vertical case below does the
        // same for Y.
        if (wrapX && y0 == y1) {
            if (from.X == 1073741824) {
                from = new Edge(0, from.Y, 0);
            }
            if (to.X == 0) {
                to = new Edge(1073741824, to.Y, 0);
            }
        }
        if (wrapY && x0 == x1) {
            if (from.Y == 1073741824) {
                from = new Edge(from.X, 0, 0);
            }
            if (to.Y == 0) {
                to = new Edge(to.X, 1073741824, 0);
            }
        }
        // If the midpoint rounds to the same integer point as a valid end, the piece cannot be
        // split any further and is dropped; this also stops the recursion.
        if (from.Equals(mid) && from.X >= 0 || to.Equals(mid) && to.X >= 0) {
            return;
        }
        Orientation firstFace, secondFace;
        Point2 cut;
        Edge cutPoint;
        // For an invalid start, the search returns the first valid point toward the end and only
        // the valid remainder is traced; an invalid end is handled the same way, keeping the part
        // before the last valid point.
        if (IsOnFace(from, Orientation.None)) {
            SearchFromEnd(30, x0, y0, x1, y1, from, to, Orientation.None, out cut, out cutPoint);
            AddSegment(cut.X, cut.Y, x1, y1, cutPoint, to);
            return;
        }
        if (IsOnFace(to, Orientation.None)) {
            SearchFromStart(30, x0, y0, x1, y1, from, to, Orientation.None, out cut, out cutPoint);
            AddSegment(x0, y0, cut.X, cut.Y, from, cutPoint);
            return;
        }
        firstFace = CubemapMath.FaceOfTwoVectors(from, mid, 1073741824);
        secondFace = CubemapMath.FaceOfTwoVectors(mid, to, 1073741824);
        // When the second half does not stay on one face, the search finds the last point still on
        // firstFace, and both sides of that cut are traced again.
        if (firstFace != Orientation.None && secondFace == Orientation.None) {
            SearchFromStart(30, midX, midY, x1, y1, mid, to, firstFace, out cut, out cutPoint);
            AddSegment(x0, y0, cut.X, cut.Y, from, cutPoint);
            AddSegment(cut.X, cut.Y, x1, y1, cutPoint, to);
            return;
        }
        if (firstFace == Orientation.None && secondFace != Orientation.None) {
            SearchFromEnd(30, x0, y0, midX, midY, from, mid, secondFace, out cut, out cutPoint);
            AddSegment(x0, y0, cut.X, cut.Y, from, cutPoint);
            AddSegment(cut.X, cut.Y, x1, y1, cutPoint, to);
            return;
        }
        if (firstFace == secondFace && firstFace != Orientation.None) {
            Size2 first = CubemapMath.IntVectorToFaceCoord(from, firstFace, 1073741824).Position;
            Size2 last = CubemapMath.IntVectorToFaceCoord(to, firstFace, 1073741824).Position;
            Size2 middle = CubemapMath.IntVectorToFaceCoord(mid, firstFace, 1073741824).Position;
            // The cross product of the two face-coordinate offsets from the midpoint is twice the
            // triangle's area; if it is at most tolerance * cubeScale (1048576 with tolerance 1
            // and extent 1024), the piece counts as straight and is stored as one face and two
            // vertex indices.
            if (Math.Abs(GeometryUtil.Cross((double)(first.X - middle.X), (double)(first.Y - middle.Y), (double)(last.X - middle.X), (double)(last.Y - middle.Y))) <= tolerance * cubeScale) {
                lineFaces.Add(firstFace);
                lineIndices.Add(AddVertex(first, firstFace));
                lineIndices.Add(AddVertex(last, firstFace));
                return;
            }
        }
        // Different faces, both halves off any single face, or too much bend: split at the
        // midpoint and handle each half.
        AddSegment(x0, y0, midX, midY, from, mid);
        AddSegment(midX, midY, x1, y1, mid, to);
    }

    private void Trace(double x0, double y0, double x1, double y1, int depth) {
        Edge start = ToCubePoint(x0, y0);
        Edge end = ToCubePoint(x1, y1);
        // With both ends off the source a valid stretch may still lie between them, so the segment
        // is bisected; called with depth 0, this stops once the pieces are 1/64 of the segment.
        if (start.X < 0 && end.X < 0) {
            if (depth > 5) {
                return;
            }
            double midX = (x0 + x1) / 2d;
            double midY = (y0 + y1) / 2d;
            depth++;
            Trace(x0, y0, midX, midY, depth);
            Trace(midX, midY, x1, y1, depth);
            return;
        }
        AddSegment(x0, y0, x1, y1, start, end);
    }

    private void SearchFromStart(int steps, double x0, double y0, double x1, double y1, Edge start, Edge end, Orientation face, out Point2 point, out Edge edge) {
        if (steps == 0) {
            point = new Point2(x0, y0);
            edge = start;
            return;
        }
        double midX = (x0 + x1) / 2d;
        double midY = (y0 + y1) / 2d;
        Edge mid = ToCubePoint(midX, midY);
        if (mid.Equals(start) && start.X >= 0 || mid.Equals(end) && end.X >= 0) {
            point = new Point2(x0, y0);
            edge = start;
            return;
        }
        steps--;
        // With face None the test is inverted, so the search moves toward the end while the
        // midpoint is valid; otherwise it moves while the midpoint is on the face. It returns the
        // start of the final interval, which after 30 halvings is 2^-30 of the original length.
        if (IsOnFace(mid, face) ^ face == Orientation.None) {
            SearchFromStart(steps, midX, midY, x1, y1, mid, end, face, out point, out edge);
            return;
        }
        SearchFromStart(steps, x0, y0, midX, midY, start, mid, face, out point, out edge);
    }

    private void SearchFromEnd(int steps, double x0, double y0, double x1, double y1, Edge start, Edge end, Orientation face, out Point2 point, out Edge edge) {
        if (steps == 0) {
            point = new Point2(x1, y1);
            edge = end;
            return;
        }
        double midX = (x0 + x1) / 2d;
        double midY = (y0 + y1) / 2d;
        Edge mid = ToCubePoint(midX, midY);
        if (mid.Equals(start) && start.X >= 0 || mid.Equals(end) && end.X >= 0) {
            point = new Point2(x1, y1);
            edge = end;
            return;
        }
        steps--;
        // Mirrors SearchFromStart: while the midpoint passes the test it keeps the half nearer the
        // start, and it returns the end of the final interval.
        if (IsOnFace(mid, face) ^ face == Orientation.None) {
            SearchFromEnd(steps, x0, y0, midX, midY, start, mid, face, out point, out edge);
            return;
        }
        SearchFromEnd(steps, midX, midY, x1, y1, mid, end, face, out point, out edge);
    }

    private Edge ToCubePoint(double x, double y) {
        Vector3 v = source.Apply(x, y, 0d);
        Edge point;
        if (v.IsNaN) {
            return Invalid;
        }
        // Adding 0.5 before the int cast rounds non-negative coordinates to the nearest unit;
        // plane sources always get Z = 0.
        if (isCubemap) {
            point = new Edge((int)(v.X * cubeScale + 0.5), (int)(v.Y * cubeScale + 0.5), (int)(v.Z * cubeScale + 0.5));
        } else {
            point = new Edge((int)(v.X * scaleX + 0.5), (int)(v.Y * scaleY + 0.5), 0);
        }
        return point;
    }

    private int AddVertex(Size2 coord, Orientation face) {
        long key = CubemapMath.FaceCoordKey(coord.X, coord.Y, face);
        int index;
        // Vertices are keyed by face and face coordinate, so pieces that meet at a point share one
        // index; a new vertex takes the next list position and is stored divided by cubeScale.
        if ((index = ((IPairCollection<long, int>)vertexIndices).GetValueOrDefault(key, -1)) < 0) {
            vertexIndices.SetValue(key, index = vertices.Length);
            double x = (double)coord.X / (double)cubeScale;
            double y = (double)coord.Y / (double)cubeScale;
            vertices.Add(new Point2(x, y));
        }
        return index;
    }
}
