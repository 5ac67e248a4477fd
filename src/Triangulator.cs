/// <summary>
/// Collects points, directed edges, triangles and per-point attribute channels keyed by style flag,
/// then turns them into one vector shape result. When a surface transformation is set, each point
/// is transformed as it is inserted and its untransformed position is kept alongside. Edges whose
/// ends fall outside the surface are clipped to its boundary by bisection, and edges are subdivided
/// wherever the transformed shape bends beyond a deviation limit. The Build methods first compact
/// the points to the finite, distinct ones the result uses. They then remap edges or faces onto
/// those points, gather attributes through the recorded source indices, and can clear all input
/// afterwards. The scratch collections are shared, and ClearScratch empties them before and after
/// each compaction or remapping step.
/// </summary>
internal sealed class Triangulator
{
    /// <summary>
    /// Matches edges whose start index is negative, which is the (-1, -1) placeholder
    /// RemapEdgesForFlip writes for cancelled edge pairs. One instance is shared by every
    /// triangulator.
    /// </summary>
    [Singleton]
    private static readonly Filter<Size2> RemovedEdgeFilter = new Filter<Size2>(IsRemovedEdge);

    /// <summary>
    /// Largest allowed distance between the transformed midpoint of an edge and the midpoint of its
    /// straight chord. Zero or less turns edge subdivision off. SetSurface sets it and
    /// SetCoordinateSystem resets it.
    /// </summary>
    private double _maxDeviation;
    /// <summary>
    /// Output buffer for RemapEdges and RemapEdgesForFlip. In the flip path, slot positions must
    /// line up with the indices stored in _edgeIndexMap.
    /// </summary>
    private readonly ArrayList<Size2> _edgeScratch;
    /// <summary>
    /// Maps each directed edge seen by RemapEdgesForFlip to its slot in _edgeScratch, so that an
    /// opposite edge arriving later can find that slot and cancel it.
    /// </summary>
    private readonly ConfigHashMap<Size2, int> _edgeIndexMap;
    /// <summary>
    /// Directed edges already emitted, used to drop repeats. The key is the ordered index pair, so
    /// (1,2) and (2,1) are different entries.
    /// </summary>
    private readonly KeyBuffer<Size2> _edgeSet;
    /// <summary>
    /// Point indices referenced by any edge or face. CompactPoints gathers them so that
    /// unreferenced points are left out of edge and face results.
    /// </summary>
    private readonly KeyBuffer<int> _usedIndices;
    /// <summary>
    /// Backing list handed out by GetIndexBuffer. Its Items array serves as the old-to-new point
    /// index map during a build.
    /// </summary>
    private readonly ArrayList<int> _indexScratch;
    private readonly ArrayList<Edge> _faceScratch;
    private readonly KeyBuffer<Edge> _faceSet;
    /// <summary>
    /// GetIndexBuffer returns _indexScratch itself, so this field is the same list. CompactPoints
    /// uses it only on the point-cloud path, where no index map is live.
    /// </summary>
    private readonly ArrayList<int> _sourceIndexScratch;
    /// <summary>
    /// Distinct finite points collected by CompactPoints, in the order they are first kept.
    /// </summary>
    private readonly ArrayList<Point2> _pointScratch;
    private readonly KeyBuffer<Point2> _pointSet;
    /// <summary>
    /// Maps a point's coordinates to its new index on the edge and face paths, so separate points
    /// with equal coordinates merge into one output point.
    /// </summary>
    private readonly ConfigHashMap<Point2, int> _pointIndexMap;
    /// <summary>
    /// Directed edges as pairs of indices into _points, with Width as the start and Height as the
    /// end.
    /// </summary>
    private readonly ArrayList<Size2> _edges;
    private RouteOption _options;
    /// <summary>
    /// When non-null, edge subdivision measures deviation in 3D geocentric space through
    /// ToGeocentric instead of in the plane.
    /// </summary>
    private GeocentricTransform _projection;
    /// <summary>
    /// Applied to a point before geocentric conversion. It is set and cleared together with
    /// _projection.
    /// </summary>
    private IRangeValue _rangeTransform;
    private CoordinateSystem _coordinateSystem;
    /// <summary>
    /// For each point of the last built result, the index in _points it came from.
    /// CollectAttributes reads it.
    /// </summary>
    private int[] _sourceIndices;
    private ArrayReader _settings;
    /// <summary>
    /// Maps inserted points to the output coordinate system. While it is set, _points holds
    /// transformed positions, and a NaN result marks a point outside the surface.
    /// </summary>
    private CoordinateTransformation _surface;
    private readonly ArrayList<Edge> _faces;
    /// <summary>
    /// Attribute values per style flag, each list indexed like _points. Missing keys and indices
    /// past a list's end read as NaN. The map stays null until a non-NaN value is set.
    /// </summary>
    private ConfigHashMap<int, ArrayList<double>> _attributes;
    /// <summary>
    /// Index of the first point that ConnectSinceCheckpoint has not yet connected.
    /// </summary>
    private int _checkpoint;
    private Corner _corner;
    private readonly ArrayList<Point2> _points;
    /// <summary>
    /// Untransformed positions, index-aligned with _points while a surface is set. It stays null
    /// until SetSurface is called.
    /// </summary>
    private ArrayList<Point2> _sourcePoints;

