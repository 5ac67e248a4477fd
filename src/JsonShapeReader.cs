/*
 * Parses a whole GeoJSON document into a queue of feature records at construction, then serves
 * them as shapes in batches. GetShape and IsValid remove consecutive features while their
 * coordinate system, property alignment, shape type and coordinate style equal those of the first
 * feature in the batch. Polygon features end a batch unless MergePolygons is set. The metadata
 * getters describe the feature at the head of the queue and cache the coordinate system and
 * alignment until that head is removed or the modifier changes. Feature parts are fed into one
 * reused builder that produces point clouds, line triangulations or polygon meshes.
 */
using System;

internal sealed class JsonShapeReader : ShapeReaderBase
{
    // Attributes

    private Triangulator __Builder;
    /// <summary>
    /// Count of features already consumed. It is the index passed to the modifier and the value
    /// GetCount reports.
    /// </summary>
    private int __shapeIndex;
    /// <summary>
    /// Pending features in file order; the head is the next one described and consumed.
    /// </summary>
    private IDeque<FeatureRecord> __shapeGraph;
    /// <summary>
    /// Caches for the head feature's coordinate system and alignment; both are reset whenever the
    /// head changes.
    /// </summary>
    private CoordinateSystem __coordinateSystem;
    private ArrayReader __alignment;
    /// <summary>
    /// Kept only to name the file in error messages.
    /// </summary>
    private FilePath __dataPath;

    // Constructors

    internal JsonShapeReader(IFlagged data, RouteKind options)
        : base(options)
    {
        try
        {
            this.__dataPath = data.DataPath;

            ArrayReader root;
            using (var stream = data.OpenStream())
            using (var reader = stream.ToReader(TextEncoding.Utf8))
            {
                // The whole text is read into memory and parsed in one step before any geometry is
                // examined.
                root = ArrayBuilder.Parse(reader.ReadAll());
            }

            // The queue must exist before ParseRoot, because parsing appends features and parts at
            // its tail.
            this.__shapeGraph = new Deque<FeatureRecord>(12);
            this.ParseRoot(root);
            // Validation in the builder is switched on only when the Validate option was
            // requested.
            this.__Builder = ShapeBase.Create(0, 0, 0).SetOptions(
                (options & RouteKind.Validate) == 0 ? RouteOption.None : RouteOption.Validate);
        }
        catch (Exception)
        {
            // Any failure during reading, parsing or builder setup releases the fields that were
            // already set before the exception propagates.
            this.Dispose();
            throw;
        }
    }

    // Properties

    public override bool IsEmpty
    {
        // True once every feature has been consumed, or when the file yielded none, for example a
        // single Feature with null geometry.
        get { return this.__shapeGraph.Length == 0; }
    }

    // Methods

    public override CoordinateSystem GetCoordinateSystem()
    {
        if (this.IsEmpty)
        {
            return null;
        }

        if (this.__coordinateSystem == null)
        {
            // With the Geographic option, positions are taken as WGS84; otherwise the empty system
            // is used. Either result is then given to the modifier.
            if ((this.Flags & RouteKind.Geographic) != 0)
            {
                this.__coordinateSystem = CoordinateSystem.WGS84;
            }
            else
            {
                this.__coordinateSystem = CoordinateSystem.Empty;
            }

            // The index is the number of features consumed so far, which is the head's position in
            // file order.
            this.__coordinateSystem = this.GetModifierOrDefault().Replace(
                this.__shapeIndex,
                this.__coordinateSystem);
        }

        return this.__coordinateSystem;
    }

    public override int GetCount()
    {
        // Returns the number of features already returned or skipped, or -1 once the queue is
        // empty.
        return (this.IsEmpty) ? -1 : this.__shapeIndex;
    }

    public override ArrayReader GetAlignment()
    {
        if (this.IsEmpty)
        {
            return null;
        }

        if (this.__alignment == null)
        {
            // The head feature's properties serve as its alignment. They are ArrayBuilder.Empty
            // when Properties is off or when the root was a bare geometry.
            this.__alignment = this.GetModifierOrDefault().ReplaceAlign(
                this.__shapeIndex,
                this.__shapeGraph.PeekFirst().properties);
        }

        return this.__alignment;
    }

