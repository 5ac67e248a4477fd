using System;
using Xunit;

public class HeightmapTests
{
    [Fact]
    public void BufferOptions_ChannelBitsMatchTheSampleSerializerAndTheLiteralMasks()
    {
        // SampleSerializer writes the mask bits 1, 2, 4, 8 as they are and swaps coverage for 64.
        Assert.Equal(1, (int)BufferOptions.Elevation);
        Assert.Equal(2, (int)BufferOptions.Texture);
        Assert.Equal(4, (int)BufferOptions.Material);
        Assert.Equal(8, (int)BufferOptions.Displacement);
        // The code casts 1073741824 for coverage and 0x4000000F for every channel.
        Assert.Equal(BufferOptions.Coverage, (BufferOptions)1073741824);
        Assert.Equal(BufferOptions.All, (BufferOptions)0x4000000F);
        Assert.Equal(BufferOptions.All, BufferOptions.AllSimple | BufferOptions.Coverage);
        // HeightmapRegion names its rasters by the channel they hold.
        Assert.Equal(BufferOptions.Coverage, BufferOptions.Height);
        Assert.Equal(BufferOptions.Elevation, BufferOptions.Tint);
    }

    [Fact]
    public void MirrorMode_CoveredAndUncoveredTogetherAreMixed()
    {
        // MeasureCoverage ORs the two bits and stops once the result equals Mixed.
        Assert.Equal(MirrorMode.Mixed, MirrorMode.Covered | MirrorMode.Uncovered);
        Assert.Equal(MirrorMode.Full, MirrorMode.Covered);
        Assert.Equal(MirrorMode.Empty, MirrorMode.Uncovered);
    }

    [Fact]
    public void Severity_DatasetModesMatchHowTheDatasetDescribesItself()
    {
        // HeightmapDataset writes None for an unmodified dataset (Open) and Error for a modified one (Update).
        Assert.Equal(Severity.Open, Severity.None);
        Assert.Equal(Severity.Update, Severity.Error);
        Assert.NotEqual(Severity.Create, Severity.Open);
    }

    [Fact]
    public void Visibility_CoverageNamesAreTheTwoFirstCommitStates()
    {
        // Image_Raw_Reader tests (Visibility)1 for point coverage; TileCoverage builds Hidden grids
        // as width by height cells and Visible ones as corner samples.
        Assert.Equal(Visibility.Point, (Visibility)1);
        Assert.Equal(Visibility.Visible, Visibility.Point);
        Assert.Equal(Visibility.Hidden, Visibility.Area);
        Assert.Equal(Visibility.Hidden, default(Visibility));
        // A dataset stores its layout only when it differs from Full, the default point coverage.
        Assert.Equal(Visibility.Point, Visibility.Full);
        // Constant maps that fill to zero report Contained (cells), memory maps without full coverage Clipped (samples).
        Assert.Equal(Visibility.Area, Visibility.Contained);
        Assert.Equal(Visibility.Point, Visibility.Clipped);
    }

    const int One = 1073741823;

    [Fact]
    public void SampleSerializer_WritesOnlyNonDefaultChannelsAndReadsThemBack()
    {
        var output = new MemoryDataStream(256);
        var sample = new Sample(1234, 0x0102030405060708L, 0x11223344L, One / 2, -77);
        Sample.SerializerInstance.Write(new BinaryStream2(output), sample);
        Sample.SerializerInstance.Write(new BinaryStream2(output), Sample.Full);
        sbyte[] bytes = output.Buffer.Flip().ToArray();
        // Flag byte, coverage, elevation, texture, material, displacement; then one flag byte for the full sample.
        Assert.Equal(1 + 4 + 4 + 8 + 8 + 4 + 1, bytes.Length);
        var input = new BinaryStream2(MemoryDataStream.FromBytes(bytes));
        Assert.Equal(sample, Sample.SerializerInstance.Read(input));
        Assert.Equal(Sample.Full, Sample.SerializerInstance.Read(input));
    }

    [Fact]
    public void Sample_BlendLerpSelectAndScaleFollowTheFixedPointRules()
    {
        var a = new Sample(1000, 0L, 0L, One, 0);
        var b = new Sample(3000, 0L, 0L, One, 0);
        Assert.Equal(2000, a.Lerp(b, 32768).Elevation);
        Assert.Equal(a, a.Lerp(b, 0));
        Assert.Equal(3000, a.Lerp(b, 65536).Elevation);
        // A half-covered base lets half of this sample's elevation through.
        Assert.InRange(new Sample(1000).Blend(new Sample(0, 0L, 0L, One / 2, 0)).Elevation, 499, 501);
        Sample cleared = new Sample(5, 0L, 0L, 7, 9).Select(BufferOptions.Elevation | BufferOptions.Coverage);
        Assert.Equal(new Sample(0, 0L, 0L, One, 9), cleared);
        Assert.Equal(BufferOptions.Displacement, cleared.Mask);
        // One / 2 is a hair under half, and the product is truncated.
        Assert.Equal(499, new Sample(1000).Scale(One / 2).Elevation);
    }

    [Fact]
    public void Sample_WithTextureAndWithMaterialReplaceTheirOwnChannel()
    {
        var sample = new Sample(5, 1L, 2L, One, 0);
        Assert.Equal(new Sample(5, 9L, 2L, One, 0), sample.WithTexture(9L));
        Assert.Equal(new Sample(5, 1L, 9L, One, 0), sample.WithMaterial(9L));
    }

    [Fact]
    public void LodCodec_LevelsNestByThreeAndParentsUndoChildren()
    {
        LodTile root = LodCodec.DecodeTile(0);
        Assert.Equal(8388608, LodCodec.CellSize(0));
        long child = LodCodec.ParentKey(0, 3);
        Assert.Equal(3L << 44 | 1L << 22 | 1L, child);
        Assert.Equal(0L, LodCodec.ParentOf(child));
        Assert.Equal(-1L, LodCodec.ParentOf(0));
        long grandchild = LodCodec.ParentKey(child, 2);
        Assert.Equal(child, LodCodec.ParentOf(grandchild));
        Assert.Equal(4194304, LodCodec.CellSize(LodCodec.LevelBase(4)));
        long tagged = LodCodec.WithLevel(grandchild, Orientation.PositiveX);
        Assert.Equal(Orientation.PositiveX, LodCodec.LevelOf(tagged));
        Assert.Equal(grandchild, LodCodec.StripLevel(tagged));
        Assert.Equal(LodCodec.WithLevel(child, Orientation.PositiveX), LodCodec.Normalize(tagged));
        Assert.Equal(-1L, LodCodec.ParentKey(67L << 44, 0));
    }