    /// <summary>
    /// The capacities size the edge, face and point lists. Each scratch collection starts with room
    /// for 12 entries.
    /// </summary>
    internal Triangulator(int pointCapacity, int edgeCapacity, int faceCapacity)
    {
        _edges = new ArrayList<Size2>(edgeCapacity);
        _faces = new ArrayList<Edge>(faceCapacity);
        _points = new ArrayList<Point2>(pointCapacity);
        _edgeScratch = new ArrayList<Size2>(12);
        _edgeIndexMap = new ConfigHashMap<Size2, int>(new Equality<Size2>(DefaultEquality<Size2>.Default), 12);
        _edgeSet = new KeyBuffer<Size2>(new Equality<Size2>(DefaultEquality<Size2>.Default), 12);
        _usedIndices = new KeyBuffer<int>(ArrayUtil.IntHasher, ArrayUtil.IntEquality, 12);
        _indexScratch = new ArrayList<int>(12);
        _faceScratch = new ArrayList<Edge>(12);
        _faceSet = new KeyBuffer<Edge>(new Equality<Edge>(DefaultEquality<Edge>.Default), 12);
        _sourceIndexScratch = GetIndexBuffer(0);
        _pointScratch = new ArrayList<Point2>(12);
        _pointSet = new KeyBuffer<Point2>(new Equality<Point2>(DefaultEquality<Point2>.Default), 12);
        _pointIndexMap = new ConfigHashMap<Point2, int>(new Equality<Point2>(DefaultEquality<Point2>.Default), 12);
    }

    public IReadOnlyArray<Size2> Edges => _edges;

    public GeocentricTransform Projection => _projection;

    public int PointCount => _points.Count;

    /// <summary>
    /// Reset to null at the start of every build and filled by CompactPoints. It stays null if a
    /// build returns before compacting.
    /// </summary>
    public int[] SourceIndices => _sourceIndices;

    public IReadOnlyArray<Edge> Faces => _faces;

    public IReadOnlyArray<Point2> Points => _points;

    /// <summary>
    /// Faces take precedence over edges. With neither edges nor faces, every point becomes a point
    /// cloud. Mode 0 yields an edge mesh, and any other mode links edges into chains, with a
    /// negative mode passing clockwise = true.
    /// </summary>
    [Factory]
    public IVectorShape BuildAuto(int mode = 0, bool clear = true)
    {
        if (_faces.Count > 0)
        {
            return BuildFaceMesh(clear);
        }

        if (_edges.Count == 0)
        {
            return BuildPointCloud(clear);
        }

        if (mode == 0)
        {
            return BuildTriangulation(clear);
        }

        return BuildWithEdgeFlips(mode < 0, clear);
    }

    [Factory]
    public IVectorShape BuildTriangulation(bool clear = true)
    {
        _sourceIndices = null;
        ClearScratch();
        int pointCount = _points.Count;
        int edgeCount = _edges.Count;
        if (pointCount == 0 || edgeCount == 0)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        // Sized to the current point count. CompactPoints fills each slot with a new index, or -1
        // for a dropped point.
        int[] map = GetIndexBuffer(pointCount).Items;
        Point2[] points = CompactPoints(pointCount, map);
        if (points.Length < 2)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        Size2[] edges = RemapEdges(points, _edges.Items, edgeCount, map);
        if (edges.Length == 0)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        // Must come after CompactPoints, which sets the _sourceIndices that CollectAttributes
        // reads. It must come before ClearAll, which discards the attributes.
        double[][] attributes = CollectAttributes();
        if (clear)
        {
            ClearAll();
        }

        return new EdgeMeshResult(points, edges, _coordinateSystem, _settings, attributes, null);
    }

    [Factory]
    public IVectorShape BuildFaceMesh(bool clear = true)
    {
        _sourceIndices = null;
        ClearScratch();
        int pointCount = _points.Count;
        int faceCount = _faces.Count;
        if (pointCount == 0 || faceCount == 0)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        int[] map = GetIndexBuffer(pointCount).Items;
        Point2[] points = CompactPoints(pointCount, map);
        if (points.Length < 3)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        Edge[] faces = RemapFaces(points, _faces.Items, faceCount, map);
        if (faces.Length == 0)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        double[][] attributes = CollectAttributes();
        if (clear)
        {
            ClearAll();
        }

        return new FaceMeshResult(points, faces, _coordinateSystem, _settings, attributes, null);
    }

    [Factory]
    public IVectorShape BuildPointCloud(bool clear = true)
    {
        _sourceIndices = null;
        ClearScratch();
        Point2[] points = CompactPoints(_points.Count, null);
        if (points.Length == 0)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        double[][] attributes = CollectAttributes();
        if (clear)
        {
            ClearAll();
        }

        return new PointCloudResult(points, _coordinateSystem, _settings, attributes, null);
    }