    public override Alignment GetOrigin()
    {
        // The shape type depends only on the head feature's part kinds; no modifier is applied.
        return (this.IsEmpty) ? Alignment.None : this.__shapeGraph.PeekFirst().ShapeType;
    }

    public override StyleFlags2 GetStyle()
    {
        if (this.IsEmpty)
        {
            return StyleFlags2.None;
        }

        // The style reflects which of Z and W are finite in the head feature, and the modifier may
        // then override it.
        return this.GetModifierOrDefault().ReplaceStyle(
            this.__shapeIndex,
            this.__shapeGraph.PeekFirst().CoordinateFlags);
    }

    public override IVectorShape GetShape()
    {
        if (this.IsEmpty)
        {
            return null;
        }

        // The first* variables record the first feature's metadata, which every later feature must
        // match to join the batch.
        bool hasContent = false;
        bool proceed = true;
        bool started = false;
        CoordinateSystem firstSystem = null;
        ArrayReader firstAlignment = null;
        Alignment firstOrigin = Alignment.None;
        StyleFlags2 firstStyle = StyleFlags2.None;
        IVectorShape collection = null;

        // Resetting the builder's points, coordinate system and settings keeps anything from the
        // previous batch out of this one.
        this.__Builder.ClearAll();
        this.__Builder.SetCoordinateSystem(null);
        this.__Builder.SetSettings(null);

        while (proceed && !this.IsEmpty)
        {
            // These getters read the current head. That is why the caches are reset right after
            // each removal below.
            CoordinateSystem system = this.GetCoordinateSystem();
            ArrayReader alignment = this.GetAlignment();
            Alignment origin = this.GetOrigin();
            StyleFlags2 style = this.GetStyle();

            // A feature whose metadata differs ends the batch and stays at the head for the next
            // call.
            if (started &&
                (!firstSystem.Equals((INamedItem)system) ||
                 !firstAlignment.Equals(alignment) ||
                 firstOrigin != origin ||
                 firstStyle != style))
            {
                break;
            }

            // Removing the feature advances the index and invalidates the cached metadata, which
            // described the removed head.
            FeatureRecord feature = this.__shapeGraph.RemoveFirst();
            this.__shapeIndex++;
            this.__coordinateSystem = null;
            this.__alignment = null;

            if (!started)
            {
                started = true;
                firstSystem = system;
                firstAlignment = alignment;
                firstOrigin = origin;
                firstStyle = style;

                this.__Builder.SetCoordinateSystem(system);

                // In a Mixed batch each feature builds its own sub-shapes, and these are unioned
                // into one collection made with the batch's system and alignment. The builder
                // itself gets no settings then.
                if (origin == Alignment.Mixed)
                {
                    collection = ShapeBase.Create(system, alignment, 0d);
                    this.__Builder.SetSettings(null);
                }
                else
                {
                    this.__Builder.SetSettings(alignment);
                }
            }

            if (origin != Alignment.Mixed)
            {
                // Only single-kind features add vertices here. A None feature (holes only) is
                // consumed but adds nothing, so a batch of None features ends with hasContent
                // false and a null result.
                if (origin == Alignment.Points || origin == Alignment.Lines || origin == Alignment.Polygons)
                {
                    for (int i = 0; i < feature.parts.Length; i++)
                    {
                        // Parts of every feature in the batch collect in the same builder, so they
                        // end up in the single shape built after the loop.
                        this.AddPartVertices(feature.parts.GetAt(i), style);
                    }

                    hasContent = true;
                }
            }
            else
            {
                // Each kind present is built on its own: the builder is cleared, only parts of
                // that kind are added, and the result is unioned into the collection. For example,
                // flags 1|2 = 3 give a point cloud plus a line triangulation.
                int partFlags = feature.PartFlags;

                if ((partFlags & 2) != 0)
                {
                    this.__Builder.ClearAll();

                    for (int i = 0; i < feature.parts.Length; i++)
                    {
                        GeometryPart part = feature.parts.GetAt(i);

                        if (part.Kind == 2)
                        {
                            this.AddPartVertices(part, style);
                        }
                    }

                    collection.Union(this.__Builder.BuildPointCloud(true));
                }

                if ((partFlags & 1) != 0)
                {
                    this.__Builder.ClearAll();

                    for (int i = 0; i < feature.parts.Length; i++)
                    {
                        GeometryPart part = feature.parts.GetAt(i);

                        if (part.Kind == 1)
                        {
                            this.AddPartVertices(part, style);
                        }
                    }

                    collection.Union(this.__Builder.BuildTriangulation(true));
                }

                if ((partFlags & 4) != 0)
                {
                    this.__Builder.ClearAll();

                    for (int i = 0; i < feature.parts.Length; i++)
                    {
                        GeometryPart part = feature.parts.GetAt(i);

                        // Holes are added together with outer rings, but only when an outer ring
                        // (4) is present. With flags 1|8 = 9, the holes are not built.
                        if (part.Kind == 4 || part.Kind == 8)
                        {
                            this.AddPartVertices(part, style);
                        }
                    }

                    collection.Union(this.__Builder.BuildWithEdgeFlips(true, true));
                }

                hasContent = true;
            }

            // Without MergePolygons, a polygon feature ends the batch right after it is consumed,
            // so each polygon feature becomes its own shape.
            if (origin == Alignment.Polygons && (this.Flags & RouteKind.MergePolygons) == 0)
            {
                proceed = false;
            }
        }

        if (hasContent)
        {
            // The first feature's type decides how the accumulated builder content is built; a
            // None batch falls through to null.
            switch (firstOrigin)
            {
                case Alignment.Lines:
                    return this.__Builder.BuildTriangulation(true);

                case Alignment.Points:
                    return this.__Builder.BuildPointCloud(true);

                case Alignment.Polygons:
                    return this.__Builder.BuildWithEdgeFlips(true, true);

                case Alignment.Mixed:
                    return collection;
            }
        }

        return null;
    }

