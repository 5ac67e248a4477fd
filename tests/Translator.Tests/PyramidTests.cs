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
            created.Draw(Orientation.NegZ, 1, 0, 1, ColorBuffer.Create(256, 256));
            created.Flush();
            created.Dispose();

            IPyramidDataset opened = PixelPyramidBase.DatasetCache.Open(path, true);
            Assert.Equal((1024, 256, 2), (opened.Width, opened.Top, opened.Left));
            ColorBuffer tile = ColorBuffer.Create(256, 256);
            Assert.Equal(Result.Nothing, opened.Render(new PatchKey(Orientation.NegZ, 1, 0, 0), tile));
            Assert.Equal(Result.ReadOnly, opened.Render(new PatchKey(Orientation.NegZ, 1, 0, 1), tile));
            opened.Dispose();
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void PyramidLayout_LevelsHalveAndTilesStayInsideTheirLevel()
    {
        PyramidSourceData pyramid = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).BuildTileRange(0L, 0L);
        Assert.Equal(256, pyramid.GetLevelWidth(0));
        Assert.Equal(1024, pyramid.GetLevelWidth());
        Assert.True(pyramid.IsTileAvailable(Orientation.PosX, 1, 1, 1));
        Assert.False(pyramid.IsTileAvailable(Orientation.PosX, 1, 2, 0));
        Assert.False(pyramid.IsTileAvailable(Orientation.PosX, 3, 0, 0));
    }

    [Fact]
    public void CubeFormatters_RoundTripInBinary()
    {
        MemoryDataStream output = new MemoryDataStream(64);
        BinaryStream2 writer = new BinaryStream2(output);
        new CubemapPointFormatter().WriteValue(writer, new CubeCoord(7, 9, Orientation.NegX));
        new IntBox3Formatter().Serialize(writer, new CubeBounds(1, 2, 3, 4, 5, 6));
        BinaryStream2 reader = new BinaryStream2(MemoryDataStream.FromBytes(output.Buffer.Flip().ToArray()));
        CubeCoord coord = new CubemapPointFormatter().ReadValue(reader);
        Assert.Equal((7, 9, Orientation.NegX), (coord.X, coord.Y, coord.Face));
        CubeBounds box = new IntBox3Formatter().Deserialize(reader);
        Assert.Equal((1, 3, 6), (box.MinX, box.MinZ, box.MaxZ));
        Assert.Equal(7, new CubemapPointFormatter().Read(ArrayReader.Null, new CubeCoord(7, 0, Orientation.PosX)).X);
    }

    [Fact]
    public void Blend_AddsTheTilesOfTwoPyramids()
    {
        long red = PackedColor.FromChannels(20000, 0, 0), blue = PackedColor.FromChannels(0, 0, 30000);
        PyramidSourceData a = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(red);
        PyramidSourceData b = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(blue);
        PyramidSourceData blended = a.Blend(b, BlendMode4.Add);
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        Assert.Equal(Result.Filled, blended.Render(new PatchKey(Orientation.PosZ, 1, 1, 0), tile));
        long pixel = tile.GetPixel(10, 10);
        Assert.Equal((20000, 30000), (PackedColor.GetRed16(pixel), PackedColor.GetBlue16(pixel)));
    }

    [Fact]
    public void DownsampleTileSource_MergesFinerTilesAndCutsCoarserOnes()
    {
        long red = PackedColor.FromChannels(50000, 0, 0);
        PyramidSourceData source = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(red);
        ColorBuffer big = ColorBuffer.Create(512, 512);
        Assert.Equal(Result.Ok, new DownsampleTileSource(source, 512).Render(new PatchKey(Orientation.PosX, 0, 0, 0), big));
        Assert.Equal(red, big.GetPixel(511, 300));
        ColorBuffer small = ColorBuffer.Create(128, 128);
        Assert.Equal(Result.Ok, new DownsampleTileSource(source, 128).Render(new PatchKey(Orientation.PosX, 2, 3, 1), small));
        Assert.Equal(red, small.GetPixel(127, 0));
    }

    [Fact]
    public void ShadowTileSource_PadsTilesFromTheSource()
    {
        long blue = PackedColor.FromChannels(0, 0, 50000);
        PyramidSourceData source = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(blue);
        ShadowTileSource padded = new ShadowTileSource(source, 2);
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        Assert.Equal(Result.Ok, padded.Render(new PatchKey(Orientation.NegY, 1, 0, 1), tile));
        Assert.Equal(blue, tile.GetPixel(0, 0));
        Assert.Equal(blue, tile.GetPixel(255, 128));
    }

    [Fact]
    public void CreateView_PassesEachRenderedTileToTheCallback()
    {
        long red = PackedColor.FromChannels(50000, 0, 0);
        PyramidSourceData source = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(red);
        var seen = new System.Collections.Generic.List<PatchKey>();
        long pixel = 0;
        PyramidSourceData view = (PyramidSourceData)source.CreateView((key, result, region, state) =>
        {
            seen.Add(key);
            pixel = region.GetPixel(5, 5);
            Assert.Equal("state", state);
            return Result.Empty;
        }, "state");
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        Assert.Equal(Result.Empty, view.Render(new PatchKey(Orientation.PosZ, 1, 0, 1), tile));
        Assert.Equal(new PatchKey(Orientation.PosZ, 1, 0, 1), Assert.Single(seen));
        Assert.Equal(red, pixel);
    }

    [Fact]
    public void DownsampledLevel_AddsFinerLevelsFromTheBaseLevel()
    {
        long green = PackedColor.FromChannels(0, 40000, 0);
        PyramidSourceData source = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(green);
        DownsampledLevel finer = new DownsampledLevel(source, 1024);
        Assert.Equal(source.Height + 1, finer.Height);
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        Assert.Equal(Result.Ok, finer.Render(new PatchKey(Orientation.PosX, 2, 3, 2), tile));
        Assert.Equal(40000, PackedColor.GetGreen16(tile.GetPixel(128, 128)));
    }
}
