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
}