    public override bool IsValid()
    {
        if (this.IsEmpty)
        {
            return false;
        }

        // Uses the same batching as GetShape but builds no geometry. The result is true when at
        // least one feature was skipped.
        bool outcome = false;
        bool proceed = true;
        bool started = false;
        CoordinateSystem firstSystem = null;
        ArrayReader firstAlignment = null;
        Alignment firstOrigin = Alignment.None;
        StyleFlags2 firstStyle = StyleFlags2.None;

        while (proceed && !this.IsEmpty)
        {
            CoordinateSystem system = this.GetCoordinateSystem();
            ArrayReader alignment = this.GetAlignment();
            Alignment origin = this.GetOrigin();
            StyleFlags2 style = this.GetStyle();

            if (started &&
                (!firstSystem.Equals((INamedItem)system) ||
                 !firstAlignment.Equals(alignment) ||
                 firstOrigin != origin ||
                 firstStyle != style))
            {
                break;
            }

            // The same index advance and cache reset as in GetShape keep the getters describing
            // the new head.
            this.__shapeGraph.RemoveFirst();
            this.__shapeIndex++;
            this.__coordinateSystem = null;
            this.__alignment = null;

            if (!started)
            {
                started = true;
                firstSystem = system;
                firstAlignment = alignment;
                firstOrigin = origin;
                firstStyle = style;
            }

            outcome = true;

            // Ends the batch the same way as GetShape, so both calls consume identical groups of
            // features.
            if (origin == Alignment.Polygons && (this.Flags & RouteKind.MergePolygons) == 0)
            {
                proceed = false;
            }
        }

        return outcome;
    }

    protected override void ReleaseResources()
    {
        this.__Builder = null;
        this.__shapeGraph = null;
        this.__coordinateSystem = null;
        this.__alignment = null;
        this.__dataPath = null;
        base.ReleaseResources();
    }