    [Fact]
    public void HeightmapRegion_FillMeasureSubregionAndClearOutside()
    {
        HeightmapRegion region = HeightmapRegion.Create(4, 4, BufferOptions.All);
        region.FillWith(new Sample(500));
        Assert.Equal(MirrorMode.Full, region.MeasureCoverage());
        region.FillWith(new Sample(0, 0L, 0L, 0, 0), 0, 0, 2, 4);
        Assert.Equal(MirrorMode.Mixed, region.MeasureCoverage());
        Assert.Equal(MirrorMode.Empty, region.MeasureCoverage(0, 0, 2, 4));
        HeightmapRegion right = region.Subregion(2, 0, 2, 4);
        Assert.Equal(500, right.GetCellAt(0, 0).Elevation);
        right.SetCellAt(1, 1, new Sample(42));
        Assert.Equal(42, region.GetCellAt(3, 1).Elevation);
        // ClearOutside repeats the kept rectangle's border outward, here one cell over the whole region.
        region.ClearOutside(3, 1, 1, 1);
        Assert.Equal(42, region.GetCellAt(0, 3).Elevation);
        Assert.Equal(One, region.GetCellAt(0, 0).Coverage);
    }

    [Fact]
    public void HeightmapRegion_CopyFromMovesCellsBetweenRegions()
    {
        HeightmapRegion source = HeightmapRegion.Create(3, 3, BufferOptions.All);
        source.FillWith(new Sample(7));
        source.SetCellAt(1, 1, new Sample(99));
        HeightmapRegion target = HeightmapRegion.Create(3, 3, BufferOptions.All);
        target.FillWith(Sample.Empty);
        target.CopyFrom(source, 1, 1, 0, 0, 2, 2);
        Assert.Equal(99, target.GetCellAt(0, 0).Elevation);
        Assert.Equal(7, target.GetCellAt(1, 1).Elevation);
        Assert.Equal(0, target.GetCellAt(2, 2).Elevation);
    }

    [Fact]
    public void HeightmapRegion_BlendingIntoARegionWithoutCoverageCopiesFromTheSource()
    {
        HeightmapRegion source = HeightmapRegion.Create(3, 3, BufferOptions.All);
        source.FillWith(new Sample(7));
        HeightmapRegion target = HeightmapRegion.Create(3, 3, BufferOptions.Elevation);
        target.FillWith(new Sample(0));
        target.CopyFrom(source, 0, 0, 1, 1, 2, 2, BufferOptions.All, true);
        Assert.Equal((0, 7, 7), (target.GetCellAt(0, 0).Elevation, target.GetCellAt(1, 1).Elevation, target.GetCellAt(2, 2).Elevation));
        Assert.Equal(7, source.GetCellAt(0, 0).Elevation);
    }

    [Fact]
    public void ChannelIndex_CopyFromWritesTheTargetAndLeavesTheSource()
    {
        ChannelIndex source = new ChannelIndex(4), target = new ChannelIndex(4);
        source.Elevations = new[] { 100, 200, 300, 400 };
        target.CopyFrom(source, 2, BufferOptions.All, 1, 0);
        Assert.Equal(new[] { 0, 100, 200, 0 }, target.Elevations);
        Assert.Equal(new[] { 100, 200, 300, 400 }, source.Elevations);
    }

    [Fact]
    public void ChannelIndex_MergingOnlyElevationLeavesTheCoverage()
    {
        ChannelIndex samples = new ChannelIndex(2), other = new ChannelIndex(2, BufferOptions.Elevation);
        samples.Coverages = new[] { One / 2, One / 2 };
        samples.Merge(other, 2, BufferOptions.Elevation);
        Assert.Equal(new[] { One / 2, One / 2 }, samples.Coverages);
    }

