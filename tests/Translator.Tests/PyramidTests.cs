using System;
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
    public void ConstantPyramid_AnOpaqueAndAClearColourAverageToPartialAlpha()
    {
        PyramidSourceData pyramid = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTileRange(PackedColor.FromChannels(60000, 0, 0), 0L);
        Assert.Equal(Fit.Alpha, pyramid.Surface);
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
        PyramidSourceData blended = a.Blend(b, ColorOperation.Add);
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

    private sealed class Tally : IProgress
    {
        public long Total, Done;
        public void AddTotal(long size) => Total += size;
        public void AddDone(long size) => Done += size;
        public void ReportError(ErrorInfo error) => throw new InvalidOperationException(error.ToString());
    }

    [Fact]
    public void CreateMosaic_CopiesTheGivenKeysOnlyOrElseTheWholePyramidAndFinishesItsProgress()
    {
        PyramidSourceData source = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(PackedColor.FromChannels(50000, 0, 0));
        var seen = new System.Collections.Generic.List<PatchKey>();
        PyramidSourceData view = (PyramidSourceData)source.CreateView((key, result, region, state) =>
        {
            seen.Add(key);
            return Result.Empty;
        });
        var keys = new ArrayList<PatchKey>(1);
        keys.Add(new PatchKey(Orientation.PosZ, 0, 0, 0));
        var tally = new Tally();
        ((Operation)view.CreateMosaic(null, 0, keys)).Execute(tally);
        Assert.Equal(new PatchKey(Orientation.PosZ, 0, 0, 0), Assert.Single(seen));
        Assert.Equal(tally.Total, tally.Done);
        // Without keys: the six roots and their four children each.
        seen.Clear();
        tally = new Tally();
        ((Operation)view.CreateMosaic()).Execute(tally);
        Assert.Equal((30, 30L, 30L), (seen.Count, tally.Total, tally.Done));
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

    [Fact]
    public void CoverageTracer_MarksTheTargetBlocksASourceRectangleProjectsTo()
    {
        var cube = new Raster(CoordinateSystem.WGS84, RasterTransform.CreateCube());
        RasterGridPosition grid = RasterGridPosition.CreateDefault(256);
        TileCoverage covered = TileCoverage.Create(grid);
        var tracer = new CoverageTracer(cube.Bind(cube).Compose(grid, grid), covered);
        Assert.False(tracer.Add(CubemapRect.Empty));
        Assert.True(tracer.Add(new CubemapRect(64, 64, 64, 64, Orientation.NegZ)));
        tracer.Run();
        // The same-grid projection covers the rectangle's own blocks, on its own face only.
        Assert.True(covered.IsInside(100, 100, Orientation.NegZ));
        Assert.False(covered.IsInside(200, 200, Orientation.NegZ));
        Assert.False(covered.IsInside(100, 100, Orientation.PosX));
    }

    [Fact]
    public void Save_KeepsTheSourceTilesInPagesOfATileTable()
    {
        long red = PackedColor.FromChannels(20000, 0, 0), blue = PackedColor.FromChannels(0, 0, 30000);
        PyramidSourceData a = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(red);
        PyramidSourceData cached = a.Blend(PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(blue), ColorOperation.Add).Save();
        Assert.IsType<WriteBuffer>(cached);
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        Assert.Equal(Result.Filled, cached.Render(new PatchKey(Orientation.PosX, 1, 1, 0), tile));
        Assert.Equal(red | blue, tile.GetPixel(3, 3));
        Assert.Equal(Result.Filled, cached.Render(new PatchKey(Orientation.PosX, 1, 1, 0), tile));
        Assert.NotEqual(Result.Filled, cached.Render(new PatchKey(Orientation.PosX, 1, 2, 0), tile));
    }

    // A 24-bit BMP of one colour, as a tile server would send it.
    static byte[] Bmp(int size, byte r, byte g, byte b)
    {
        int row = (size * 3 + 3) & ~3;
        byte[] data = new byte[54 + row * size];
        data[0] = (byte)'B';
        data[1] = (byte)'M';
        BitConverter.GetBytes(data.Length).CopyTo(data, 2);
        BitConverter.GetBytes(54).CopyTo(data, 10);
        BitConverter.GetBytes(40).CopyTo(data, 14);
        BitConverter.GetBytes(size).CopyTo(data, 18);
        BitConverter.GetBytes(size).CopyTo(data, 22);
        data[26] = 1;
        data[28] = 24;
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                data[54 + y * row + x * 3] = b;
                data[55 + y * row + x * 3] = g;
                data[56 + y * row + x * 3] = r;
            }
        return data;
    }

    [Fact]
    public void UrlPyramid_FetchesTilesFromATileServerAndTakesA400AsMissing()
    {
        byte[] body = Bmp(16, 255, 0, 0);
        var requests = new System.Collections.Concurrent.ConcurrentQueue<string>();
        var http = LocalHttp.Serve(context =>
        {
            requests.Enqueue(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
            if (context.Request.Url.AbsolutePath == "/1/1/0.bmp" || context.Request.Url.AbsolutePath == "/2/0/0.bmp")
                context.Response.OutputStream.Write(body);
            else
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/1/0/0.bmp" ? 400 : 500;
        }, out string root);
        try
        {
            // Without a client of its own the pyramid uses the program's default web client.
            PyramidSourceData tiles = new UrlTilePyramid(UrlTemplate.Compile(root + "{0}/{1}/{2}.bmp"), 16, 3, Priority2.Tiled);
            ColorBuffer tile = ColorBuffer.Create(16, 16);
            Assert.Equal(Result.Ok, tiles.Render(new PatchKey(Orientation.NegZ, 1, 1, 0), tile));
            Assert.Equal(65535, PackedColor.GetRed16(tile.GetPixel(5, 5)));
            // 400 means no such tile, any other failure is an error; the finest level is fetched too.
            Assert.Equal(Result.Empty, tiles.Render(new PatchKey(Orientation.NegZ, 1, 0, 0), tile));
            Assert.Equal(Result.Error, tiles.Render(new PatchKey(Orientation.NegZ, 1, 0, 1), tile));
            Assert.Equal(Result.Ok, tiles.Render(new PatchKey(Orientation.NegZ, 2, 0, 0), tile));
            Assert.Equal(new[] { "GET /1/1/0.bmp", "GET /1/0/0.bmp", "GET /1/0/1.bmp", "GET /2/0/0.bmp" }, requests.ToArray());
        }
        finally
        {
            http.Stop();
            http.Close();
        }
    }

    [Fact]
    public void UrlPyramid_TakesAServerThatCannotBeReachedAsAnError()
    {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        PyramidSourceData tiles = new UrlTilePyramid(UrlTemplate.Compile("http://127.0.0.1:" + port + "/{0}/{1}/{2}.bmp"), 16, 3, Priority2.Tiled);
        Assert.Equal(Result.Error, tiles.Render(new PatchKey(Orientation.NegZ, 1, 0, 0), ColorBuffer.Create(16, 16)));
    }

    [Fact]
    public void UrlPyramidBoundingBox_AsksForMinXMinYMaxXMaxY()
    {
        var queries = new System.Collections.Concurrent.ConcurrentQueue<string>();
        var http = LocalHttp.Serve(context =>
        {
            queries.Enqueue(context.Request.Url.Query);
            context.Response.StatusCode = 404;
        }, out string root);
        try
        {
            PyramidSourceData tiles = new UrlTilePyramid(UrlTemplate.Compile(root + "wms?bbox={1},{2},{3},{4}"), 16, 3, Priority2.BoundingBox, default(Fit), Raster.WebMercator);
            tiles.Render(new PatchKey(Orientation.NegZ, 1, 0, 0), ColorBuffer.Create(16, 16));
            Assert.Equal(new[] { "?bbox=-20037508.342789244,0,0,20037508.342789244" }, queries.ToArray());
        }
        finally
        {
            http.Stop();
            http.Close();
        }
    }

    [Fact]
    public void FindZoomLevel_PicksTheCubeSizeWhoseScaleIsClosestToTheSource()
    {
        // 360 degrees over 2700 samples: about 14.8 km a sample at the centre, between the
        // 513 (17.6 km) and 1025 (8.8 km) cubes, and nearer the first.
        var raster = new Raster(CoordinateSystem.WGS84, RasterTransform.CreateFromExtent(-180, 90, 180, -90, 2700, 1350));
        ILayerCanvas canvas = BaseLayer.Create(2700, 1350, Visibility.Point).Georef(raster).Range(new VerticalRange(0, 10)).Constant(new Sample(0), BufferOptions.Elevation);
        Assert.Equal(513, canvas.FindZoomLevel(out DoubleVector4 range));
        Assert.Equal((513.0, 1025.0), (range.X, range.Z));
        Assert.True(range.Y > 14000 && range.W < 14000);
        Assert.Same(UnitOfMeasure.Metre, canvas.GetVerticalUnit());
        // Without a georeference there is nothing to measure.
        ILayerCanvas plain = BaseLayer.Create(64, 64, Visibility.Point).Range(new VerticalRange(0, 10)).Constant(new Sample(0), BufferOptions.Elevation);
        Assert.Equal(0, plain.FindZoomLevel(out range));
        Assert.Null(plain.GetFullResolutionView());
    }

    [Fact]
    public void MapShapes_PaintStoredShapesIntoTheTilesTheyCoverUntilTouchedAgain()
    {
        IShapeTileSource view = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).WithGeoref(Raster.WebMercator).BuildView();
        // A 5000 km square north-east of (0, 0), in web-mercator metres, shown at any resolution.
        IVectorShape square = ShapeBase.Create(Rect2d.FromCorners(0, 0, 5e6, 5e6), CoordinateSystem.PseudoMercator);
        MapShape stored = view.Store(MapShape.Create(square).WithGradient(Interval.Unbounded), false);
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        PatchKey key = new PatchKey(view.Layer.PrimaryFace, 2, 2, 1);
        Assert.Equal(Result.Ok, view.Render(key, tile));
        Assert.Equal(-1L, tile.GetPixel(64, 192));
        Assert.Equal(0L, tile.GetPixel(192, 64));
        Assert.Equal(Result.Missing, view.Render(new PatchKey(view.Layer.PrimaryFace, 2, 0, 3), tile));
        view.Touch(stored);
        Assert.Equal(Result.Missing, view.Render(key, tile));
    }

    [Fact]
    public void MapShapes_AdaptedShapeWithoutARampIsStoredInTheViewsSystem()
    {
        IShapeTileSource view = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).WithGeoref(Raster.WebMercator).BuildView();
        MapShape stored = view.Store(MapShape.Create(ShapeBase.Create(Rect2d.FromCorners(0, 0, 45, 40), CoordinateSystem.WGS84)), true);
        Assert.NotNull(stored.Ramp);
        Assert.Same(Raster.WebMercator.CoordSystem, stored.Shape3.Anchor);
    }

    [Fact]
    public void MapShapes_ASecondShapeIsPaintedWhereItLiesInTheTile()
    {
        IShapeTileSource view = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).WithGeoref(Raster.WebMercator).BuildView();
        view.Store(MapShape.Create(ShapeBase.Create(Rect2d.FromCorners(0, 0, 5e6, 5e6), CoordinateSystem.PseudoMercator)).WithGradient(Interval.Unbounded), false);
        view.Store(MapShape.Create(ShapeBase.Create(Rect2d.FromCorners(5e6, 5e6, 1e7, 1e7), CoordinateSystem.PseudoMercator)).WithGradient(Interval.Unbounded), false);
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        Assert.Equal(Result.Ok, view.Render(new PatchKey(view.Layer.PrimaryFace, 2, 2, 1), tile));
        Assert.Equal((-1L, -1L), (tile.GetPixel(64, 192), tile.GetPixel(192, 64)));
        Assert.Equal((0L, 0L), (tile.GetPixel(64, 64), tile.GetPixel(192, 192)));
    }

    [Fact]
    public void PyramidSource_OpensATileCanvasGeoreferencedInPixelsOfTheFinestLevel()
    {
        RuntimeTests.EnsureTaskPool();
        PyramidSourceData flat = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).WithGeoref(Raster.WebMercator).BuildTile(PackedColor.FromChannels(1, 2, 3));
        var source = new PyramidSource(flat);
        Assert.Equal((1024, 1024), (source.Source8.X, source.Source8.Y));
        Assert.Equal(-20037508.342789244, source.Format.Transform.Project(0, 0).X, 6);
        CanvasBase canvas = source.Open(new BlockBuffer());
        Assert.IsType<TileLayer>(canvas);
        // The canvas takes the pyramid's georeference, rescaled from 2^30 units to its 1024 pixels.
        Point2 centre = canvas.Projection.Transform.Project(512, 512);
        Assert.Equal(0, centre.X, 6);
        Assert.Equal(0, centre.Y, 6);
        canvas.Dispose();
    }

    [Fact]
    public void Unproject_ResamplesAFlatWebMercatorPyramidOntoTheCube()
    {
        long colour = PackedColor.FromChannels(1, 2, 3);
        PyramidSourceData flat = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).WithGeoref(Raster.WebMercator).BuildTile(colour);
        PyramidSourceData cube = flat.Unproject(256, 0, true, true, 1);
        Assert.Equal((SwitchState.Cube, 1), (cube.Layer.Shape, cube.Height));
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        // Longitude 0 at the equator is the centre of NegZ; longitude 90 is the centre of PosX.
        Assert.Equal(Result.Ok, cube.Render(new PatchKey(Orientation.NegZ, 0, 0, 0), tile));
        Assert.Equal(colour, tile.GetPixel(128, 128));
        Assert.Equal(Result.Ok, cube.Render(new PatchKey(Orientation.PosX, 0, 0, 0), tile));
        // Web mercator stops short of the poles, so the polar faces keep a hole at their centre.
        Assert.Equal(Result.Empty, cube.Render(new PatchKey(Orientation.NegY, 0, 0, 0), tile));
        Assert.Equal(0L, tile.GetPixel(128, 128));
    }

    [Fact]
    public void ReprojectTo_DropsTheLevelsAboveTheRangeAndKeepsThemWhenReprojectedAgain()
    {
        PyramidSourceData pyramid = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).BuildPyramid();
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        tile.FillRect(0, 0, 256, 256, 0L);
        pyramid.WriteTile(new PatchKey(Orientation.NegZ, 1, 1, 0), tile);
        PyramidSourceData shifted = pyramid.ReprojectTo(Point.Of(0, 1));
        Assert.Equal((2, 512), (shifted.Height, shifted.Width));
        Assert.Equal(Result.Empty, shifted.Render(new PatchKey(Orientation.NegZ, 1, 1, 0), tile));
        Assert.Equal(Result.Missing, shifted.Render(new PatchKey(Orientation.NegZ, 2, 2, 0), tile));
        // The same shift again is the same pyramid; a value range over all levels keeps the shift.
        Assert.Same(shifted, shifted.ReprojectTo(Point.Of(0, 1)));
        Assert.Equal(2, shifted.Reproject(Interval.Unit).Height);
    }

    [Fact]
    public void ReprojectTo_OfAShiftedPyramidTakesTheLevelsWithinTheShift()
    {
        PyramidSourceData shifted = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).BuildPyramid().ReprojectTo(Point.Of(1, 2));
        PyramidSourceData combined = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).BuildPyramid().ReprojectTo(Point.Of(2, 2));
        // Levels 1..2 of levels 1..2 are level 2 alone, not the shift already applied.
        Assert.Equal(combined.Height, shifted.ReprojectTo(Point.Of(1, 2)).Height);
    }

    [Fact]
    public void Blend_ByDefaultLaysTheSecondPyramidOverTheFirst()
    {
        long red = PackedColor.FromChannels(40000, 0, 0), blue = PackedColor.FromChannels(0, 0, 30000, 32768);
        PyramidSourceData a = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(red);
        PyramidSourceData b = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(blue);
        ColorBuffer tile = ColorBuffer.Create(256, 256);
        a.Blend(b).Render(new PatchKey(Orientation.PosZ, 1, 1, 0), tile);
        long pixel = tile.GetPixel(10, 10);
        Assert.True(PackedColor.GetRed16(pixel) > 0 && PackedColor.GetBlue16(pixel) > 0);
        Assert.Equal(PackedColor.Blend(red, blue), pixel);
    }

    [Fact]
    public void CombineEntry_WithoutUnion_IsEmptyWhereTheSecondPyramidHasNoTile()
    {
        PyramidSourceData a = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(PackedColor.FromChannels(30000, 0, 0));
        PyramidSourceData b = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildPyramid();
        PatchKey key = new PatchKey(Orientation.PosZ, 1, 1, 0);
        b.WriteTile(key, ColorBuffer.Create(256, 256));
        // The blend PyramidNodeSchema builds for a Combine entry with union: false (its schema
        // needs the licence-locked config language).
        Assert.Equal(Result.Empty, a.Blend(b, ColorOperation.Replace, Toggle.Intersect).Render(key, ColorBuffer.Create(256, 256)));
    }

    [Fact]
    public void UrlPyramidFromLevelOne_BuildsLevelZeroFromTheFourServerTilesOfItsFirstLevel()
    {
        var colours = new[] { Bmp(16, 255, 0, 0), Bmp(16, 0, 255, 0), Bmp(16, 0, 0, 255), Bmp(16, 255, 255, 255) };
        var http = LocalHttp.Serve(context =>
        {
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Replace(".bmp", "").Split('/');
            if (parts[0] == "0")
                context.Response.OutputStream.Write(colours[int.Parse(parts[1]) + 2 * int.Parse(parts[2])]);
            else
                context.Response.StatusCode = 404;
        }, out string root);
        try
        {
            PyramidSourceData tiles = new UrlTilePyramid(UrlTemplate.Compile(root + "{0}/{1}/{2}.bmp"), 16, 3, Priority2.TiledFromLevelOne);
            ColorBuffer tile = ColorBuffer.Create(16, 16);
            // The server's first level has 2x2 tiles; each shrinks into one quadrant of level 0.
            Assert.Equal(Result.Ok, tiles.Render(new PatchKey(Orientation.NegZ, 0, 0, 0), tile));
            Assert.Equal((65535, 0), (PackedColor.GetRed16(tile.GetPixel(2, 2)), PackedColor.GetGreen16(tile.GetPixel(2, 2))));
            Assert.Equal((0, 65535), (PackedColor.GetRed16(tile.GetPixel(12, 2)), PackedColor.GetGreen16(tile.GetPixel(12, 2))));
            Assert.Equal(65535, PackedColor.GetBlue16(tile.GetPixel(2, 12)));
            Assert.Equal(65535, PackedColor.GetGreen16(tile.GetPixel(12, 12)));
        }
        finally
        {
            http.Stop();
            http.Close();
        }
    }

    [Fact]
    public void DownsampleTileSource_RetilesABlendedPyramid()
    {
        long red = PackedColor.FromChannels(20000, 0, 0), blue = PackedColor.FromChannels(0, 0, 30000);
        PyramidSourceData a = PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(red);
        PyramidSourceData blended = a.Blend(PixelPyramidBase.Create().WithExtent(512).WithTileSize(256).BuildTile(blue), ColorOperation.Add);
        // Merged from four blended tiles, and cut from a blended tile: both hold the sum.
        ColorBuffer big = ColorBuffer.Create(512, 512);
        Assert.Equal(Result.Ok, new DownsampleTileSource(blended, 512).Render(new PatchKey(Orientation.PosX, 0, 0, 0), big));
        Assert.Equal(red | blue, big.GetPixel(400, 100));
        ColorBuffer small = ColorBuffer.Create(128, 128);
        Assert.Equal(Result.Ok, new DownsampleTileSource(blended, 128).Render(new PatchKey(Orientation.PosX, 2, 3, 1), small));
        Assert.Equal(red | blue, small.GetPixel(5, 5));
    }

    [Fact]
    public void SavedUrlPyramid_FlushReloadsTheTilesItKeeps()
    {
        byte[] current = Bmp(16, 255, 0, 0);
        var http = LocalHttp.Serve(context => context.Response.OutputStream.Write(current), out string root);
        try
        {
            PyramidSourceData tiles = new UrlTilePyramid(UrlTemplate.Compile(root + "{0}/{1}/{2}.bmp"), 16, 3, Priority2.Tiled, default(Fit), null, null, false).Save();
            ColorBuffer tile = ColorBuffer.Create(16, 16);
            PatchKey key = new PatchKey(Orientation.NegZ, 1, 1, 0);
            tiles.Render(key, tile);
            Assert.Equal(65535, PackedColor.GetRed16(tile.GetPixel(5, 5)));
            // The server's tile changes; a flush drops the kept copy, so the next read sees the new one.
            current = Bmp(16, 0, 0, 255);
            tiles.Flush();
            Assert.Equal(Result.Ok, tiles.Render(key, tile));
            Assert.Equal(65535, PackedColor.GetBlue16(tile.GetPixel(5, 5)));
        }
        finally
        {
            http.Stop();
            http.Close();
        }
    }
}