    protected override void OnModifierChanged()
    {
        this.__coordinateSystem = null;
        this.__alignment = null;
    }

    private void AddPartVertices(GeometryPart part, StyleFlags2 style)
    {
        // first and last bracket the builder indices of this part's points, since the builder
        // numbers points sequentially.
        int first = this.__Builder.PointCount;
        int last;

        for (int i = 0; i < part.points.Length; i++)
        {
            this.AddVertex(part.points.GetAt(i), style);
        }

        last = this.__Builder.PointCount - 1;

        // A part that added at most one point gets no connection.
        if (first >= last)
        {
            return;
        }

        // Point parts (kind 2) match no case, so they add vertices but no connections.
        switch (part.Kind)
        {
            case 1:
                this.__Builder.ConnectPair(first, last, false);
                return;

            case 4:
            case 8:
                // Ring orientation is normalized with an XOR. An outer ring with negative signed
                // area and a hole with non-negative area are passed first-to-last; the other two
                // cases are passed last-to-first.
                if (this.__Builder.SignedArea(first, last) < 0d ^ part.Kind == 8)
                {
                    this.__Builder.ConnectPair(first, last, true);
                    return;
                }

                this.__Builder.ConnectPair(last, first, true);
                return;
        }
    }

    /// <summary>
    /// Builds the invalid-file error for malformed geometry, adding the detail after a colon when
    /// one is given.
    /// </summary>
    private ArchiveIoException CreateError(string source, string detail = null)
    {
        if (detail == null)
        {
            return ArchiveIoException.ForInvalidFile(source, this.__dataPath, "GeoJSON", "bad geometry object");
        }

        return ArchiveIoException.ForInvalidFile(
            source,
            this.__dataPath,
            "GeoJSON",
            TextBuilder.Concat("bad geometry object: ", detail));
    }

    private void ParseRoot(ArrayReader json)
    {
        // A missing or non-string type reads as "?", which matches no case here and is rejected
        // later by ParseGeometry.
        string type = json.GetMember("type").AsString("?");

        if ("Feature" == type)
        {
            this.ParseFeature(json);
            return;
        }

        if ("FeatureCollection" == type)
        {
            this.ParseFeatureCollection(json);
            return;
        }

        // Any other root is treated as a bare geometry inside a feature with empty properties; the
        // feature must exist before ParseGeometry adds parts to it.
        this.AddFeature(new FeatureRecord(ArrayBuilder.Empty));
        this.ParseGeometry(json);
    }

    private void ParseFeature(ArrayReader json)
    {
        ArrayReader geometry = json.GetMember("geometry");

        // A Feature with null geometry adds no record at all, so it is neither counted nor
        // returned.
        if (geometry.IsNull)
        {
            return;
        }

        ArrayReader properties;

        // Properties are kept only when requested; otherwise the shared empty value is stored.
        if ((this.Flags & RouteKind.Properties) != 0)
        {
            properties = json.GetMember("properties");
        }
        else
        {
            properties = ArrayBuilder.Empty;
        }

        this.AddFeature(new FeatureRecord(properties));
        this.ParseGeometry(geometry);
    }

    private void ParseFeatureCollection(ArrayReader json)
    {
        // Each entry is parsed as a Feature, whatever its own type member says.
        IReadOnlyList<ArrayReader> features = json.GetMember("features").Items;

        for (int i = 0; i < features.Length; i++)
        {
            this.ParseFeature(features.GetAt(i));
        }
    }