    [Fact]
    public void HeightmapFormat_EncodedBlocksDecodeToTheSameSamples()
    {
        var range = new VerticalRange(-1000, 1000);
        HeightmapRegion region = HeightmapRegion.Create(4, 4, BufferOptions.All);
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 4; x++)
                region.SetCellAt(x, y, new Sample(range.ToIndex(x * 100 - y * 200), 0L, 0L, x == 0 ? 0 : One, 0));
        ISurface format = HeightmapFormat.ForKindMask(BufferOptions.Elevation | BufferOptions.Coverage, RenderFlags2.Bits16 | RenderFlags2.Bits24);
        ByteBuffer bytes = ByteBuffer.Allocate(format.Size * 16);
        format.RenderReversed(region, bytes, range);
        bytes.Position = 0;
        HeightmapRegion decoded = HeightmapRegion.Create(4, 4, BufferOptions.All);
        format.Render(bytes, decoded, range);
        for (int y = 0; y < 4; y++)
            for (int x = 1; x < 4; x++)
                Assert.Equal(x * 100 - y * 200, range.ValueAt(decoded.GetCellAt(x, y).Elevation), 1);
        Assert.Equal(0, decoded.GetCellAt(0, 2).Coverage);
        Assert.Same(CoverageFormat.Instance, HeightmapFormat.ForKindMask(BufferOptions.Coverage));
    }

    // Flat maps lie on the NegativeZ face, whose u and v are the cube x and y (PositiveZ mirrors u).
    static Raster World(int w, int h) => new Raster(CoordinateSystem.WGS84, RasterTransform.CreateFromExtent(-180, 90, 180, -90, w, h));

    [Fact]
    public void HeightmapMemory_PaintedRegionsReadBackThroughClone()
    {
        ILayerCanvas canvas = new HeightmapMemory(16, 16, SwitchState.Rect, BufferOptions.All, World(16, 16), VerticalRange.Full, true);
        HeightmapRegion patch = HeightmapRegion.Create(4, 4, BufferOptions.All);
        patch.FillWith(new Sample(77));
        canvas.Paint(new CubemapRect(4, 4, 4, 4, Orientation.NegativeZ), patch);
        Assert.Equal(77, canvas.Clone(new CubemapRect(5, 6, 1, 1, Orientation.NegativeZ)).GetCellAt(0, 0).Elevation);
        HeightmapRegion copy = canvas.Clone(new CubemapRect(3, 3, 3, 3, Orientation.NegativeZ));
        Assert.Equal(0, copy.GetCellAt(0, 0).Coverage);
        Assert.Equal(77, copy.GetCellAt(2, 2).Elevation);
    }

    [Fact]
    public void ConstantHeightmap_ReturnsItsSampleEverywhere()
    {
        ILayerCanvas canvas = new ConstantHeightmap(new Sample(5), BufferOptions.Default, 8, 8, SwitchState.Rect, World(8, 8), VerticalRange.Full, false);
        Assert.Equal(new Sample(5), canvas.GetAt(3, 7));
        Assert.Equal(5, canvas.Clone(new CubemapRect(0, 0, 2, 2, Orientation.NegativeZ)).GetCellAt(1, 1).Elevation);
        Assert.Equal(BufferOptions.AllSimple, canvas.Options);
    }

    [Fact]
    public void MaterialMath_PacksSortsMergesAndBlendsFourChannels()
    {
        Assert.Equal(0x07070707000000FFL, MaterialMath.ReplicateByte(7));
        Assert.Equal(0L, MaterialMath.ReplicateByte(7, 0));
        // Identifiers sort in descending order and equal identifiers merge their weights.
        long packed = MaterialMath.SortWeights(3, 5, 3, -1, 10, 20, 30, 99);
        Assert.Equal(5, MaterialMath.GetChannel(packed, 0));
        Assert.Equal(3, MaterialMath.GetChannel(packed, 1));
        Assert.Equal(20, MaterialMath.GetByte(packed, 0));
        Assert.Equal(40, MaterialMath.GetByte(packed, 1));
        Assert.Equal((1L << 5) | (1L << 3), MaterialMath.ChannelMask(packed));
        Assert.Equal(0, MaterialMath.ComputeDistance(packed, packed));
        Assert.True(MaterialMath.ComputeDistance(packed, MaterialMath.ReplicateByte(5)) > 0);
        long blended = MaterialMath.BlendTopFour(MaterialMath.ReplicateByte(9), MaterialMath.ReplicateByte(2), 128, 128);
        Assert.Equal((1L << 9) | (1L << 2), MaterialMath.ChannelMask(blended));
    }

    [Fact]
    public void MaterialMath_DistanceWeighsTheChannelsLeftOnceTheOtherValueEnds()
    {
        // 9 is passed first; then 5 alone remains, and its weight 100 is the larger difference.
        Assert.Equal(100, MaterialMath.ComputeDistance(MaterialMath.ReplicateByte(5, 100), MaterialMath.ReplicateByte(9, 50)));
        Assert.Equal(100, MaterialMath.ComputeDistance(MaterialMath.ReplicateByte(9, 50), MaterialMath.ReplicateByte(5, 100)));
    }

    static HeightmapRegion RoundTrip(ISurface format, HeightmapRegion region)
    {
        ByteBuffer bytes = ByteBuffer.Allocate(format.Size * region.Width * region.Height);
        format.RenderReversed(region, bytes, VerticalRange.Full);
        bytes.Position = 0;
        HeightmapRegion decoded = HeightmapRegion.Create(region.Width, region.Height, BufferOptions.All);
        format.Render(bytes, decoded, VerticalRange.Full);
        return decoded;
    }

    [Fact]
    public void MaterialAndTextureFormats_RoundTripTheirChannels()
    {
        HeightmapRegion region = HeightmapRegion.Create(2, 2, BufferOptions.All);
        long material = MaterialMath.SortWeights(4, 1, -1, -1, 200, 55, 0, 0);
        long colour = PackedColor.FromBytes(10, 20, 30);
        region.FillWith(new Sample(0, colour, material, One, 0));
        Assert.Equal(material, RoundTrip(MaterialFormat.Instance, region).GetCellAt(1, 1).Material);
        Assert.Equal(colour, RoundTrip(HeightmapFormat.ForKind(BufferOptions.Texture, RenderFlags2.Truecolor), region).GetCellAt(1, 0).Texture);
    }

    [Fact]
    public void EdgeAngleLayer_SlopeOfOneIs45DegreesAndFlatIsZero()
    {
        HeightmapRegion region = HeightmapRegion.Create(3, 3, BufferOptions.All);
        for (int y = 0; y < 3; y++)
            for (int x = 0; x < 3; x++)
                region.SetCellAt(x, y, new Sample(x));
        var slopes = new EdgeAngleLayer(3, 3);
        slopes.ComputeOrientation(region.TintGrid, new AspectRatio(1, 1));
        Assert.Equal(45f, slopes.Samples[slopes.Offset(1) + 1], 3);
        region.FillWith(new Sample(5));
        slopes.ComputeOrientation(region.TintGrid, new AspectRatio(1, 1));
        Assert.Equal(0f, slopes.Samples[slopes.Offset(2) + 2], 3);
    }

    [Fact]
    public void HeightmapDataset_CreatedFileStoresPaintedBlocksAndItsRange()
    {
        FilePath path = FilePath.Parse(System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory().FullName, "t.hgt"));
        var range = new VerticalRange(-100, 100);
        ISurface format = HeightmapFormat.ForKindMask(BufferOptions.Elevation | BufferOptions.Coverage);
        HeightmapRegion patch = HeightmapRegion.Create(4, 4, BufferOptions.All);
        patch.FillWith(new Sample(range.ToIndex(25)));
        using (ISurfaceCanvas created = BaseLayer.Create(16, 16, Visibility.Full).Georef(World(16, 16)).Range(range).Dataset(path, format))
        {
            created.Paint(new CubemapRect(4, 4, 4, 4, Orientation.NegativeZ), patch);
            Assert.Equal(range, created.GetVerticalRange());
            HeightmapRegion back = created.Clone(new CubemapRect(3, 3, 3, 3, Orientation.NegativeZ));
            Assert.Equal(0, back.GetCellAt(0, 0).Coverage);
            Assert.Equal(25, range.ValueAt(back.GetCellAt(2, 2).Elevation), 3);
            // Painted blocks are range-coded when saved, and the coder's model is licence-gated.
            Assert.ThrowsAny<TinmanException>(() => created.Flush());
        }
        // Reopened from disk: size and range come back.
        using (HeightmapDataset reopened = BaseLayer.Registry.OpenCanvas(path, true))
            Assert.Equal((16, 16, range), (reopened.Width, reopened.Height, reopened.GetVerticalRange()));
    }

    [Fact]
    public void DatasetInfo_CountsRealChangesMergesAndRoundTripsInBinary()
    {
        var info = new DatasetInfo().Set("Name", "A").Set("Name", "A").Set("Owner", "me");
        Assert.Equal(2, info.ChangeCount);
        Assert.Equal("A", info.Lookup("Name"));
        info.Set("Owner", null);
        Assert.Null(info.Lookup("Owner"));
        Assert.Equal("x", info.Lookup("Owner", "x"));
        var merged = new DatasetInfo().Set("Extra", "1").Merge(info);
        Assert.Equal("A", merged.Lookup("Name"));
        var output = new MemoryDataStream(256);
        new BinaryStream2(output).WriteObject(merged);
        var back = (DatasetInfo)new BinaryStream2(MemoryDataStream.FromBytes(output.Buffer.Flip().ToArray())).ReadObject();
        Assert.True(back.Equals(merged));
        Assert.False(back.Equals(info));
    }

    [Fact]
    public void MaterialPalette_MixesKeyColoursByWeight()
    {
        var palette = new MaterialPalette();
        long red = PackedColor.FromBytes(255, 0, 0);
        palette.SetKey(new MaterialKey(3, red, 0, 1, 1));
        Assert.Equal(red, palette.MixColor(MaterialMath.ReplicateByte(3)));
        Assert.Equal(0L, palette.MixColor(0L));
        MaterialPalette standard = MaterialPalette.CreateDefault();
        Assert.Equal(PackedColor.FromPaletteIndex(7), standard.MixColor(MaterialMath.ReplicateByte(7)));
    }

    [Fact]
    public void Brushes_PaintUniformRadialAndMergedLayersIntoATarget()
    {
        var target = new RenderTarget(5, 5, BufferOptions.All);
        Brush.CreateUniform(new Sample(123), BufferOptions.Elevation).Paint(null, target);
        Assert.Equal(123, target.Canvas.GetCellAt(4, 0).Elevation);
        // A radial brush writes only coverage, falling off from the centre; with an inner radius of
        // one half the centre cell is full and the corners are empty.
        ILayerState radial = Brush.CreateRadial(5, 1, 0.5);
        radial.Paint(null, target);
        Assert.Equal(One, target.Canvas.GetCellAt(2, 2).Coverage);
        Assert.Equal(0, target.Canvas.GetCellAt(0, 0).Coverage);
        Assert.Equal(123, target.Canvas.GetCellAt(2, 2).Elevation);
        // Merged brushes paint in sequence, so the second wins where both write.
        Brush.CreateUniform(new Sample(1), BufferOptions.Elevation).Merge(Brush.CreateUniform(new Sample(2), BufferOptions.Elevation)).Paint(null, target);
        Assert.Equal(2, target.Canvas.GetCellAt(1, 1).Elevation);
        RenderTarget region = Brush.CreateUniform(Sample.Full, BufferOptions.Elevation).ToRegion(3, 2);
        Assert.Equal(3, region.Canvas.Width);
        Assert.Equal(2, region.Canvas.Height);
    }

    [Fact]
    public void NoiseLayer_IsDeterministicSmoothAndFadesCoverageOnlyWhenAsked()
    {
        ILayerCanvas noise = new NoiseLayer(64, 64, BufferOptions.Elevation | BufferOptions.Texture);
        Sample a = noise.GetAt(10, 20);
        Assert.Equal(a, noise.GetAt(10, 20));
        Assert.InRange(a.Elevation, 0, One);
        // Without the coverage channel the alpha stays 1, so every sample is fully covered.
        Assert.Equal(One, a.Coverage);
        Assert.InRange(Math.Abs(noise.GetAt(11, 20).Elevation - a.Elevation), 0, One / 10);
        Assert.NotEqual(a.Elevation, noise.GetAt(40, 50).Elevation);
        Assert.Equal(BufferOptions.Elevation | BufferOptions.Texture, noise.Options);
    }

    [Fact]
    public void Selectors_BlendDrawsTheOtherOnTopAndWrapScalesAlphaByCoverage()
    {
        long red = PackedColor.FromBytes(255, 0, 0), blue = PackedColor.FromBytes(0, 0, 255);
        ISelector solid = PixelNodeBase.Solid(red);
        // Offsets of zero and a contour without colours return the selector itself.
        Assert.Same(solid, solid.Translate(0));
        Assert.Same(solid, solid.Contour(Priority3.Normal, default(ContourRange)));
        var target = new RenderTarget(4, 4, BufferOptions.All);
        target.Canvas.FillWith(new Sample(0, 0L, 0L, One / 2, 0));
        ColorBuffer buffer = ColorBuffer.Create(4, 4);
        solid.Blend(PixelNodeBase.Solid(blue)).Wrap().Update(target, buffer);
        long pixel = buffer.GetPixel(1, 1);
        // The default op (Normal, registered as Blend) puts the opaque other selector over this one.
        Assert.Equal(blue & 0xFFFFFFFFFFFFL, pixel & 0xFFFFFFFFFFFFL);
        Assert.InRange(PackedColor.GetAlpha16(pixel), 32766, 32769);
    }

    [Fact]
    public void HeightmapPyramidLevel_RendersAShadedPreviewOfThePaintedHeights()
    {
        ILayerCanvas canvas = new HeightmapMemory(64, 64, SwitchState.Rect, BufferOptions.Elevation | BufferOptions.Coverage, World(64, 64), new VerticalRange(0, 100), true);
        HeightmapRegion patch = HeightmapRegion.Create(32, 32, BufferOptions.All);
        patch.FillWith(new Sample(One / 2));
        canvas.Paint(new CubemapRect(0, 0, 32, 32, canvas.Layer.PrimaryFace), patch);
        var pyramid = new HeightmapPyramidLevel(canvas, 16, 0, 0, null, default(Fit), null, null);
        Orientation face = canvas.Layer.PrimaryFace;
        int last = pyramid.LevelCount - 1;
        ColorBuffer tile = ColorBuffer.Create(16, 16);
        Assert.Equal(Result.Ok, pyramid.RenderAt(face, last, 0, 0, tile));
        Assert.NotEqual(0, PackedColor.GetAlpha16(tile.GetPixel(8, 8)));
        // Tiles outside the level's grid are missing.
        Assert.Equal(Result.Missing, pyramid.RenderAt(face, last, 9, 0, tile));
    }

    [Fact]
    public void GraticuleLayer_FillsCellsWithTheirDirectionAndMarksTheCorners()
    {
        ILayerCanvas layer = new GraticuleLayer(SwitchState.Rect);
        HeightmapRegion tile = layer.Clone(new CubemapRect(0, 0, 70, 70, layer.Layer.PrimaryFace));
        // Corner markers: a black centre inside a white square; cells are tinted and opaque.
        Assert.Equal(-281474976710656L, tile.GetCellAt(64, 64).Texture);
        Assert.Equal(-1L, tile.GetCellAt(65, 65).Texture);
        long cell = tile.GetCellAt(10, 50).Texture;
        Assert.Equal(65535, PackedColor.GetAlpha16(cell));
        Assert.NotEqual(cell, tile.GetCellAt(64, 64).Texture);
    }

    [Fact]
    public void RegionPool_RecycledRegionsComeBackResetToScaleOneAndTheFullRange()
    {
        HeightmapRegion region = HeightmapRegion.Create(13, 13, BufferOptions.Elevation | BufferOptions.Material);
        region.Scale = 3;
        region.CurveMap = new VerticalRange(-5, 5);
        region.Recycle();
        HeightmapRegion again = HeightmapRegion.Create(13, 13, BufferOptions.Elevation | BufferOptions.Material);
        Assert.Same(region, again);
        Assert.Equal(1d, again.Scale);
        Assert.Equal(VerticalRange.Full, again.CurveMap);
    }

    [Fact]
    public void ScaledHeightmap_InterpolatesTheSourceBetweenItsSamples()
    {
        ILayerCanvas source = new HeightmapMemory(16, 16, SwitchState.Rect, BufferOptions.Elevation | BufferOptions.Coverage, World(16, 16), VerticalRange.Full, true);
        HeightmapRegion ramp = HeightmapRegion.Create(17, 17, BufferOptions.All);
        for (int y = 0; y < 17; y++)
            for (int x = 0; x < 17; x++)
                ramp.SetCellAt(x, y, new Sample(x * 1000));
        source.Paint(new CubemapRect(0, 0, 17, 17, source.Layer.PrimaryFace), ramp);
        ILayerCanvas scaled = new ScaledHeightmap((source.Count - 1) * 4 + 1, source);
        // Four times the size: every fourth sample is a source sample, and the ones between are linear.
        HeightmapRegion row = scaled.Clone(new CubemapRect(12, 20, 3, 1, source.Layer.PrimaryFace));
        Assert.Equal(3000, row.GetCellAt(0, 0).Elevation);
        Assert.Equal(3250, row.GetCellAt(1, 0).Elevation);
        Assert.Equal(3500, row.GetCellAt(2, 0).Elevation);
    }

    [Fact]
    public void SourceBase_CropSwapsMaterialSlotsAndHandsBackTheSourceOnceIdentity()
    {
        ILayerCanvas canvas = new HeightmapMemory(8, 8, SwitchState.Rect, BufferOptions.All, World(8, 8), VerticalRange.Full, true);
        HeightmapRegion patch = HeightmapRegion.Create(8, 8, BufferOptions.All);
        patch.FillWith(new Sample(0, 0L, MaterialMath.ReplicateByte(3), One, 0));
        canvas.Paint(new CubemapRect(0, 0, 8, 8, canvas.Layer.PrimaryFace), patch);
        ILayerCanvas swapped = new SourceBase(canvas).Crop(3, 5, true);
        Sample cell = swapped.Clone(new CubemapRect(0, 0, 2, 2, canvas.Layer.PrimaryFace), BufferOptions.All).GetCellAt(1, 1);
        Assert.Equal(MaterialMath.ReplicateByte(5), cell.Material);
        // -1 is the no-material value a stored swap step reads back: swapping it with 3 cuts 3 away.
        Sample cut = new SourceBase(canvas).Crop(-1, 3, true).Clone(new CubemapRect(0, 0, 2, 2, canvas.Layer.PrimaryFace), BufferOptions.All).GetCellAt(1, 1);
        Assert.Equal(0, cut.Coverage);
        // Swapping back restores the identity, so the remapping layer gives way to its source.
        Assert.Same(canvas, swapped.Crop(5, 3, true));
    }

    [Fact]
    public void Export_WritesTheCanvasToANewDatasetFile()
    {
        var range = new VerticalRange(-100, 100);
        ILayerCanvas canvas = new HeightmapMemory(16, 16, SwitchState.Rect, BufferOptions.Elevation | BufferOptions.Coverage, World(16, 16), range, true);
        HeightmapRegion patch = HeightmapRegion.Create(4, 4, BufferOptions.All);
        patch.FillWith(new Sample(range.ToIndex(40)));
        canvas.Paint(new CubemapRect(8, 8, 4, 4, canvas.Layer.PrimaryFace), patch);
        FilePath path = FilePath.Parse(System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory().FullName, "copy.hgt"));
        RuntimeTests.EnsureTaskPool();
        var progress = new ProgressCounter();
        canvas.Export(path).Execute(progress);
        Assert.Null(progress.TakeError());
        using (HeightmapDataset reopened = BaseLayer.Registry.OpenCanvas(path, true))
            Assert.Equal((16, 16, range), (reopened.Width, reopened.Height, reopened.GetVerticalRange()));
    }

    [Fact]
    public void FloatNormalRaster_NormalsOfARampTiltAgainstTheSlopeAtEveryColumn()
    {
        HeightmapRegion region = HeightmapRegion.Create(3, 3, BufferOptions.All);
        for (int y = 0; y < 3; y++)
            for (int x = 0; x < 3; x++)
                region.SetCellAt(x, y, new Sample(x));
        var normals = new FloatNormalRaster(3, 3);
        normals.ComputeSecondDerivative(region.TintGrid, new AspectRatio(1, 1));
        // One-sided differences at the edges are doubled, so all three columns see the same slope of one.
        for (int column = 0; column < 3; column++)
        {
            int at = normals.Offset(1) + column * 3;
            Assert.Equal(-Math.Sqrt(0.5), normals.Samples[at], 5);
            Assert.Equal(0, normals.Samples[at + 1], 5);
            Assert.Equal(Math.Sqrt(0.5), normals.Samples[at + 2], 5);
        }
    }

    [Fact]
    public void LodPartition_SampleRowAndColumnReadFourNeighboursAcrossBlocks()
    {
        ILayerCanvas canvas = new HeightmapMemory(16, 16, SwitchState.Rect, BufferOptions.Elevation | BufferOptions.Coverage, World(16, 16), VerticalRange.Full, true);
        HeightmapRegion grid = HeightmapRegion.Create(17, 17, BufferOptions.All);
        for (int y = 0; y < 17; y++)
            for (int x = 0; x < 17; x++)
                grid.SetCellAt(x, y, new Sample(x * 100 + y));
        Orientation face = canvas.Layer.PrimaryFace;
        canvas.Paint(new CubemapRect(0, 0, 17, 17, face), grid);
        var partition = (HeightmapLodPartition)canvas;
        partition.SampleRow(5, 7, face, out Sample a, out Sample b, out Sample c, out Sample d);
        Assert.Equal(new[] { 407, 507, 607, 707 }, new[] { a.Elevation, b.Elevation, c.Elevation, d.Elevation });
        partition.SampleColumn(5, 7, face, out a, out b, out c, out d);
        Assert.Equal(new[] { 506, 507, 508, 509 }, new[] { a.Elevation, b.Elevation, c.Elevation, d.Elevation });
    }

    [Fact]
    public void HeightmapMeshBuffers_StoreEachSharedVertexOnce()
    {
        var buffers = new HeightmapMeshBuffers();
        buffers.AddVertex(new Edge(1073741824, 5, 7));
        buffers.AddVertex(new Edge(1073741824, 9, 7));
        buffers.AddVertex(new Edge(1073741824, 5, 7));
        Assert.Equal(2, buffers.vertices.Count);
        Assert.Equal(new[] { 0, 1, 0 }, new[] { buffers.indices[0], buffers.indices[1], buffers.indices[2] });
    }

    static FilePath TempPath(string name) => FilePath.Parse(System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory().FullName, name));

    [Fact]
    public void BiomeMapBuilder_HeaviestBiomesBecomeMaterialsAndThePrimaryFieldTheElevation()
    {
        var range = new VerticalRange(0, 100);
        ILayerCanvas map = new BiomeMapBuilder(16, 2, SwitchState.Rect, range, World(16, 16), 1, Vector3.Zero)
            .WithPrimary(ScalarNodeBase.Create(50d)).WithBiome(2, ScalarNodeBase.Create(0.2)).WithBiome(7, ScalarNodeBase.Create(0.8)).WithBiome(9, ScalarNodeBase.Create(0.1)).Build();
        Sample cell = map.GetAt(3, 3);
        Assert.Equal(50, range.ValueAt(cell.Elevation), 3);
        // Detail 2 keeps the two heaviest biomes, heaviest first.
        Assert.Equal(7, MaterialMath.GetChannel(cell.Material, 0));
        Assert.Equal(2, MaterialMath.GetChannel(cell.Material, 1));
        Assert.Equal((204, 51), (MaterialMath.GetByte(cell.Material, 0), MaterialMath.GetByte(cell.Material, 1)));
    }

    [Fact]
    public void HeightmapSource_OpensAFlatCanvasWhoseViewAndPixelCoordinatesRoundTrip()
    {
        ILayerCanvas canvas = new HeightmapMemory(64, 64, SwitchState.Rect, BufferOptions.Elevation | BufferOptions.Coverage, World(64, 64), VerticalRange.Full, true);
        using (CanvasBase view = new HeightmapSource(canvas).Open(new BlockBuffer()))
        {
            view.Refresh();
            LongVector2 pixel = view.ViewToPixel(10, 20);
            Point2 back = view.PixelToView(pixel.mjm, pixel.mjn);
            Assert.Equal((10d, 20d), (back.X, back.Y));
            Orientation face = canvas.Layer.PrimaryFace;
            Assert.True(view.TryFindBlock(view.BlockCornerToPixel(5, 7, face), face, out CubeCoord coord));
            Assert.Equal((5, 7), (coord.X, coord.Y));
        }
    }

    [Fact]
    public void ImageImport_WritesAnElevationImageIntoANewDataset()
    {
        FilePath path = TempPath("image.hgt");
        IUnitValue image = ImageSource.Procedural(ScalarNodeBase.Create(0.5), 8, 8, Matrix3.Identity, RenderFlags2.Bits16, BufferOptions.Elevation);
        RuntimeTests.EnsureTaskPool();
        var progress = new ProgressCounter();
        image.Import(path).Execute(progress);
        // The imported blocks are saved range-coded, and the coder's model is licence-gated.
        Assert.Contains("Cache page I/O error", progress.TakeError().ToString());
        using (HeightmapDataset created = BaseLayer.Registry.OpenCanvas(path, true))
            Assert.Equal((8, 8), (created.Width, created.Height));
    }

    [Fact]
    public void CanvasImport_PaintsTheImageRowsAtTheGivenCorner()
    {
        ILayerCanvas canvas = new HeightmapMemory(16, 16, SwitchState.Rect, BufferOptions.Elevation | BufferOptions.Coverage, World(16, 16), VerticalRange.Full, true);
        IUnitValue image = ImageSource.Procedural(ScalarNodeBase.Create(0.5), 4, 4, Matrix3.Identity, RenderFlags2.Bits16, BufferOptions.Elevation);
        RuntimeTests.EnsureTaskPool();
        var progress = new ProgressCounter();
        canvas.Import(image, false, new CubeCoord(2, 3, canvas.Layer.PrimaryFace)).Execute(progress);
        Assert.Null(progress.TakeError());
        HeightmapRegion region = canvas.Clone(new CubemapRect(0, 0, 8, 8, canvas.Layer.PrimaryFace));
        Assert.Equal(0, region.GetCellAt(1, 1).Coverage);
        Assert.NotEqual(0, region.GetCellAt(3, 4).Coverage);
        Assert.NotEqual(0, region.GetCellAt(3, 4).Elevation);
    }

    [Fact]
    public void ModelScanBuilder_ValidateReportsEachMissingInput()
    {
        // Both checks run, so a builder with neither model nor heightmap reports two errors.
        var errors = new ErrorCollector();
        new ModelScanBuilder().Validate(errors);
        Assert.Equal(2, errors.Count);
    }

    [Fact]
    public void ModelScanBuilder_ScanRunsBothPassesOverEveryFaceCell()
    {
        // A worker fault used to leave its block claimed, so the queue waited forever: the test
        // bounds the run instead of blocking on it.
        System.IO.DirectoryInfo dir = System.IO.Directory.CreateTempSubdirectory();
        string obj = System.IO.Path.Combine(dir.FullName, "m.obj");
        System.IO.File.WriteAllText(obj, "v 1 0 0\nv -1 0 0\nv 0 1 0\nv 0 -1 0\nv 0 0 1\nf 1 3 5\nf 3 2 5\nf 2 4 5\nf 4 1 5\n");
        var builder = new ModelScanBuilder { Model = new ObjReader(DataSource.FromPath(FilePath.Parse(obj))), HeightMap = FilePath.Parse(System.IO.Path.Combine(dir.FullName, "m.hgt")) };
        RuntimeTests.EnsureTaskPool();
        var progress = new ProgressCounter();
        Drawing scan = builder.Scan();
        Assert.True(System.Threading.Tasks.Task.Run(() => scan.Execute(progress)).Wait(60000));
        // An OBJ carries no collision shape, so no cell is hit and no page needs the licence-gated
        // coder; the blurs still export into the open heightmap (shared for writing).
        Assert.Null(progress.TakeError());
        // Each scan pass and each export counts the 6 faces of 257 x 257 cells, plus 4 steps.
        Assert.Equal((24L * 257 * 257 + 4, 24L * 257 * 257 + 4), (progress.Counts.First, progress.Counts.Second));
    }

    [Fact]
    public void ShapeHeightmap_StoredShapesAppearAtTheLayerScaleAndTouchRemovesThem()
    {
        // 129 by 65 samples: the block keys follow the grid's 256-cell extent, as the shape
        // transforms do, so the box lands on its own cells (x 33..64, y 17..48).
        IShapeSource layer = BaseLayer.Create(129, 65, Visibility.Visible).Georef(World(129, 65)).Range(VerticalRange.Full).Shapes(BufferOptions.Elevation);
        var shapes = (IItemCache<Shape>)layer;
        Shape stored = shapes.Store(Shape.FromSample(ShapeBase.Create(Rect2d.FromCorners(-90, -45, 0, 45)), new Sample(100), 1), false);
        HeightmapRegion region = layer.Clone(new CubemapRect(0, 0, 129, 65, Orientation.Flat));
        Assert.Equal((100, 100, 100), (region.GetCellAt(33, 17).Elevation, region.GetCellAt(64, 48).Elevation, layer.GetAt(40, 30).Elevation));
        Assert.Equal((0, 0, 0), (region.GetCellAt(32, 30).Elevation, region.GetCellAt(65, 30).Elevation, region.GetCellAt(40, 49).Elevation));
        shapes.Touch(stored);
        Assert.Equal(0, layer.Clone(new CubemapRect(32, 16, 34, 34, Orientation.Flat)).GetCellAt(8, 14).Elevation);
    }

    [Fact]
    public void ShapeHeightmap_TouchRightAfterAnotherTouchStillRemovesTheShape()
    {
        IShapeSource layer = BaseLayer.Create(1025, 513, Visibility.Visible).Georef(World(1025, 513)).Range(VerticalRange.Full).Shapes(BufferOptions.Elevation);
        var shapes = (IItemCache<Shape>)layer;
        Shape west = shapes.Store(Shape.FromSample(ShapeBase.Create(Rect2d.FromCorners(-170, -45, -100, 45)), new Sample(100), 1), false);
        Shape east = shapes.Store(Shape.FromSample(ShapeBase.Create(Rect2d.FromCorners(100, -45, 170, 45)), new Sample(100), 1), false);
        Assert.Equal((100, 100), (layer.GetAt(101, 301).Elevation, layer.GetAt(901, 301).Elevation));
        // The first Touch clears the sorted arrays; the east page was read, lies apart from the
        // west shape, and must still be evicted by the second Touch.
        shapes.Touch(west);
        shapes.Touch(east);
        Assert.Equal((0, 0), (layer.GetAt(101, 301).Elevation, layer.GetAt(901, 301).Elevation));
    }

    [Fact]
    public void ShapeHeightmap_PageLoadedIntoAReusedSlotHoldsNoDataOfTheEarlierTile()
    {
        // One cache slot: the east page reuses the buffer the west page was drawn into.
        var layer = new ShapeHeightmap(SwitchState.Off, 1025, 513, BufferOptions.Elevation, World(1025, 513), VerticalRange.Full, new BlockCache(1));
        layer.Store(Shape.FromSample(ShapeBase.Create(Rect2d.FromCorners(-170, -45, -100, 45)), new Sample(100), 1), false);
        Assert.Equal(100, layer.GetAt(101, 301).Elevation);
        Assert.Equal(0, layer.GetAt(612, 301).Elevation);
    }

    [Fact]
    public void ImageProject_ReprojectsAPlateCareeLayerOntoEveryCubeFace()
    {
        RuntimeTests.EnsureTaskPool();
        const BufferOptions Layers = BufferOptions.Elevation | BufferOptions.Coverage;
        ILayerCanvas cube = new HeightmapMemory(257, 257, SwitchState.Cube, Layers, null, VerticalRange.Full, false);
        IUnitValue image = ImageSource.Procedural(ScalarNodeBase.Create(0.5), 64, 32, Matrix3.Identity, RenderFlags2.Bits16, BufferOptions.Elevation);
        var progress = new ProgressCounter();
        ((Drawing)image.Project(cube.Materialize()).WithSource(MapProjectionBase.CreatePlateCaree())).Execute(progress);
        // The image is first imported into a temporary dataset, whose pages are saved through the
        // licence-gated range coder.
        Assert.Contains("Cache page I/O error", progress.TakeError().ToString());
        // The second stage reprojects that layer with the same call: a whole-world plate carree
        // layer covers all six faces.
        ILayerCanvas flat = new HeightmapMemory(65, 33, SwitchState.Rect, Layers, null, VerticalRange.Full, true);
        HeightmapRegion patch = HeightmapRegion.Create(65, 33, Layers);
        patch.FillWith(new Sample(500));
        flat.Paint(new CubemapRect(0, 0, 65, 33, Orientation.Flat), patch, true, Layers);
        ((Drawing)CellInfoFactory.Project(flat, cube.Materialize()).WithSource(MapProjectionBase.CreatePlateCaree())).Execute(progress);
        Assert.Null(progress.TakeError());
        for (int face = 0; face < 6; face++)
        {
            HeightmapRegion region = cube.Clone(new CubemapRect(0, 0, 257, 257, (Orientation)face));
            Assert.Equal((500, 500, 500), (region.GetCellAt(0, 0).Elevation, region.GetCellAt(128, 128).Elevation, region.GetCellAt(256, 256).Elevation));
        }
    }

    [Fact]
    public void Shape_TilesPaintTheSampleInsideTheShape()
    {
        Shape shape = Shape.FromSample(ShapeBase.Create(Rect2d.FromCorners(2, 2, 6, 6)), new Sample(100), 0);
        Assert.Same(shape, shape.WithFalloff(0));
        Assert.Equal(3, shape.Create(3).Layer);
        HeightmapRegion region = HeightmapRegion.Create(8, 8, BufferOptions.All);
        region.FillWith(Sample.Empty);
        shape.Tiles.TryRoute(region, Rect2d.FromCorners(0, 0, 8, 8));
        Assert.Equal(100, region.GetCellAt(4, 4).Elevation);
        Assert.Equal(0, region.GetCellAt(0, 0).Elevation);
    }

    [Fact]
    public void MaskedHeightmap_KeepsOnlyTheAskedChannels()
    {
        ILayerCanvas canvas = new HeightmapMemory(8, 8, SwitchState.Rect, BufferOptions.All, World(8, 8), VerticalRange.Full, true);
        HeightmapRegion patch = HeightmapRegion.Create(8, 8, BufferOptions.All);
        patch.FillWith(new Sample(5, PackedColor.FromBytes(1, 2, 3), 0L, One, 0));
        canvas.Paint(new CubemapRect(0, 0, 8, 8, canvas.Layer.PrimaryFace), patch);
        ILayerCanvas masked = canvas.WithOptions(BufferOptions.Elevation);
        Assert.Equal(BufferOptions.Elevation, masked.Options);
        Sample cell = masked.Clone(new CubemapRect(0, 0, 2, 2, masked.Layer.PrimaryFace)).GetCellAt(1, 1);
        Assert.Equal((5, 0L), (cell.Elevation, cell.Texture));
        // A palette layer turns each texture colour into the palette's nearest materials.
        long red = PackedColor.FromBytes(255, 0, 0), blue = PackedColor.FromBytes(0, 0, 255);
        var palette = new MaterialPalette().SetKey(new MaterialKey(3, red, 1, 1, 1)).SetKey(new MaterialKey(5, blue, 1, 1, 1));
        ILayerCanvas coloured = new ConstantHeightmap(new Sample(0, red, 0L, One, 0), BufferOptions.All, 8, 8, SwitchState.Rect, World(8, 8), VerticalRange.Full, false).WithPalette(palette);
        Sample mapped = coloured.GetAt(1, 1);
        Assert.Equal((3, 255, red), (MaterialMath.GetChannel(mapped.Material, 0), MaterialMath.GetByte(mapped.Material, 0), mapped.Texture));
    }

    [Fact]
    public void ImportPixels_ScalesMetreHeightsIntoAFootDataset()
    {
        var feet = new Raster(CoordinateSystem.WGS84.WithVertical(UnitOfMeasure.Foot), RasterTransform.CreateFromExtent(-180, 90, 180, -90, 8, 8));
        var scale = typeof(ImportPixelsOperation).GetMethod("GetUnitScale", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        Assert.Equal(1 / 0.3048, (double)scale.Invoke(null, new object[] { World(8, 8), BufferOptions.Elevation, feet }), 6);
    }

    [Fact]
    public void Brush_InvertPaintsTheFirstAndScalesItByTheSecondsCoverage()
    {
        var target = new RenderTarget(5, 5, BufferOptions.All);
        Brush.CreateUniform(new Sample(1000), BufferOptions.Elevation).Invert(Brush.CreateRadial(5, 1, 0.5)).Paint(null, target);
        Assert.Equal(1000, target.Canvas.GetCellAt(2, 2).Elevation);
        Assert.Equal(0, target.Canvas.GetCellAt(0, 0).Elevation);
    }

    [Fact]
    public void Brush_BlendWithNoSharedLayerPaintsTheFirstBrushAlone()
    {
        var target = new RenderTarget(5, 5, BufferOptions.All);
        Brush.CreateUniform(new Sample(123), BufferOptions.Elevation).Blend(Brush.CreateUniform(new Sample(9), BufferOptions.Displacement)).Paint(null, target);
        Assert.Equal(123, target.Canvas.GetCellAt(2, 2).Elevation);
    }

    static float Occlusion(params (int X, int Height)[] cells)
    {
        // An 8 by 8 flat grid, sampled at column 0 of row 3, with the given cells raised along that row.
        SignedIntRaster heights = SignedIntRaster.Create(8, 8);
        foreach (var cell in cells)
            heights.Samples[heights.Offset(cell.X, 3)] = cell.Height;
        return new OcclusionMap(heights, 1, 0).SampleOcclusion(0, 3);
    }

    [Fact]
    public void OcclusionMap_ATallerCellBehindALowOneStillShadesTheSample()
    {
        Assert.Equal(1f, Occlusion());
        Assert.True(Occlusion((1, 1)) < 1f);
        // Seen past the low cell, the one four cells away is steeper (36 / 16 over 1 / 1).
        Assert.True(Occlusion((1, 1), (4, 6)) < Occlusion((1, 1)));
    }

    [Fact]
    public void TerrainLayer_AcquiresADatasetAndAsksForAHeightmap()
    {
        FilePath path = TempPath("t.hgt");
        BaseLayer.Create(16, 16, Visibility.Full).Georef(World(16, 16)).Range(new VerticalRange(-5, 5)).Dataset(path, HeightmapFormat.ForKindMask(BufferOptions.Elevation | BufferOptions.Coverage)).Dispose();
        using (var terrain = new TerrainLayer())
        {
            using (ISurfaceCanvas canvas = terrain.Acquire(path))
                Assert.Equal(new VerticalRange(-5, 5), canvas.GetVerticalRange());
            var errors = new ErrorCollector();
            terrain.RegisterHeightmap(errors);
            Assert.Equal(1, errors.Count);
        }
    }

    [Fact]
    public void FlatCanvas_CellsAndCoverageLieOnItsPrimaryFace()
    {
        // A flat grid lives on one face (NegativeZ): Clone, TileCoverage and PrimaryFace agree on it.
        ILayerCanvas canvas = new ConstantHeightmap(new Sample(5), BufferOptions.Default, 9, 9, SwitchState.Rect, World(9, 9), VerticalRange.Full, false);
        Orientation face = canvas.Layer.PrimaryFace;
        Assert.Equal(5, canvas.Clone(new CubemapRect(0, 0, 8, 8, face)).GetCellAt(7, 7).Elevation);
        TileCoverage coverage = canvas.GetCoverage(4);
        Assert.True(coverage.IsInside(6, 6, face));
        Assert.False(coverage.IsInside(6, 6, Orientation.PositiveZ));
    }

    [Fact]
    public void CanvasImport_AnOpaqueElevationImageIsFullyCoveredAtItsValue()
    {
        ILayerCanvas canvas = new HeightmapMemory(16, 16, SwitchState.Rect, BufferOptions.Elevation | BufferOptions.Coverage, World(16, 16), VerticalRange.Full, true);
        IUnitValue image = ImageSource.Procedural(ScalarNodeBase.Create(0.25), 4, 4, Matrix3.Identity, RenderFlags2.Bits16, BufferOptions.Elevation);
        RuntimeTests.EnsureTaskPool();
        canvas.Import(image, false, new CubeCoord(2, 3, canvas.Layer.PrimaryFace)).Execute(new ProgressCounter());
        Sample cell = canvas.Clone(new CubemapRect(0, 0, 8, 8, canvas.Layer.PrimaryFace)).GetCellAt(3, 4);
        Assert.Equal((1073741823, VerticalRange.Full.ToIndex(0.25)), (cell.Coverage, cell.Elevation));
    }

    [Fact]
    public void Brush_OverlayPaintsTheFirstBrushOverTheSecond()
    {
        var target = new RenderTarget(5, 5, BufferOptions.All);
        ((Brush)Brush.CreateUniform(new Sample(300))).Overlay(Brush.CreateUniform(new Sample(50))).Paint(null, target);
        Assert.Equal(300, target.Canvas.GetCellAt(2, 2).Elevation);
        ((Brush)Brush.CreateUniform(new Sample(70))).Overlay(Brush.CreateRadial(5, 1, 0.5)).Paint(null, target);
        Assert.Equal((70, 70), (target.Canvas.GetCellAt(2, 2).Elevation, target.Canvas.GetCellAt(0, 0).Elevation));
    }

    [Fact]
    public void RegionImage_OfATextureLayerHasAlphaAndItsWrittenImageKeepsTheCoverage()
    {
        ILayerCanvas canvas = new HeightmapMemory(4, 4, SwitchState.Rect, BufferOptions.Texture | BufferOptions.Coverage, World(4, 4), VerticalRange.Full, true);
        CubemapRect all = new CubemapRect(0, 0, 4, 4, canvas.Layer.PrimaryFace);
        HeightmapRegion patch = HeightmapRegion.Create(4, 4, BufferOptions.All);
        patch.FillWith(new Sample(0, PackedColor.FromBytes(200, 100, 50), 0L, One / 2, 0));
        canvas.Paint(all, patch);
        IUnitValue image = canvas.CreateProducer(BufferOptions.Texture | BufferOptions.Coverage, all);
        Assert.Equal(RenderFlags2.Rgba8, image.Measure().Render);
        FilePath path = TempPath("texture.tga");
        RuntimeTests.EnsureTaskPool();
        var progress = new ProgressCounter();
        image.Convert(ImageDefaults.Writer.CreateWriter(path)).Execute(progress);
        Assert.Null(progress.TakeError());
        long pixel = ColorBuffer.FromSource(ImageSource.FromFile(DataSource.FromPath(path), ImageDefaults.Default)).GetPixel(1, 1);
        Assert.Equal(128, PackedColor.GetAlpha8(pixel), 1.0);
    }

    [Fact]
    public void RenderTarget_ADerivedTargetRecomputesNormalsWithoutTouchingTheSources()
    {
        var target = new RenderTarget(5, 5, BufferOptions.All);
        target.Canvas.SetCellAt(2, 2, new Sample(100000));
        float[] normals = (float[])target.Values.Samples.Clone();
        // A mask brush reads elevation, so the derived target starts from the source's elevation.
        ILayerState reader = Brush.CreateUniform(new Sample(0), BufferOptions.Elevation)
            .Wrap(new ConstantHeightmap(new Sample(0), BufferOptions.Default, 5, 5, SwitchState.Rect, World(5, 5), VerticalRange.Full, false), BufferOptions.Elevation);
        RenderTarget derived = target.Derive(reader);
        Assert.Equal(100000, derived.Canvas.GetCellAt(2, 2).Elevation);
        Brush.CreateUniform(new Sample(0), BufferOptions.Elevation).Paint(null, derived);
        Assert.NotEqual(normals, derived.Values.Samples);
        Assert.Equal(normals, target.Values.Samples);
    }

    [Fact]
    public void Brush_RadialFallsOffLinearlyFromTheCentreCell()
    {
        var target = new RenderTarget(7, 7, BufferOptions.All);
        Brush.CreateRadial(7, 1, 0).Paint(null, target);
        // Radius 3 around cell (3, 3): full at the centre, 1 - 1/3 one cell across, 1 - sqrt(2)/3 diagonally.
        Assert.Equal(One, target.Canvas.GetCellAt(3, 3).Coverage);
        Assert.Equal(2.0 / 3, target.Canvas.GetCellAt(4, 3).Coverage / (double)One, 6);
        Assert.Equal(1 - System.Math.Sqrt(2) / 3, target.Canvas.GetCellAt(2, 2).Coverage / (double)One, 6);
        Assert.Equal(0, target.Canvas.GetCellAt(0, 3).Coverage);
    }
}