    [Factory]
    public IVectorShape BuildWithEdgeFlips(bool clockwise, bool clear = true)
    {
        _sourceIndices = null;
        ClearScratch();
        int pointCount = _points.Count;
        int edgeCount = _edges.Count;
        if (pointCount == 0 || edgeCount == 0)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        int[] map = GetIndexBuffer(pointCount).Items;
        Point2[] points = CompactPoints(pointCount, map);
        if (points.Length == 0)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        pointCount = points.Length;
        Size2[] edges = RemapEdgesForFlip(points, _edges.Items, edgeCount, map);
        if (edges.Length == 0)
        {
            if (clear)
            {
                ClearAll();
            }

            return null;
        }

        edgeCount = edges.Length;
        Size2[] links;
        double[][] attributes;
        // startingAt[v] holds the first edge of an open chain that starts at v, and endingAt[v]
        // holds the last edge of an open chain that ends at v. The value -1 means none.
        int[] startingAt = new int[pointCount];
        int[] endingAt = new int[pointCount];
        for (int i = 0; i < pointCount; i++)
        {
            startingAt[i] = endingAt[i] = -1;
        }

        // links[i] holds (previous edge, next edge) in the chain, with -1 for none.
        links = new Size2[edgeCount];
        for (int i = 0; i < edgeCount; i++)
        {
            links[i] = new Size2(-1, -1);
        }

        // Example with edges (0,1), (1,2), (2,0): edge 0 opens a chain, edge 1 appends to it, and
        // edge 2 both appends and meets the chain head. That leaves links [(2,1), (0,2), (1,0)]
        // and no open entries.
        for (int i = 0; i < edgeCount; i++)
        {
            Size2 edge = edges[i];
            int before, after;
            // An open chain already ends where this edge starts, so this edge is appended and that
            // chain's end moves to this edge's end. If another chain already ends at that vertex,
            // two edges would enter one vertex, and the build gives up.
            if ((before = endingAt[edge.Width]) >= 0)
            {
                Size2 link = links[before];
                links[before] = new Size2(link.Width, i);
                link = links[i];
                links[i] = new Size2(before, link.Height);
                endingAt[edge.Width] = -1;
                if (endingAt[edge.Height] >= 0)
                {
                    if (clear)
                    {
                        ClearAll();
                    }

                    return null;
                }

                endingAt[edge.Height] = i;
            }

            // An open chain already starts where this edge ends, so this edge is prepended and
            // that chain's start moves to this edge's start. The same conflict rule applies at
            // this edge's start vertex.
            if ((after = startingAt[edge.Height]) >= 0)
            {
                Size2 link = links[after];
                links[after] = new Size2(i, link.Height);
                link = links[i];
                links[i] = new Size2(link.Width, after);
                startingAt[edge.Height] = -1;
                if (startingAt[edge.Width] >= 0)
                {
                    if (clear)
                    {
                        ClearAll();
                    }

                    return null;
                }

                startingAt[edge.Width] = i;
            }

            // With neither neighbour, the edge starts a new one-edge chain. With both, it joined
            // two chains or closed a ring: the entries it just placed at its own ends are removed,
            // while the outer ends of a merged chain keep their existing entries.
            if (before < 0 && after < 0)
            {
                startingAt[edge.Width] = i;
                endingAt[edge.Height] = i;
            }
            else if (before >= 0 && after >= 0)
            {
                startingAt[edge.Width] = -1;
                endingAt[edge.Height] = -1;
            }
        }

        // A surface reporting IsFlipped inverts the requested winding.
        if (_surface != null && _surface.IsFlipped)
        {
            clockwise = !clockwise;
        }

        attributes = CollectAttributes();
        if (clear)
        {
            ClearAll();
        }

        // Follows next links from edge 0 and counts edges until the walk returns to edge 0.
        // Reaching -1 means edge 0 lies on an open chain, and length is reset to 0.
        int current = 0;
        int length = 0;
        while (true)
        {
            length++;
            int following;
            if ((following = links[current].Height) < 0)
            {
                length = 0;
                break;
            }

            if (following == 0)
            {
                break;
            }

            current = following;
        }

        // Every edge lies on the one closed ring through edge 0. The ring takes each edge's start
        // point in link order; for the triangle example it is points[0], points[1], points[2].
        // Fewer than 16 vertices give a PolygonShape.
        if (length == edgeCount)
        {
            Point2[] ring = new Point2[edgeCount];
            int position = 0;
            int edgeIndex = 0;
            while (edgeIndex >= 0 && length > 0)
            {
                length--;
                ring[position++] = points[edges[edgeIndex].Width];
                edgeIndex = links[edgeIndex].Height;
            }

            if (ring.Length < 16)
            {
                return new PolygonShape(ring, clockwise, _coordinateSystem, _settings, attributes);
            }

            return new LargeMeshResult(ring, clockwise, _coordinateSystem, _settings, attributes, null);
        }

        // Several chains, or an open chain, remain; the result carries the raw points, edges and
        // links.
        return new FlippedMeshResult(points, edges, links, clockwise, _coordinateSystem, _settings, attributes, null);
    }

    public Triangulator AppendMesh(IVectorShape shape, bool flip = false, StyleFlags2 styles = StyleFlags2.All)
    {
        return AppendMeshWithMode(shape, flip, Matrix3.Identity, styles);
    }

    public Triangulator AppendMeshWithMode(IVectorShape shape, bool flip, Matrix3 transform, StyleFlags2 styles = StyleFlags2.All)
    {
        if (shape == null)
        {
            return this;
        }

        styles &= shape.Style;
        int offset = _points.Count;
        if (transform.Equals(Matrix3.Identity))
        {
            for (int i = 0; i < shape.Rank; i++)
            {
                InsertPoint(shape.VertexAt(i));
            }
        }
        else
        {
            for (int i = 0; i < shape.Rank; i++)
            {
                InsertPoint(transform.Transform(shape.VertexAt(i), 1d));
            }
        }

        // Attributes are written before edges because, with a surface set, InsertEdge may create
        // boundary or subdivision points whose attributes are interpolated from the edge ends.
        for (int index = 0; index <= 1; index++)
        {
            StyleFlags2 flag = ShapeBase3.FlagFromIndex(index);
            if ((styles & flag) != 0)
            {
                for (int i = 0; i < shape.Rank; i++)
                {
                    SetAttribute(offset + i, shape.Weight(i, flag), flag);
                }
            }
        }

        for (int i = 0; i < shape.Width; i++)
        {
            Size2 edge = shape.SampleAt(i);
            if (flip)
            {
                AddEdge(edge.Height + offset, edge.Width + offset);
            }
            else
            {
                AddEdge(edge.Width + offset, edge.Height + offset);
            }
        }

        for (int i = 0; i < shape.Layer; i++)
        {
            Edge face = shape.FrameAt(i);
            if (flip)
            {
                AddFace(face.C + offset, face.B + offset, face.A + offset);
            }
            else
            {
                AddFace(face.A + offset, face.B + offset, face.C + offset);
            }
        }

        for (int index = 0; index <= 1; index++)
        {
            StyleFlags2 flag;
            if (((flag = ShapeBase3.FlagFromIndex(index)) & styles) != 0)
            {
                for (int i = 0; i < shape.Rank; i++)
                {
                    SetAttribute(offset + i, shape.Weight(i, flag), flag);
                }
            }
        }

        // Moves the checkpoint past this mesh so the next ConnectSinceCheckpoint does not link its
        // points.
        _checkpoint = _points.Count;
        return this;
    }