    private void ParseGeometry(ArrayReader json)
    {
        string type = json.GetMember("type").AsString("?");

        if ("GeometryCollection" == type)
        {
            this.ParseGeometryCollection(json);
            return;
        }

        if ("LineString" == type)
        {
            this.ParseLineString(json, true);
            return;
        }

        if ("MultiLineString" == type)
        {
            this.ParseMultiLineString(json);
            return;
        }

        if ("MultiPoint" == type)
        {
            this.ParseMultiPoint(json);
            return;
        }

        if ("MultiPolygon" == type)
        {
            this.ParseMultiPolygon(json);
            return;
        }

        if ("Point" == type)
        {
            this.ParsePoint(json, true);
            return;
        }

        if ("Polygon" == type)
        {
            this.ParsePolygon(json, true);
            return;
        }

        // Unknown types, including the "?" default, reject the whole file.
        throw ArchiveIoException.ForInvalidFile(
            "ShapeFormat_Json_Reader.ParseGeometry",
            this.__dataPath,
            "GeoJSON",
            TextBuilder.CreateParser("bad GeoJSON object type: '#'").Finish(type, (TextEscaper)null));
    }

    private void ParseGeometryCollection(ArrayReader json)
    {
        IReadOnlyList<ArrayReader> geometries = json.GetMember("geometries").Items;

        for (int i = 0; i < geometries.Length; i++)
        {
            this.ParseGeometry(geometries.GetAt(i));
        }
    }

    /// <summary>
    /// isObject is true for a LineString object, and false for a bare coordinate array taken from a
    /// MultiLineString.
    /// </summary>
    private void ParseLineString(ArrayReader json, bool isObject)
    {
        IReadOnlyList<ArrayReader> coordinates;

        if (isObject)
        {
            coordinates = json.GetMember("coordinates").Items;
        }
        else
        {
            coordinates = json.Items;
        }

        // A line needs at least two positions; for example, [[0,0]] fails with count 1.
        if (coordinates.Length < 2)
        {
            throw this.CreateError(
                "ShapeFormat_Json_Reader.ParseLineString",
                TextBuilder.CreateParser("bad coordinate count: #").Finish(coordinates.Length, NumberStyle.Default));
        }

        // Each LineString, including each member of a MultiLineString, becomes its own kind-1 part
        // of the current feature.
        this.AddPart(new GeometryPart(1));

        for (int i = 0; i < coordinates.Length; i++)
        {
            this.ParsePosition(coordinates.GetAt(i));
        }
    }

    private void ParseMultiLineString(ArrayReader json)
    {
        IReadOnlyList<ArrayReader> lines = json.GetMember("coordinates").Items;

        if (lines.Length < 1)
        {
            throw this.CreateError(
                "ShapeFormat_Json_Reader.ParseMultiLineString",
                TextBuilder.CreateParser("bad geometry count: #").Finish(lines.Length, NumberStyle.Default));
        }

        for (int i = 0; i < lines.Length; i++)
        {
            this.ParseLineString(lines.GetAt(i), false);
        }
    }

    private void ParseMultiPoint(ArrayReader json)
    {
        IReadOnlyList<ArrayReader> points = json.GetMember("coordinates").Items;

        if (points.Length < 1)
        {
            throw this.CreateError(
                "ShapeFormat_Json_Reader.ParseMultiPoint",
                TextBuilder.CreateParser("bad geometry count: #").Finish(points.Length, NumberStyle.Default));
        }

        // All positions of a MultiPoint share one kind-2 part, while each Point object opens a
        // part of its own.
        this.AddPart(new GeometryPart(2));

        for (int i = 0; i < points.Length; i++)
        {
            this.ParsePoint(points.GetAt(i), false);
        }
    }

    private void ParseMultiPolygon(ArrayReader json)
    {
        IReadOnlyList<ArrayReader> polygons = json.GetMember("coordinates").Items;

        if (polygons.Length < 1)
        {
            throw this.CreateError(
                "ShapeFormat_Json_Reader.ParseMultiPolygon",
                TextBuilder.CreateParser("bad geometry count: #").Finish(polygons.Length, NumberStyle.Default));
        }

        for (int i = 0; i < polygons.Length; i++)
        {
            this.ParsePolygon(polygons.GetAt(i), false);
        }
    }

