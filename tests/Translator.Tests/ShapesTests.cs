using System.IO;
using Xunit;

public class ShapesTests
{
    [Fact]
    public void BoxAndCircle_OffsetIsTheDistanceToTheOutline()
    {
        IVectorShape box = ShapeBase.Create(Rect2d.FromCorners(0, 0, 10, 4));
        Assert.Equal(5.0, box.Offset(15, 2), 6);
        Assert.Equal(5.0, box.Offset(13, 8), 6);
        IVectorShape circle = ShapeBase.Create(new Point2(1, 1), 2.0);
        Assert.Equal(3.0, circle.Offset(6, 1), 6);
        Assert.Equal(-1.0, circle.Offset(2, 1), 6);
        // Checkerboard cells alternate in sign; the distance is to the nearest cell edge.
        IVectorShape checker = ShapeBase.Create(2.0, new Point2(1, 1));
        Assert.Equal(0.5, checker.Offset(1.5, 2), 6);
        Assert.Equal(-0.5, checker.Offset(3.5, 2), 6);
    }

    [Fact]
    public void ReadShapes_GeoJson_UnitesAllFeatures()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string file = Path.Combine(dir.FullName, "a.geojson");
            File.WriteAllText(file, "{\"type\":\"FeatureCollection\",\"features\":[" +
                "{\"type\":\"Feature\",\"properties\":{},\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[0,0],[4,0],[4,2],[0,2],[0,0]]]}}," +
                "{\"type\":\"Feature\",\"properties\":{},\"geometry\":{\"type\":\"Point\",\"coordinates\":[10,5]}}]}");
            // No format of that name: the automatic format picks GeoJSON by the extension.
            ShapeFileFormat format = ShapeFileFormat.Resolve("auto");
            Assert.Same(ShapeFileFormat.AnyFormat, format);
            IVectorShape shape = format.ReadShapes(DataSource.FromPath(FilePath.Parse(file))).ReadShapes();
            Rect2d bounds = shape.GetBounds();
            Assert.Equal((0.0, 0.0, 10.0, 5.0), (bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void ReadShapes_GeoJson_FeaturesWithOtherPropertiesAreReadApart()
    {
        byte[] json = System.Text.Encoding.UTF8.GetBytes("{\"type\":\"FeatureCollection\",\"features\":[" +
            "{\"type\":\"Feature\",\"properties\":{\"name\":\"a\"},\"geometry\":{\"type\":\"Point\",\"coordinates\":[1,2]}}," +
            "{\"type\":\"Feature\",\"properties\":{\"name\":\"b\"},\"geometry\":{\"type\":\"Point\",\"coordinates\":[10,5]}}]}");
        using (IRouteSession session = ShapeFileFormat.JsonFormat.ReadShapes(DataSource.FromBytes((sbyte[])(System.Array)json)))
        {
            // The second feature's own properties end the run of the first.
            Point2 first = session.GetShape().GetBounds().Center;
            Assert.Equal((1.0, 2.0), (first.X, first.Y));
            Point2 second = session.GetShape().GetBounds().Center;
            Assert.Equal((10.0, 5.0), (second.X, second.Y));
        }
    }

    /// <summary>A shapefile header (100 bytes), for point records by default; lengths are in 16-bit words.</summary>
    private static void Header(BinaryWriter w, int words, int type = 1)
    {
        foreach (int v in new[] { 9994, 0, 0, 0, 0, 0, words })
            w.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(v));
        w.Write(1000);
        w.Write(type);
        w.Write(new byte[64]);
    }

    [Fact]
    public void ReadShapes_Shapefile_ReadsPointRecordsThroughTheIndex()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            double[][] points = { new[] { 1.0, 2.0 }, new[] { 7.0, 3.0 } };
            using (var shp = new BinaryWriter(File.Create(Path.Combine(dir.FullName, "p.shp"))))
            using (var shx = new BinaryWriter(File.Create(Path.Combine(dir.FullName, "p.shx"))))
            {
                // Four unused words after each record: only the index knows where the next one starts.
                Header(shp, 50 + points.Length * 18);
                Header(shx, 50 + points.Length * 4);
                for (int i = 0; i < points.Length; i++)
                {
                    shx.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(50 + i * 18));
                    shx.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(10));
                    shp.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(i + 1));
                    shp.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(10));
                    shp.Write(1);
                    shp.Write(points[i][0]);
                    shp.Write(points[i][1]);
                    shp.Write(-1L);
                }
            }
            IFlagged data = DataSource.FromPath(FilePath.Parse(Path.Combine(dir.FullName, "p.shp")));
            IVectorShape shape = ShapeFileFormat.AnyFormat.ReadShapes(data).ReadShapes();
            Rect2d bounds = shape.GetBounds();
            Assert.Equal((1.0, 2.0, 7.0, 3.0), (bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void PolygonShape_OffsetIsTheDistanceToTheNearestEdge()
    {
        var square = new PolygonShape(new[] { new Point2(0, 0), new Point2(4, 0), new Point2(4, 4), new Point2(0, 4) }, false, null, null, null);
        Assert.Equal(2.0, square.Offset(6, 2), 6);
        Assert.Equal(5.0, square.Offset(7, 8), 6);
        Assert.Equal(-1.0, square.Offset(1, 2), 6);
        Assert.Equal(1.0, square.OffsetDetailed(3, 5, out _, out _), 6);
    }

    [Fact]
    public void IntersectExcludeAndScaled_CombineTheDistances()
    {
        IVectorShape box = ShapeBase.Create(Rect2d.FromCorners(0, 0, 10, 10));
        IVectorShape circle = ShapeBase.Create(new Point2(10, 5), 2.0);
        // Intersect keeps the farther distance (UnionShape), Exclude the nearer (IntersectShape, "Shape_Minimum").
        Assert.Equal(8.0, box.Intersect(circle).Offset(0, 5), 6);
        Assert.Equal(1.0, box.Exclude(circle).Offset(13, 5), 6);
        Assert.Equal(-5.0, box.Exclude(circle).Offset(5, 5), 6);
        // Scaled is an OffsetShape: every distance grows by the factor.
        Assert.Equal(4.0, circle.Scaled(2.0).Offset(14, 5), 6);
    }

    [Fact]
    public void Triangulate_SquareWithCentreGivesFourTriangles()
    {
        Point2[] points = { new Point2(0, 0), new Point2(2, 0), new Point2(2, 2), new Point2(0, 2), new Point2(1, 1) };
        Edge[] triangles = PartitionUtil.Triangulate(points);
        Assert.Equal(4, triangles.Length);
        Assert.All(triangles, t => Assert.Contains(4, new[] { t.A, t.B, t.C }));
        Assert.Empty(PartitionUtil.Triangulate(new[] { new Point2(0, 0), new Point2(1, 1) }));
    }

    [Fact]
    public void ResolutionUtil_ComposeAndInvertAgreeWithTransformPoint()
    {
        for (ErrorCode a = ErrorCode.None; a <= ErrorCode.DiagonalInv; a++)
        {
            Assert.Equal(ErrorCode.None, ResolutionUtil.Compose(a, ResolutionUtil.Invert(a)));
            for (ErrorCode b = ErrorCode.None; b <= ErrorCode.DiagonalInv; b++)
            {
                // Compose(a, b) applies a first, then b.
                Size2 p = ResolutionUtil.TransformPoint(3, 1, a);
                Assert.Equal(ResolutionUtil.TransformPoint(p.X, p.Y, b), ResolutionUtil.TransformPoint(3, 1, ResolutionUtil.Compose(a, b)));
            }
        }
        Assert.Equal(new Size2(3, 0), ResolutionUtil.TransformRect(0, 0, ErrorCode.Horizontal, 4, 2));
        Assert.True(ResolutionUtil.SwapsAxes(ErrorCode.Rotate));
    }

    [Fact]
    public void Resolve_FindsAFormatByItsNameIgnoringCase()
    {
        Assert.Same(ShapeFileFormat.JsonFormat, ShapeFileFormat.Resolve("json"));
        Assert.Same(ShapeFileFormat.ShpFormat, ShapeFileFormat.Resolve("SHP"));
        Assert.Same(ShapeFileFormat.AnyFormat, ShapeFileFormat.Resolve(ShapeFileFormat.AnyFormat.Title));
    }

    [Fact]
    public void Triangulator_BuildsEdgesFacesOrPointsByContent()
    {
        IVectorShape outline = new Triangulator(0, 0, 0).AddQuad(0, 0, 4, 2).BuildAuto();
        Rect2d bounds = outline.GetBounds();
        Assert.Equal((0.0, 0.0, 4.0, 2.0), (bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY));
        Assert.Equal(2.0, outline.Offset(6, 1), 6);
        Assert.Equal(1.0, System.Math.Abs(outline.Offset(1, 1)), 6);

        IVectorShape cloud = new Triangulator(0, 0, 0).AddPoint(0, 0).AddPoint(10, 0).BuildAuto();
        Assert.Equal(3.0, cloud.Offset(10, 3), 6);

        IVectorShape mesh = new Triangulator(0, 0, 0).AddPoint(0, 0).AddPoint(4, 0).AddPoint(0, 4).AddFace(0, 1, 2).BuildAuto();
        Assert.Equal(1.0, mesh.Offset(-1, 1), 6);
        Assert.Null(new Triangulator(0, 0, 0).BuildTriangulation());
    }

    [Fact]
    public void Triangulator_KeepsItsSurfaceAcrossAReset()
    {
        var triangulator = new Triangulator(0, 0, 0).SetSurface(CoordinateTransformation.Create(CoordinateSystem.WGS84, CoordinateSystem.PseudoMercator));
        triangulator.AddPoint(0, 0).Reset().AddPoint(0, 0).AddPoint(0.001, 0);
        Assert.Equal(2, triangulator.PointCount);
    }

    [Fact]
    public void Resample_TurnsRunsAndFacesIntoSegmentsAndFindsTheRunsOfAPolyline()
    {
        IVectorShape polyline = new Triangulator(0, 0, 0).AddPoint(0, 0).AddPoint(4, 0).AddPoint(4, 4).AddEdge(0, 1).AddEdge(1, 2).BuildWithEdgeFlips(false);
        IVectorShape mesh = new Triangulator(0, 0, 0).AddPoint(0, 0).AddPoint(4, 0).AddPoint(0, 4).AddFace(0, 1, 2).BuildAuto();
        Assert.Single(polyline.GetAllRuns());
        // A repeated edge is dropped, so the run is still built.
        Assert.Single(new Triangulator(0, 0, 0).AddPoint(0, 0).AddPoint(4, 0).AddPoint(4, 4).AddEdge(0, 1).AddEdge(0, 1).AddEdge(1, 2).BuildWithEdgeFlips(false).GetAllRuns());
        Assert.Equal(1.0, ((IVectorTransforms)polyline).Resample(Alignment.Segments).Offset(2, -1), 6);
        Assert.Equal(1.0, ((IVectorTransforms)mesh).Resample(Alignment.Segments).Offset(-1, 1), 6);
    }

    [Fact]
    public void Resample_OfAGeoJsonGroupResamplesItsMembers()
    {
        byte[] json = System.Text.Encoding.UTF8.GetBytes("{\"type\":\"Polygon\",\"coordinates\":[[[0,0],[4,0],[4,2],[0,2],[0,0]]]}");
        IVectorShape group = ShapeFileFormat.JsonFormat.ReadShapes(DataSource.FromBytes((sbyte[])(System.Array)json)).ReadShapes();
        // The polygon's ring, resampled to segments: 1 from the top edge.
        Assert.Equal(1.0, ((IVectorTransforms)group).Resample(Alignment.Segments).Offset(2, 3), 6);
    }

    [Fact]
    public void HullBuilder_BuildsADepthPlaneAndOneSidePlanePerHullEdge()
    {
        var points = new ArrayList<Vector3>(8);
        foreach (var (x, y, z) in new[] { (0.0, 0.0, 1.0), (4.0, 0.0, 2.0), (4.0, 4.0, 5.0), (0.0, 4.0, 1.0), (2.0, 2.0, 3.0), (2.0, 0.0, 1.0) })
            points.Add(new Vector3(x, y, z));
        var hull = new HullBuilder();
        hull.BuildSegments(points);
        // The centre and the collinear (2, 0) are not hull corners: four sides plus the far plane.
        Assert.Equal(5, hull.SegmentCount);
        // The centre lies 2 from every side, all on the same side of the planes.
        var centre = new Vector3(2, 2, 0);
        for (int i = 1; i < hull.SegmentCount; i++)
            Assert.Equal(2.0 * System.Math.Sign(hull.Seek(1).Distance(centre)), hull.Seek(i).Distance(centre), 6);
        hull.BuildSegments(new ArrayList<Vector3>(2));
        Assert.Equal(0, hull.SegmentCount);
    }

    [Fact]
    public void LasReader_ReadsScaledPointRecordsAsAPointMesh()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            string file = Path.Combine(dir.FullName, "a.las");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("LASF"));
                w.Write(new byte[92]);
                w.Write(200u);
                w.Write(0);
                w.Write((byte)2);
                w.Write((short)26);
                w.Write(2);
                w.Write(new byte[20]);
                foreach (double v in new[] { 0.01, 0.01, 0.01, 100.0, 200.0, 0.0 })
                    w.Write(v);
                w.Write(new byte[200 - 179]);
                foreach (var (x, y, z) in new[] { (100, 200, 300), (-100, 0, 50) })
                {
                    w.Write(x); w.Write(y); w.Write(z);
                    w.Write((short)0); w.Write((byte)0); w.Write((byte)2); w.Write(0);
                    w.Write((short)-1); w.Write((short)0); w.Write((short)0);
                }
            }
            IModelNode model = new LasReader(DataSource.FromPath(FilePath.Parse(file))).GetRoot();
            Assert.Equal(1, model.Flags);
            Assert.Equal(2, model.GetPart(0).Geometry.ComponentSize);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void LasReader_ReadsTheLargePointCountOfFormat6()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            // A LAS 1.4 header (375 bytes): formats 6 to 10 leave the legacy count at 107 zero and
            // give the count as 64 bits at 247.
            string file = Path.Combine(dir.FullName, "a.las");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("LASF"));
                w.Write(new byte[92]);
                w.Write(375u);
                w.Write(0);
                w.Write((byte)6);
                w.Write((short)30);
                w.Write(0);
                w.Write(new byte[20]);
                foreach (double v in new[] { 0.01, 0.01, 0.01, 100.0, 200.0, 0.0 })
                    w.Write(v);
                w.Write(new byte[68]);
                w.Write(2L);
                w.Write(new byte[375 - 255]);
                foreach (var (x, y, z) in new[] { (100, 200, 300), (-100, 0, 50) })
                {
                    w.Write(x); w.Write(y); w.Write(z);
                    w.Write((short)0); w.Write((short)0); w.Write((byte)2);
                    w.Write(new byte[13]);
                }
            }
            var reader = new LasReader(DataSource.FromPath(FilePath.Parse(file)));
            reader.GetRoot();
            Assert.Equal(99.0, reader.Bounds.MinX, 6);
            Assert.Equal(101.0, reader.Bounds.MaxX, 6);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void TriangleSegmentAndIndexTrees_FindTheNearestItem()
    {
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0.5, 0.5, 0.5) };
        var triangles = new TriangleTree(points, new[] { new Edge(0, 1, 2) }, 1);
        Assert.Equal(0.25, triangles.Cost(0, new Vector3(0.2, 0.2, 0.25)), 6);
        Assert.Equal(0.5, triangles.Cost(0, new Vector3(1.5, 0, 0)), 6);
        var nearest = new IndexTree(points);
        for (int i = 0; i < points.Length; i++)
            nearest.Insert(i);
        Assert.Equal(0.1, nearest.Cost(0, new Vector3(0.5, 0.5, 0.6)), 6);
        var segments = new SegmentTree(points, new[] { new Size2(0, 1), new Size2(1, 2) }, 2);
        Assert.Equal(0.3, segments.Cost(0, new Vector3(0.5, -0.3, 0)), 6);
    }

    [Fact]
    public void ReadShapes_ShapefilePolygonRecordBecomesAnArea()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            double[] ring = { 0, 0, 0, 4, 4, 4, 4, 0, 0, 0 };
            int words = (4 + 4 + 32 + 4 + 4 + 4 + ring.Length * 8) / 2;
            using (var shp = new BinaryWriter(File.Create(Path.Combine(dir.FullName, "p.shp"))))
            using (var shx = new BinaryWriter(File.Create(Path.Combine(dir.FullName, "p.shx"))))
            {
                Header(shp, 50 + 4 + words, 5);
                Header(shx, 50 + 4, 5);
                shx.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(50));
                shx.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(words));
                shp.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(1));
                shp.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(words));
                shp.Write(5);
                foreach (double v in new double[] { 0, 0, 4, 4 })
                    shp.Write(v);
                shp.Write(1);
                shp.Write(ring.Length / 2);
                shp.Write(0);
                foreach (double v in ring)
                    shp.Write(v);
            }
            IVectorShape shape = ShapeFileFormat.ShpFormat.ReadShapes(DataSource.FromPath(FilePath.Parse(Path.Combine(dir.FullName, "p.shp")))).ReadShapes();
            Rect2d bounds = shape.GetBounds();
            Assert.Equal((0.0, 0.0, 4.0, 4.0), (bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY));
            Assert.Equal(2.0, shape.Offset(6, 2), 6);
            Assert.Equal(-1.0, shape.Offset(1, 2), 6);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void ShapeTiles_RasterizeTheSampleWithASoftBorder()
    {
        // A heightmap brush shape routes its box through the contour factory to a ramp renderer.
        Shape brush = Shape.FromSample(ShapeBase.Create(Rect2d.FromCorners(0, 0, 10, 10)), new Sample(1000), 2.0);
        HeightmapRegion region = HeightmapRegion.Create(20, 20, BufferOptions.All);
        // Pixel centres run from -4.5 to 14.5.
        Assert.True(brush.Tiles.TryRoute(region, Rect2d.FromCorners(-5, -5, 15, 15)));
        Assert.Equal(1000, region.GetCellAt(10, 10).Elevation);
        Assert.Equal(0, region.GetCellAt(0, 10).Elevation);
        // 0.5 outside with a falloff of 2: 1 - SmoothStep(0.25) keeps 84%.
        Assert.Equal(843, region.GetCellAt(4, 10).Elevation);
        Assert.False(brush.Tiles.TryRoute(region, Rect2d.FromCorners(50, 50, 70, 70)));
        // Contour bands: 0 inside the range, then steps counted from the nearer end, rounded away
        // from zero; without a step only the side.
        Assert.Equal((3, -2, 1), (new ContourRange(Interval.FromBounds(0, 10), 2).IndexOf(15), new ContourRange(Interval.FromBounds(0, 10), 2).IndexOf(-3), new ContourRange(Interval.FromBounds(0, 10)).IndexOf(15)));
    }

    [Fact]
    public void TileQuadtree_SelectsTheSmallestTilesTheShapeTouches()
    {
        IVectorShape box = ShapeBase.Create(Rect2d.FromCorners(10, 10, 100, 100));
        // A flat map has one root tile; halves narrower than 256 are not split off, and
        // neighbouring halves share their edge samples (2^n + 1 wide, as ShapeHeightmap makes it).
        var search = new TileQuadtree(SwitchState.Rect, 1025, 1025, 256);
        Assert.Equal(new[] { new CubemapRect(0, 0, 257, 257, Orientation.Flat) }, search.SelectCandidates(box, 0, null, 100));
        // With no room to refine, the touched root is kept as it is.
        Assert.Equal(new[] { new CubemapRect(0, 0, 1025, 1025, Orientation.Flat) }, search.SelectCandidates(box, 0, null, 1));
        Assert.Empty(search.SelectCandidates(ShapeBase.Create(Rect2d.FromCorners(2000, 0, 2100, 10)), 0, null, 100));
    }

    [Fact]
    public void PointCloud_NearestPointIsFoundAfterTheQuadtreeSplits()
    {
        var random = new System.Random(7);
        var cloud = new Triangulator(0, 0, 0);
        var points = new Point2[200];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = new Point2(random.NextDouble() * 100, random.NextDouble() * 100);
            cloud.AddPoint(points[i].X, points[i].Y);
        }
        IVectorShape shape = cloud.BuildAuto();
        foreach (var (x, y) in new[] { (50.0, 50.0), (-20.0, 130.0), (99.0, 1.0) })
        {
            double nearest = double.MaxValue;
            foreach (Point2 p in points)
                nearest = System.Math.Min(nearest, System.Math.Sqrt((p.X - x) * (p.X - x) + (p.Y - y) * (p.Y - y)));
            Assert.Equal(nearest, shape.Offset(x, y), 9);
        }
    }

    [Fact]
    public void IndexTree_SerializedTreeAnswersTheSameQueries()
    {
        var random = new System.Random(3);
        var points = new Vector3[150];
        for (int i = 0; i < points.Length; i++)
            points[i] = new Vector3(random.NextDouble() * 10, random.NextDouble() * 10, random.NextDouble() * 10);
        var tree = new IndexTree(points);
        for (int i = 0; i < points.Length; i++)
            tree.Insert(i);
        var output = new MemoryDataStream(4096);
        tree.Serialize(new BinaryStream2(output), ShapeFormat.Int);
        var copy = new IndexTree(points);
        copy.Deserialize(new BinaryStream2(MemoryDataStream.FromBytes(output.Buffer.Flip().ToArray())), ShapeFormat.Int);
        foreach (var probe in new[] { new Vector3(5, 5, 5), new Vector3(-3, 12, 4), new Vector3(9, 0.5, 2) })
        {
            double nearest = double.MaxValue;
            foreach (Vector3 p in points)
                nearest = System.Math.Min(nearest, System.Math.Sqrt((p.X - probe.X) * (p.X - probe.X) + (p.Y - probe.Y) * (p.Y - probe.Y) + (p.Z - probe.Z) * (p.Z - probe.Z)));
            Assert.Equal(nearest, tree.Cost(0, probe), 6);
            Assert.Equal(nearest, copy.Cost(0, probe), 6);
        }
    }

    [Fact]
    public void RampRasterizer_ColoursPixelsByTheirDistanceToTheShape()
    {
        long black = PackedColor.FromChannels(0, 0, 0), white = PackedColor.FromChannels(60000, 60000, 60000);
        IRouteQueue<ColorBuffer> queue = ShapeBase.Create(ColorRamp.FromRange(white, black, 0.0, 4.0)).CreateQueue(ShapeBase.Create(Rect2d.FromCorners(0, 0, 10, 10)));
        ColorBuffer tile = ColorBuffer.Create(20, 20);
        // Point visibility samples the pixel corners from -5 to 14 without supersampling.
        Assert.True(queue.TryRoute(tile, Rect2d.FromCorners(-5, -5, 14, 14), 1.0, Visibility.Point));
        Assert.Equal(white, tile.GetPixel(10, 10));
        Assert.Equal(30000, PackedColor.GetRed16(tile.GetPixel(3, 10)), 1.0);
        Assert.Equal(black, tile.GetPixel(0, 10));
    }

    [Fact]
    public void GridRasterizer_DrawsADottedBandInDashesAndGaps()
    {
        long black = PackedColor.FromChannels(0, 0, 0), white = PackedColor.FromChannels(60000, 60000, 60000);
        IRouteQueue<ColorBuffer> queue = ShapeBase.Create(ColorRamp.FromRange(white, black, 0.0, 4.0), DashPattern.Dotted).CreateQueue(ShapeBase.Create(Rect2d.FromCorners(0, 0, 10, 10)));
        ColorBuffer tile = ColorBuffer.Create(20, 20);
        // Area visibility supersamples the band; one pattern slot is one output unit along the edge.
        Assert.True(queue.TryRoute(tile, Rect2d.FromCorners(-5, -5, 14, 14), 1.0, Visibility.Area));
        Assert.Equal(0L, tile.GetPixel(8, 2));
        Assert.NotEqual(0L, tile.GetPixel(9, 2));
    }

    [Fact]
    public void ToPath_SavesACompiledShapeThatReadsBack()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            FilePath file = FilePath.Parse(Path.Combine(dir.FullName, "c.csh"));
            ShapeBase.Create(new Point2(3, 4), 2.0).ToPath(file).Execute(null);
            // The automatic format picks the compiled shape format by its extension.
            IVectorShape shape = ShapeFileFormat.AnyFormat.ReadShapes(DataSource.FromPath(file)).ReadShapes();
            Assert.Equal(3.0, shape.Offset(8, 4), 6);
            Assert.Equal(-2.0, shape.Offset(3, 4), 6);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void MapShape_MovedShapeKeepsItsRampBoundToTheNewOutline()
    {
        long black = PackedColor.FromChannels(0, 0, 0), white = PackedColor.FromChannels(60000, 60000, 60000);
        MapShape map = MapShape.Create(ShapeBase.Create(Rect2d.FromCorners(0, 0, 4, 4)), 3).CreateRamped(ColorRamp.FromRange(white, black, 0.0, 1.0));
        MapShape moved = map.CreateFrom(ShapeBase.Create(Rect2d.FromCorners(10, 0, 14, 4)));
        Assert.Same(map, map.CreateFrom(map.Shape3));
        Assert.Equal(3, moved.Layer);
        ColorBuffer tile = ColorBuffer.Create(16, 4);
        Assert.True(moved.Ramp.TryRoute(tile, Rect2d.FromCorners(0, 0, 15, 3), 1.0, Visibility.Point));
        Assert.Equal(white, tile.GetPixel(12, 2));
        Assert.Equal(black, tile.GetPixel(2, 2));
    }

    [Fact]
    public void ReadSkipFilters_RoundTripThroughTheFilterGrammar()
    {
        Assert.Same(ReadSkipFilter.SkipFilter, ReadSkipFilter.Instances.FromValue(ReadSkipFilter.SkipFilter.ToConfig()));
        Assert.Same(ReadSkipFilter.ReadFilter, ReadSkipFilter.Instances.FromValue(ReadSkipFilter.ReadFilter.ToConfig()));
        Assert.False(ReadSkipFilter.SkipFilter.Check(null));
        // Modifiers: the identity gives way to what it is combined with; Set masks the value kinds.
        IRouteKey set = ModifierBase.Identity.ExtendStyle(StyleFlags2.Custom);
        Assert.IsType<SetModifier>(set);
        Assert.Equal(StyleFlags2.Custom, set.ReplaceStyle(0, StyleFlags2.All));
        // Like applying them in turn, two Sets keep only the value kinds both allow.
        IRouteKey both = set.Combine(ModifierBase.Identity.ExtendStyle(StyleFlags2.Custom | StyleFlags2.Elevation));
        Assert.Equal(StyleFlags2.Custom, both.ReplaceStyle(0, StyleFlags2.All));
        Assert.Equal(StyleFlags2.Custom, set.ExtendStyle(StyleFlags2.Custom | StyleFlags2.Elevation).ReplaceStyle(0, StyleFlags2.All));
        // Two names combine into a sequence rather than handing the call back and forth.
        Assert.IsType<SequenceModifier>(ModifierBase.Identity.WithName("a").Combine(ModifierBase.Identity.WithName("b")));
    }

    private static IVectorShape Cube()
    {
        var faces = new IVectorShape[6];
        faces[(int)Orientation.PositiveZ] = ShapeBase.Create(Rect2d.FromCorners(0, 0, 10, 10));
        faces[(int)Orientation.NegativeX] = ShapeBase.Create(new Point2(5, 5), 2.0);
        return new CubeShape(null, 0, null, null, faces);
    }

    [Fact]
    public void CubeShape_SavedFacesReadBackAndScaleOneByOne()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            FilePath file = FilePath.Parse(Path.Combine(dir.FullName, "cube.csh"));
            Cube().ToPath(file).Execute(null);
            IVectorShape cube = ShapeFileFormat.AnyFormat.ReadShapes(DataSource.FromPath(file)).GetShape();
            Assert.Equal(Alignment.Cubemap, cube.Mode);
            Assert.Equal(3.0, cube.WithMode(Orientation.NegativeX).Offset(10, 5), 6);
            Assert.Null(cube.WithMode(Orientation.PositiveX));
            Assert.Equal(6.0, cube.Scaled(1.0).WithMode(Orientation.PositiveZ).Offset(15, 5), 6);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void CubeShape_FacesAreItsChildrenAndExcludingFromAnEmptyFaceLeavesItEmpty()
    {
        var cube = (CubeShape)Cube();
        Assert.Equal(2, cube.ChildCount2);
        Assert.Equal(1, cube.ModeIndex(Orientation.PositiveZ));
        Assert.Equal(3.0, cube.ChildAt(0).Offset(10, 5), 6);
        var faces = new IVectorShape[6];
        faces[(int)Orientation.PositiveX] = ShapeBase.Create(Rect2d.FromCorners(0, 0, 10, 10));
        Assert.Null(cube.Exclude(new CubeShape(null, 0, null, null, faces)).WithMode(Orientation.PositiveX));
    }

    [Fact]
    public void CubeShape_FaceExtrusionThatFailsLeavesACubeWithoutFaces()
    {
        // A rectangle without a geographic or projected system cannot be extruded onto the faces.
        var cube = (CubeShape)((IVectorTransforms)ShapeBase.Create(Rect2d.FromCorners(0, 0, 10, 10))).Rotate(0);
        Assert.Equal(0, cube.ChildCount2);
        Assert.Null(cube.WithMode(Orientation.PositiveZ));
    }

    [Fact]
    public void CubeShapeTiles_RouteEachFaceToItsOwnRasterizer()
    {
        Shape brush = Shape.FromSample(Cube(), new Sample(1000), 2.0);
        Assert.IsType<CompositeRasterizer<HeightmapRegion>>(brush.Tiles);
        HeightmapRegion region = HeightmapRegion.Create(20, 20, BufferOptions.All);
        Rect2d bounds = Rect2d.FromCorners(-5, -5, 15, 15);
        Assert.True(brush.Tiles.TryRoute(region, bounds, 1, Visibility.Area, Orientation.PositiveZ));
        Assert.Equal(1000, region.GetCellAt(10, 10).Elevation);
        // A face without a shape, or no face at all, draws nothing.
        Assert.False(brush.Tiles.TryRoute(region, bounds, 1, Visibility.Area, Orientation.PositiveX));
        Assert.False(brush.Tiles.TryRoute(region, bounds));
        // The circle face lies 3 from (10, 5): outside the falloff of 2.
        Assert.True(brush.Tiles.TryRoute(region, bounds, 1, Visibility.Area, Orientation.NegativeX));
        Assert.Equal(0, region.GetCellAt(15, 10).Elevation);
        Assert.Equal(1000, region.GetCellAt(10, 10).Elevation);
    }

    [Fact]
    public void ReadShapes_ShapefilePointZKeepsItsElevationByDefault()
    {
        DirectoryInfo dir = Directory.CreateTempSubdirectory();
        try
        {
            // One PointZ record (type 11): x, y, z, m. ReadShapes asks for elevations by default.
            using (var shp = new BinaryWriter(File.Create(Path.Combine(dir.FullName, "p.shp"))))
            {
                Header(shp, 50 + 4 + 18, 11);
                shp.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(1));
                shp.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(18));
                shp.Write(11);
                foreach (double v in new double[] { 1, 2, 5, 0 })
                    shp.Write(v);
            }
            IVectorShape shape = ShapeFileFormat.ShpFormat.ReadShapes(DataSource.FromPath(FilePath.Parse(Path.Combine(dir.FullName, "p.shp")))).GetShape();
            Assert.Equal(5.0, shape.Weight(0, StyleFlags2.Elevation));
        }
        finally
        {
            dir.Delete(true);
        }
    }
}
