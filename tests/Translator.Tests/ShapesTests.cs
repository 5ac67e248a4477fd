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
            ShapeFormat2 format = ShapeFormat2.Resolve("auto");
            Assert.Same(ShapeFormat2.AnyFormat, format);
            IVectorShape shape = format.ReadShapes(DataSource.FromPath(FilePath.Parse(file))).ReadShapes();
            Rect2d bounds = shape.GetBounds();
            Assert.Equal((0.0, 0.0, 10.0, 5.0), (bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY));
        }
        finally
        {
            dir.Delete(true);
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
            IVectorShape shape = ShapeFormat2.AnyFormat.ReadShapes(data).ReadShapes();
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
        Assert.Same(ShapeFormat2.JsonFormat, ShapeFormat2.Resolve("json"));
        Assert.Same(ShapeFormat2.ShpFormat, ShapeFormat2.Resolve("SHP"));
        Assert.Same(ShapeFormat2.AnyFormat, ShapeFormat2.Resolve(ShapeFormat2.AnyFormat.Title));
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
            IElementNode2 model = new LasReader(DataSource.FromPath(FilePath.Parse(file))).GetRoot();
            Assert.Equal(1, model.Flags);
            Assert.Equal(2, model.GetPart(0).Geometry.ComponentSize);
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
            IVectorShape shape = ShapeFormat2.ShpFormat.ReadShapes(DataSource.FromPath(FilePath.Parse(Path.Combine(dir.FullName, "p.shp")))).ReadShapes();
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
}
