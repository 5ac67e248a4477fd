using Xunit;

public class PyramidTests
{
    [Fact]
    public void ConstantPyramid_FillsPolesAndAveragesTheOtherFaces()
    {
        long red = PackedColor.FromChannels(60000, 0, 0), blue = PackedColor.FromChannels(0, 0, 60000);
        PyramidSourceData pyramid = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).BuildTileRange(red, blue);
        Assert.Equal(3, pyramid.Height);
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        Assert.Equal(Result.Complete, pyramid.Render(new PatchKey(Orientation.PosY, 2, 3, 1), tile));
        Assert.Equal(red, tile.GetPixel(255, 255));
        pyramid.Render(new PatchKey(Orientation.NegY, 0, 0, 0), tile);
        Assert.Equal(blue, tile.GetPixel(0, 0));
        pyramid.Render(new PatchKey(Orientation.PosX, 1, 1, 0), tile);
        Assert.Equal(30000, PackedColor.GetRed16(tile.GetPixel(7, 7)));
        // A tile outside its level is missing.
        Assert.Equal(Result.Missing, pyramid.Render(new PatchKey(Orientation.PosX, 1, 2, 0), tile));
    }

    [Fact]
    public void MemoryPyramid_EmptyTilesKeepIndexEntriesWithoutData()
    {
        PyramidSourceData pyramid = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).BuildPyramid();
        ColorBuffer empty = ColorBuffer.Create(256, 256);
        empty.FillRect(0, 0, 256, 256, 0L);
        PatchKey key = new PatchKey(Orientation.NegZ, 2, 1, 3);
        pyramid.WriteTile(key, empty);
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        Assert.Equal(Result.ReadOnly, pyramid.Render(key, tile));
        // Its ancestors gained entries too, and the sibling did not.
        Assert.Equal(Result.ReadOnly, pyramid.Render(new PatchKey(Orientation.NegZ, 1, 0, 1), tile));
        Assert.Equal(Result.Nothing, pyramid.Render(new PatchKey(Orientation.NegZ, 2, 0, 3), tile));
        // Clearing the only child removes the chain of ancestors.
        pyramid.WriteTile(key, null);
        Assert.Equal(Result.Nothing, pyramid.Render(key, tile));
        Assert.Equal(Result.Nothing, pyramid.Render(new PatchKey(Orientation.NegZ, 1, 0, 1), tile));
    }

    [Fact]
    public void CubemapMath_SurfacePointsMapToFacesAndBack()
    {
        const int size = 1024;
        CubeCoord coord = CubemapMath.IntPointToCubeCoord(size, 100, 200, size);
        Assert.Equal(Orientation.PosX, coord.Face);
        Assert.Equal((200, 100), (coord.X, coord.Y));
        Edge back = CubemapMath.FaceToCube(coord, size);
        Assert.Equal((size, 100, 200), (back.X, back.Y, back.Z));
        // An edge point resolves to the first face in X, Y, Z order; an inner point has no face.
        Assert.Equal(Orientation.PosX, CubemapMath.IntPointToCubeCoord(size, size, 5, size).Face);
        Assert.Equal(CubeCoord.Invalid.Face, CubemapMath.IntPointToCubeCoord(5, 5, 5, size).Face);
        // Coordinates past an edge wrap onto the neighbouring face; too far out is undefined.
        Edge wrapped = CubemapMath.FaceToCube(-10, 100, Orientation.NegZ, size);
        Assert.NotEqual(Orientation.NegZ, CubemapMath.IntVectorToCubeCoord(wrapped, size).Face);
        Assert.Equal(Edge.Undefined, CubemapMath.FaceToCube(3 * size, 0, Orientation.NegZ, size));
    }

    [Fact]
    public void TileCoverage_MarksFullRectanglesAndClearsThem()
    {
        TileCoverage coverage = TileCoverage.Create(16, 16);
        Assert.True(coverage.Insert(0, 0, 8, 8));
        Assert.False(coverage.Insert(2, 2, 4, 4));
        Assert.True(coverage.IsInside(7, 7));
        Assert.False(coverage.IsInside(8, 7));
        Assert.Equal(1, coverage.Intersects(1, 1, 2, 2));
        Assert.Equal(-1, coverage.Intersects(9, 9, 2, 2));
        Assert.Equal(0, coverage.Intersects(6, 6, 4, 4));
        Assert.True(coverage.Insert(new CubemapRect(0, 0, 4, 4, Orientation.NegZ)));
        Assert.False(coverage.IsInside(1, 1));
        Assert.True(coverage.IsInside(5, 5));
    }

    [Fact]
    public void Dataset_CreatedOnDisk_ReopensWithItsLayout()
    {
        System.IO.DirectoryInfo dir = System.IO.Directory.CreateTempSubdirectory();
        try
        {
            FilePath path = FilePath.Parse(System.IO.Path.Combine(dir.FullName, "a.pyramid"));
            IPyramidDataset created = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).WithPadding(2).BuildFromDataset(path);
            created.Flush();
            created.Dispose();

            IPyramidDataset opened = PixelPyramidBase.DatasetCache.Open(path, true);
            Assert.Equal((1024, 256, 2), (opened.Width, opened.Top, opened.Left));
            ColorBuffer tile = ColorBuffer.Create(256, 256);
            Assert.Equal(Result.Nothing, opened.Render(new PatchKey(Orientation.NegZ, 1, 0, 0), tile));
            opened.Dispose();
        }
        finally
        {
            dir.Delete(true);
        }
    }
}