    private void ParsePoint(ArrayReader json, bool isObject)
    {
        ArrayReader position;

        if (isObject)
        {
            this.AddPart(new GeometryPart(2));
            position = json.GetMember("coordinates");
        }
        else
        {
            position = json;
        }

        this.ParsePosition(position);
    }

    private void ParsePolygon(ArrayReader json, bool isObject)
    {
        IReadOnlyList<ArrayReader> rings;

        if (isObject)
        {
            rings = json.GetMember("coordinates").Items;
        }
        else
        {
            rings = json.Items;
        }

        if (rings.Length < 1)
        {
            throw this.CreateError(
                "ShapeFormat_Json_Reader.ParsePolygon",
                TextBuilder.CreateParser("bad polygon ring count: #").Finish(rings.Length, NumberStyle.Default));
        }

        for (int i = 0; i < rings.Length; i++)
        {
            IReadOnlyList<ArrayReader> ring = rings.GetAt(i).Items;

            // Each ring needs at least four positions, and the closing position is stored as it
            // appears in the file.
            if (ring.Length < 4)
            {
                throw this.CreateError(
                    "ShapeFormat_Json_Reader.ParsePolygon",
                    TextBuilder.CreateParser("bad polygon ring size: #").Finish(ring.Length, NumberStyle.Default));
            }

            // The first ring becomes the outer boundary (kind 4), and every later ring a hole
            // (kind 8).
            this.AddPart(new GeometryPart(i == 0 ? 4 : 8));

            for (int j = 0; j < ring.Length; j++)
            {
                this.ParsePosition(ring.GetAt(j));
            }
        }
    }

    private void ParsePosition(ArrayReader position)
    {
        // Count is the tuple length; fewer than two elements cannot give both x and y.
        if (position.Count < 2)
        {
            throw this.CreateError(
                "ShapeFormat_Json_Reader.ParsePosition",
                TextBuilder.CreateParser("bad position tuple size: #").Finish(position.Count, NumberStyle.Default));
        }

        double x = position.GetElement(0).AsDouble(0d);
        double y = position.GetElement(1).AsDouble(0d);

        // Any x or y that is not finite rejects the file, so stored positions always have finite x
        // and y.
        if (!MathUtil.IsFinite(x) || !MathUtil.IsFinite(y))
        {
            throw this.CreateError(
                "ShapeFormat_Json_Reader.ParsePosition",
                TextBuilder.CreateEncoder("bad position coordinates: #, #")
                    .With(x, NumberStyle.Default)
                    .Finish(y, NumberStyle.Default));
        }

        double z, w;

        // The third and fourth elements become Z and W only with the Elevation option. Absent
        // values become NaN, which PointFlags treats as missing.
        if ((this.Flags & RouteKind.Elevation) != 0)
        {
            z = position.GetElement(2).AsDouble(MathUtil.NaN);
            w = position.GetElement(3).AsDouble(MathUtil.NaN);
        }
        else
        {
            z = w = MathUtil.NaN;
        }

        this.AddPosition(new DoubleVector4(x, y, z, w));
    }

    private void AddPosition(DoubleVector4 position)
    {
        // Positions go to the last part of the last feature, so a part must be added before its
        // positions are parsed.
        this.__shapeGraph.PeekLast().parts.PeekLast().points.Add(position);
    }

    private void AddFeature(FeatureRecord feature)
    {
        this.__shapeGraph.AddLast(feature);
    }

    private void AddPart(GeometryPart part)
    {
        this.__shapeGraph.PeekLast().parts.AddLast(part);
    }

    private void AddVertex(DoubleVector4 vertex, StyleFlags2 style)
    {
        // Z and W are handed to the builder before the point itself, and only for the components
        // present in the batch style.
        if ((style & StyleFlags2.Z) != 0)
        {
            this.__Builder.SetLastAttribute(vertex.Z, StyleFlags2.Z);
        }

        if ((style & StyleFlags2.W) != 0)
        {
            this.__Builder.SetLastAttribute(vertex.W, StyleFlags2.W);
        }

        this.__Builder.AddPoint(vertex.X, vertex.Y);
    }
}