    /// <summary>
    /// Reads the point array directly, so with a surface set the area is that of the transformed
    /// positions.
    /// </summary>
    public double SignedArea(int from, int to)
    {
        return GeometryUtil.SignedArea(_points.Items, from, to);
    }

    /// <summary>
    /// Empties edges, faces, every attribute channel, the points and the source points, and rewinds
    /// the checkpoint. Coordinate system, settings, surface and options stay as they are.
    /// </summary>
    public Triangulator ClearAll()
    {
        ClearEdges();
        ClearFaces();
        ClearConstraints(StyleFlags2.All);
        Reset();
        return this;
    }

    public Triangulator ClearEdges()
    {
        _edges.Reset();
        return this;
    }

    public Triangulator ClearFaces()
    {
        _faces.Reset();
        return this;
    }

    public Triangulator ClearConstraints(StyleFlags2 flags = StyleFlags2.All)
    {
        if (_attributes != null)
        {
            for (int index = 0; index <= 1; index++)
            {
                StyleFlags2 flag = ShapeBase3.FlagFromIndex(index);
                if ((flags & flag) != 0)
                {
                    _attributes.Remove((int)flag, null);
                }
            }

            if (_attributes.Count == 0)
            {
                _attributes = null;
            }

            return this;
        }

        return this;
    }

    public Triangulator Reset()
    {
        ClearEdges();
        ClearFaces();
        _checkpoint = 0;
        _points.Reset();
        _sourcePoints?.Reset();
        return this;
    }

    public Triangulator AddSegment(IVectorLike curve, Interval range, double leftOffset, double rightOffset, double leftScale = 0d, double rightScale = 0d, double tolerance = 0d)
    {
        if (range.Equals(Interval.Empty))
        {
            return this;
        }

        bool isPoint = range.Length == 0d;
        bool isSingleLine = leftOffset == rightOffset && leftScale == rightScale;
        if (isPoint & isSingleLine)
        {
            InsertPoint(OffsetPoint(curve, range.Start, leftOffset, leftScale));
            return this;
        }

        // Zero length with two different sides adds the left and right point joined by one edge.
        if (isPoint)
        {
            Point2 left, right;
            OffsetPoints(curve, range.Start, leftOffset, leftScale, rightOffset, rightScale, out left, out right);
            InsertPoint(left);
            InsertPoint(right);
            ConnectRecentPoints();
            return this;
        }

        // Both sides coincide, so an open polyline runs from start to end, subdivided when
        // tolerance is positive.
        if (isSingleLine)
        {
            int first;
            Point2 start = OffsetPoint(curve, range.Start, leftOffset, leftScale);
            Point2 end = OffsetPoint(curve, range.End, leftOffset, leftScale);
            first = PointCount;
            InsertPoint(start);
            if (tolerance > 0d)
            {
                SubdivideCurve(10, curve, start, end, range.Start, range.End, leftOffset, leftScale, tolerance);
            }
            else
            {
                InsertPoint(end);
            }

            ConnectPair(first, PointCount - 1, false);
        }
        else
        {
            int first;
            Point2 leftStart = OffsetPoint(curve, range.Start, leftOffset, leftScale);
            Point2 rightStart = OffsetPoint(curve, range.Start, rightOffset, rightScale);
            Point2 leftEnd = OffsetPoint(curve, range.End, leftOffset, leftScale);
            Point2 rightEnd = OffsetPoint(curve, range.End, rightOffset, rightScale);
            first = PointCount;
            InsertPoint(leftStart);
            if (tolerance > 0d)
            {
                SubdivideCurve(10, curve, leftStart, leftEnd, range.Start, range.End, leftOffset, leftScale, tolerance);
            }
            else
            {
                InsertPoint(leftEnd);
            }

            InsertPoint(rightEnd);
            if (tolerance > 0d)
            {
                SubdivideCurve(10, curve, rightEnd, rightStart, range.End, range.Start, rightOffset, rightScale, tolerance);
            }
            else
            {
                InsertPoint(rightStart);
            }

            ConnectPair(first, PointCount - 1, true);
        }

        return this;
    }

    public Triangulator ConnectRecentPoints()
    {
        int count = PointCount;
        return AddEdge(count - 2, count - 1);
    }

    public Triangulator AddEdge(int from, int to)
    {
        return InsertEdge(new Size2(from, to));
    }

