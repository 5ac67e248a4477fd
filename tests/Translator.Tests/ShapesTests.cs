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

    /// <summary>A shapefile header (100 bytes) for point records; lengths are in 16-bit words.</summary>
    private static void Header(BinaryWriter w, int words)
    {
        foreach (int v in new[] { 9994, 0, 0, 0, 0, 0, words })
            w.Write(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(v));
        w.Write(1000);
        w.Write(1);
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
}