    public Triangulator InsertEdge(Size2 edge)
    {
        int count = _points.Count;
        if (edge.Width == edge.Height || edge.Width < 0 || edge.Width >= count || edge.Height < 0 || edge.Height >= count)
        {
            return this;
        }

        Point2 first = _points.GetAt(edge.Width);
        Point2 second = _points.GetAt(edge.Height);
        if (first.IsCoincident(second))
        {
            return this;
        }

        if (_surface == null)
        {
            if (first.IsNaN || second.IsNaN)
            {
                return this;
            }

            _edges.Add(edge);
            return this;
        }

        // FindSurfaceBoundary overwrites firstSource or secondSource when it replaces that end.
        Point2 firstSource = _sourcePoints.GetAt(edge.Width);
        Point2 secondSource = _sourcePoints.GetAt(edge.Height);
        if (first.IsNaN && second.IsNaN && _surface != null)
        {
            SplitInvalidEdge(4, edge.Width, edge.Height, 0d, 1d, firstSource, secondSource);
            return this;
        }

        if (first.IsNaN)
        {
            if (_surface == null || second.IsNaN)
            {
                return this;
            }

            // The boundary point is appended at index. Its attributes are interpolated from the
            // valid end (Height) toward the invalid one, with t measured from the valid end.
            int index = _points.Count;
            double t = FindSurfaceBoundary(_sourcePoints.GetAt(edge.Height), _sourcePoints.GetAt(edge.Width), second, 0d, 1d, out firstSource, out first);
            InterpolateAttributes(index, edge.Height, edge.Width, t);
            _points.Add(first);
            _sourcePoints.Add(firstSource);
            if (_maxDeviation > 0d)
            {
                if (_projection == null)
                {
                    SubdivideEdge2D(16, index, edge.Height, 0d, 1d, first, second, firstSource, secondSource);
                }
                else
                {
                    SubdivideEdge3D(16, index, edge.Height, 0d, 1d, ToGeocentric(first), ToGeocentric(second), firstSource, secondSource);
                }
            }
            else
            {
                _edges.Add(new Size2(index, edge.Height));
            }

            return this;
        }

        if (second.IsNaN)
        {
            if (_surface == null)
            {
                return this;
            }

            // Mirror of the branch above: Width is the valid end, and the boundary point replaces
            // Height.
            int index = _points.Count;
            double t = FindSurfaceBoundary(_sourcePoints.GetAt(edge.Width), _sourcePoints.GetAt(edge.Height), first, 0d, 1d, out secondSource, out second);
            InterpolateAttributes(index, edge.Width, edge.Height, t);
            _points.Add(second);
            _sourcePoints.Add(secondSource);
            if (_maxDeviation > 0d)
            {
                if (_projection == null)
                {
                    SubdivideEdge2D(16, edge.Width, index, 0d, 1d, first, second, firstSource, secondSource);
                }
                else
                {
                    SubdivideEdge3D(16, edge.Width, index, 0d, 1d, ToGeocentric(first), ToGeocentric(second), firstSource, secondSource);
                }
            }
            else
            {
                _edges.Add(new Size2(edge.Width, index));
            }

            return this;
        }

        if (_maxDeviation > 0d)
        {
            if (_projection == null)
            {
                SubdivideEdge2D(16, edge.Width, edge.Height, 0d, 1d, first, second, firstSource, secondSource);
            }
            else
            {
                SubdivideEdge3D(16, edge.Width, edge.Height, 0d, 1d, ToGeocentric(first), ToGeocentric(second), firstSource, secondSource);
            }
        }
        else
        {
            _edges.Add(edge);
        }

        return this;
    }

    public Triangulator ConnectSinceCheckpoint(bool close = true)
    {
        ConnectPair(_checkpoint, _points.Count - 1, close);
        _checkpoint = _points.Count;
        return this;
    }

    public Triangulator ConnectPair(int from, int to, bool close = true)
    {
        return AddEdgeChain(new Size2(from, to), close);
    }

    public Triangulator AddEdgeChain(Size2 range, bool close = true)
    {
        if (range.Width < range.Height)
        {
            for (int i = range.Width; i < range.Height; i++)
            {
                AddEdge(i, i + 1);
            }
        }
        else if (range.Width > range.Height)
        {
            for (int i = range.Width; i > range.Height; i--)
            {
                AddEdge(i, i - 1);
            }
        }
        else
        {
            return this;
        }

        if (close)
        {
            AddEdge(range.Height, range.Width);
        }

        return this;
    }

    public Triangulator SetOptions(RouteOption options)
    {
        _options = options;
        return this;
    }

    public Triangulator SetCoordinateSystem(CoordinateSystem coordinateSystem)
    {
        _coordinateSystem = coordinateSystem;
        _maxDeviation = 0d;
        _projection = null;
        _rangeTransform = null;
        return this;
    }

    public Triangulator SetSettings(ArrayReader settings)
    {
        _settings = settings;
        return this;
    }

    public Triangulator AddQuad(double x0, double y0, double x1, double y1)
    {
        AddPoint(x0, y0);
        AddPoint(x1, y0);
        AddPoint(x1, y1);
        AddPoint(x0, y1);
        ConnectSinceCheckpoint(true);
        return this;
    }

    public Triangulator SetSurface(CoordinateTransformation surface, double maxDeviation = 0d, bool geocentric = false, Corner corner = default(Corner))
    {
        _surface = surface;
        _maxDeviation = maxDeviation;
        _corner = corner;
        _coordinateSystem = surface.TargetCrs;
        if (geocentric)
        {
            try
            {
                _projection = GeocentricTransform.Create(_coordinateSystem.Geographic);
                _rangeTransform = _coordinateSystem.CreateTransform();
            }
            catch (GeorefException)
            {
                _projection = null;
                _rangeTransform = null;
            }
        }
        else
        {
            _projection = null;
            _rangeTransform = null;
        }

        // Capacity comes from the old point array length, read before the points are reset.
        _sourcePoints = new ArrayList<Point2>(_points.Count == 0 ? 0 : _points.Items.Length);
        _edges.Reset();
        _faces.Reset();
        _points.Reset();
        _checkpoint = 0;
        return this;
    }

    public Triangulator AddFace(int a, int b, int c)
    {
        return InsertFace(new Edge(a, b, c));
    }

    public Triangulator InsertFace(Edge face)
    {
        int count = _points.Count;
        if (face.A == face.B || face.A == face.C || face.B == face.C || face.A < 0 || face.A >= count || face.B < 0 || face.B >= count || face.C < 0 || face.C >= count)
        {
            return this;
        }

        Point2 a = _points.GetAt(face.A);
        Point2 b = _points.GetAt(face.B);
        Point2 c = _points.GetAt(face.C);
        if (a.IsCoincident(b) || b.IsCoincident(c) || c.IsCoincident(a))
        {
            return this;
        }

        _faces.Add(face);
        return this;
    }

    public Triangulator SetLastAttribute(double value, StyleFlags2 flag)
    {
        return SetAttribute(PointCount, value, flag);
    }

    public Triangulator SetAttribute(int index, double value, StyleFlags2 flag)
    {
        if (_attributes == null)
        {
            if (MathUtil.IsNaN(value))
            {
                return this;
            }

            _attributes = new ConfigHashMap<int, ArrayList<double>>(ArrayUtil.IntHasher, ArrayUtil.IntEquality, 12);
        }

        ArrayList<double> values;
        if ((values = _attributes.GetOrDefault((int)flag, null)) == null)
        {
            if (MathUtil.IsNaN(value))
            {
                return this;
            }

            _attributes.Set((int)flag, values = new ArrayList<double>(index + 1));
        }

        while (values.Count < index)
        {
            values.Add(MathUtil.NaN);
        }

        if (values.Count == index)
        {
            values.Add(value);
        }
        else
        {
            values.SetAt(index, value);
        }

        return this;
    }

    public Triangulator AddPoint(double x, double y)
    {
        return InsertPoint(new Point2(x, y));
    }

    public Triangulator InsertPoint(Point2 point)
    {
        if (_surface == null)
        {
            _points.Add(point);
            return this;
        }

        _points.Add(PointExtensions.Transform(_surface, point));
        _sourcePoints.Add(point);
        return this;
    }

    private static Point2 ComputeNormal(IVectorLike curve, double t, Point2 point)
    {
        Point2 normal;
        Point2 before = point.Subtract(curve.EvaluateSegment(t - 0.001));
        before = before.Normalize();
        Point2 after = curve.EvaluateSegment(t + 0.001);
        after = after.Subtract(point);
        before = before.Add(after.Normalize());
        normal = before.Normalize();
        return new Point2(-normal.Y, normal.X);
    }

    private static Point2 OffsetPoint(IVectorLike curve, double t, double offset, double scale)
    {
        Vector3 basis = curve.SampleBasis(t);
        Point2 normal = ComputeNormal(curve, t, Converter.ToPoint2(basis));
        return normal.Multiply(basis.Z * scale + offset).Add(basis.X, basis.Y);
    }

    private static void OffsetPoints(IVectorLike curve, double t, double leftOffset, double leftScale, double rightOffset, double rightScale, out Point2 left, out Point2 right)
    {
        Vector3 basis = curve.SampleBasis(t);
        Point2 normal = ComputeNormal(curve, t, Converter.ToPoint2(basis));
        left = normal.Multiply(basis.Z * leftScale + leftOffset).Add(basis.X, basis.Y);
        right = normal.Multiply(basis.Z * rightScale + rightOffset).Add(basis.X, basis.Y);
    }

    private static bool IsRemovedEdge(Size2 edge)
    {
        return edge.Width < 0;
    }

    private ArrayList<int> GetIndexBuffer(int count = 0)
    {
        _indexScratch.SetCount(count);
        return _indexScratch;
    }

    private void ClearScratch()
    {
        _edgeScratch.Clear();
        _edgeIndexMap.Reset();
        _edgeSet.Reset();
        _usedIndices.Reset();
        _indexScratch.Clear();
        _faceScratch.Clear();
        _faceSet.Reset();
        _sourceIndexScratch.Clear();
        _pointScratch.Clear();
        _pointSet.Reset();
        _pointIndexMap.Reset();
    }

    private void InterpolateAttributes(int index, int from, int to, double t)
    {
        if (_attributes == null)
        {
            return;
        }

        for (int i = 0; i <= 1; i++)
        {
            StyleFlags2 flag = ShapeBase3.FlagFromIndex(i);
            ArrayList<double> values = _attributes.GetOrDefault((int)flag, null);
            if (values != null)
            {
                double fromValue = from < values.Count ? values.GetAt(from) : MathUtil.NaN;
                double toValue = to < values.Count ? values.GetAt(to) : MathUtil.NaN;
                SetAttribute(index, fromValue * (1d - t) + toValue * t, flag);
            }
        }
    }

    private void SubdivideCurve(int depth, IVectorLike curve, Point2 from, Point2 to, double t0, double t1, double offset, double scale, double tolerance)
    {
        if (depth == 0)
        {
            InsertPoint(to);
            return;
        }

        double middle = (t0 + t1) / 2d;
        Point2 midPoint = OffsetPoint(curve, middle, offset, scale);
        Point2 deviation = from.Add(to);
        deviation = midPoint.Subtract(deviation.Divide(2d));
        if (deviation.Length < tolerance)
        {
            double arcLength = MathUtil.Abs(curve.Integrate(t0, t1));
            deviation = curve.EvaluateSegment(t0);
            deviation = deviation.Subtract(curve.EvaluateSegment(t1));
            if (MathUtil.Abs(arcLength - deviation.Length) < tolerance)
            {
                InsertPoint(to);
                return;
            }
        }

        depth--;
        SubdivideCurve(depth, curve, from, midPoint, t0, middle, offset, scale, tolerance);
        SubdivideCurve(depth, curve, midPoint, to, middle, t1, offset, scale, tolerance);
    }

    private bool SplitInvalidEdge(int depth, int from, int to, double t0, double t1, Point2 sourceFrom, Point2 sourceTo)
    {
        Point2 midSource = sourceFrom.Add(sourceTo).Divide(2d);
        Point2 projected = PointExtensions.Transform(_surface, midSource);
        int index;
        if (projected.IsNaN)
        {
            if (depth-- <= 0)
            {
                return false;
            }

            double middle = (t0 + t1) / 2d;
            bool left = SplitInvalidEdge(depth, from, to, t0, middle, sourceFrom, midSource);
            bool right = SplitInvalidEdge(depth, from, to, middle, t1, midSource, sourceTo);
            return left | right;
        }

        index = _points.Count;
        InterpolateAttributes(index, from, to, (t0 + t1) / 2d);
        _points.Add(projected);
        _sourcePoints.Add(midSource);
        AddEdge(from, index);
        AddEdge(index, to);
        return true;
    }

    private void SubdivideEdge2D(int depth, int from, int to, double t0, double t1, Point2 pointFrom, Point2 pointTo, Point2 sourceFrom, Point2 sourceTo)
    {
        Point2 midSource = sourceFrom.Add(sourceTo).Divide(2d);
        if (depth-- > 0)
        {
            Point2 projected = PointExtensions.Transform(_surface, midSource);
            if (!projected.IsNaN)
            {
                Point2 deviation = pointFrom.Add(pointTo);
                deviation = projected.Subtract(deviation.Divide(2d));
                if (!(deviation.Length <= _maxDeviation))
                {
                    int index = _points.Count;
                    double middle = (t0 + t1) / 2d;
                    InterpolateAttributes(index, from, to, middle);
                    _points.Add(projected);
                    _sourcePoints.Add(midSource);
                    SubdivideEdge2D(depth, from, index, t0, middle, pointFrom, projected, sourceFrom, midSource);
                    SubdivideEdge2D(depth, index, to, middle, t1, projected, pointTo, midSource, sourceTo);
                    return;
                }
            }
        }

        _edges.Add(new Size2(from, to));
    }

    private void SubdivideEdge3D(int depth, int from, int to, double t0, double t1, Vector3 positionFrom, Vector3 positionTo, Point2 sourceFrom, Point2 sourceTo)
    {
        Point2 midSource = sourceFrom.Add(sourceTo).Divide(2d);
        if (depth-- > 0)
        {
            Point2 projected = PointExtensions.Transform(_surface, midSource);
            if (!projected.IsNaN)
            {
                Vector3 position = ToGeocentric(projected);
                Vector3 deviation = position.Subtract(positionFrom.Add(positionTo).Divide(2d));
                if (!(deviation.Length <= _maxDeviation))
                {
                    int index = _points.Count;
                    double middle = (t0 + t1) / 2d;
                    InterpolateAttributes(index, from, to, middle);
                    _points.Add(projected);
                    _sourcePoints.Add(midSource);
                    SubdivideEdge3D(depth, from, index, t0, middle, positionFrom, position, sourceFrom, midSource);
                    SubdivideEdge3D(depth, index, to, middle, t1, position, positionTo, midSource, sourceTo);
                    return;
                }
            }
        }

        _edges.Add(new Size2(from, to));
    }

    private double FindSurfaceBoundary(Point2 inside, Point2 outside, Point2 projectedInside, double t0, double t1, out Point2 source, out Point2 point)
    {
        Point2 midSource = new Point2((inside.X + outside.X) / 2d, (inside.Y + outside.Y) / 2d);
        source = midSource;
        Point2 projected;
        double middle = (t0 + t1) / 2d;
        if (midSource.Equals(inside) || midSource.Equals(outside))
        {
            point = projectedInside;
            return middle;
        }

        projected = PointExtensions.Transform(_surface, midSource);
        if (projected.IsNaN)
        {
            return FindSurfaceBoundary(inside, midSource, projectedInside, t0, middle, out source, out point);
        }

        if (projected.Equals(projectedInside))
        {
            point = projectedInside;
            return middle;
        }

        return FindSurfaceBoundary(midSource, outside, projected, middle, t1, out source, out point);
    }

    private Size2[] RemapEdges([ArrayParam] Point2[] points, [ArrayParam] Size2[] edges, int count, [ArrayParam] int[] map)
    {
        for (int i = 0; i < count; i++)
        {
            Size2 edge = edges[i];
            edge = new Size2(map[edge.Width], map[edge.Height]);
            if (edge.Width >= 0 && edge.Height >= 0 && edge.Width != edge.Height && !points[edge.Width].IsCoincident(points[edge.Height]) && _edgeSet.Add(edge))
            {
                _edgeScratch.Add(edge);
            }
        }

        Size2[] result = _edgeScratch.ToArray();
        ClearScratch();
        return result;
    }

    private Size2[] RemapEdgesForFlip([ArrayParam] Point2[] points, [ArrayParam] Size2[] edges, int count, [ArrayParam] int[] map)
    {
        bool cancelOpposite = (_options & RouteOption.CancelOpposite) != 0;
        for (int i = 0; i < count; i++)
        {
            Size2 edge = edges[i];
            edge = new Size2(map[edge.Width], map[edge.Height]);
            if (edge.Width >= 0 && edge.Height >= 0 && edge.Width != edge.Height && !points[edge.Width].IsCoincident(points[edge.Height]))
            {
                if (cancelOpposite)
                {
                    if (_edgeIndexMap.ContainsKey(edge))
                    {
                        continue;
                    }

                    // The slot is recorded before adding, so it equals the position this edge or
                    // its placeholder will occupy.
                    _edgeIndexMap.Set(edge, _edgeScratch.Count);
                    Size2 reverse = new Size2(edge.Height, edge.Width);
                    int index;
                    if ((index = _edgeIndexMap.GetOrDefault(reverse, -1)) >= 0)
                    {
                        _edgeScratch.SetAt(index, new Size2(-1, -1));
                        _edgeScratch.Add(new Size2(-1, -1));
                        continue;
                    }
                }
                else if (!_edgeSet.Add(edge))
                {
                    continue;
                }

                _edgeScratch.Add(edge);
            }
        }

        _edgeScratch.RemoveAll(RemovedEdgeFilter);
        Size2[] result = _edgeScratch.ToArray();
        ClearScratch();
        return result;
    }

    private Edge[] RemapFaces([ArrayParam] Point2[] points, [ArrayParam] Edge[] faces, int count, [ArrayParam] int[] map)
    {
        for (int i = 0; i < count; i++)
        {
            Edge face = faces[i];
            face = new Edge(map[face.A], map[face.B], map[face.C]);
            if (face.A >= 0 && face.B >= 0 && face.C >= 0 && face.A != face.B && face.A != face.C && face.B != face.C)
            {
                Point2 a = points[face.A];
                Point2 b = points[face.B];
                Point2 c = points[face.C];
                if (!a.IsCoincident(b) && !b.IsCoincident(c))
                {
                    if (GeometryUtil.SignedArea(a, b, c) < 0d)
                    {
                        face = new Edge(face.C, face.B, face.A);
                    }

                    if (face.B < face.A && face.B < face.C)
                    {
                        face = new Edge(face.B, face.C, face.A);
                    }
                    else if (face.C < face.A && face.C < face.B)
                    {
                        face = new Edge(face.C, face.A, face.B);
                    }

                    if (_faceSet.Add(face))
                    {
                        _faceScratch.Add(face);
                    }
                }
            }
        }

        Edge[] result = _faceScratch.ToArray();
        ClearScratch();
        return result;
    }

    private double[][] CollectAttributes()
    {
        if (_attributes == null)
        {
            return null;
        }

        int[] keys = _attributes.Keys.ToArray();
        double[][] result;
        int maxIndex = -1;
        int count;
        foreach (int key in keys)
        {
            ArrayList<double> values = _attributes.GetOrDefault(key, null);
            bool allNaN = true;
            for (int i = 0; i < values.Count; i++)
            {
                if (!MathUtil.IsNaN(values.GetAt(i)))
                {
                    allNaN = false;
                    break;
                }
            }

            if (allNaN)
            {
                _attributes.Remove(key, null);
            }
            else
            {
                maxIndex = MathUtil.Max(maxIndex, ShapeBase3.IndexFromFlag((StyleFlags2)key));
            }
        }

        if (maxIndex < 0)
        {
            return null;
        }

        result = new double[maxIndex + 1][];
        count = _sourceIndices.Length;
        for (int i = 0; i < result.Length; i++)
        {
            ArrayList<double> values;
            if ((values = _attributes.GetOrDefault((int)ShapeBase3.FlagFromIndex(i), null)) != null)
            {
                result[i] = new double[count];
                for (int j = 0; j < count; j++)
                {
                    int source = _sourceIndices[j];
                    result[i][j] = source >= values.Count ? MathUtil.NaN : values.GetAt(source);
                }
            }
        }

        return result;
    }

    private Point2[] CompactPoints(int count, [ArrayParam] int[] map)
    {
        Point2[] points = _points.Items;
        if (map == null)
        {
            for (int i = 0; i < count; i++)
            {
                Point2 point = points[i];
                if (MathUtil.IsFinite(point.X) && MathUtil.IsFinite(point.Y) && _pointSet.Add(point))
                {
                    _pointScratch.Add(point);
                    _sourceIndexScratch.Add(i);
                }
            }

            points = _pointScratch.ToArray();
            _sourceIndices = _sourceIndexScratch.ToArray();
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                map[i] = -1;
            }

            for (int i = 0; i < _edges.Count; i++)
            {
                Size2 edge = _edges.GetAt(i);
                _usedIndices.Add(edge.Width);
                _usedIndices.Add(edge.Height);
            }

            for (int i = 0; i < _faces.Count; i++)
            {
                Edge face = _faces.GetAt(i);
                _usedIndices.Add(face.A);
                _usedIndices.Add(face.B);
                _usedIndices.Add(face.C);
            }

            int[] used = _usedIndices.ToArray();
            ArrayUtil2<int>.Sort(used, ArrayUtil.IntComparer);
            foreach (int index in used)
            {
                if (map[index] < 0)
                {
                    int target;
                    Point2 point = points[index];
                    if (MathUtil.IsFinite(point.X) && MathUtil.IsFinite(point.Y))
                    {
                        if ((target = _pointIndexMap.GetOrDefault(point, -1)) < 0)
                        {
                            _pointIndexMap.Set(point, target = _pointScratch.Count);
                            _pointScratch.Add(point);
                        }

                        map[index] = target;
                    }
                }
            }

            points = _pointScratch.ToArray();
            _sourceIndices = new int[points.Length];
            for (int i = 0; i < _sourceIndices.Length; i++)
            {
                _sourceIndices[i] = -1;
            }

            // When several inputs merge into one target, the highest input index is kept as the
            // source.
            for (int i = 0; i < count; i++)
            {
                int target;
                if ((target = map[i]) >= 0)
                {
                    _sourceIndices[target] = i;
                }
            }
        }

        ClearScratch();
        return points;
    }

    [HotPath]
    private Vector3 ToGeocentric(Point2 point)
    {
        return _projection.ToGeocentric(ProjectionMethodExtensions.ProjectPoint(_rangeTransform, point), 0d, _corner);
    }
}
