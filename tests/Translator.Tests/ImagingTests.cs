using Xunit;

public class ImagingTests
{
    [Fact]
    public void RenderFlags2_TraitBitsMatchTheReadersCasts()
    {
        // TgaImageReader casts (isGray ? 1 : 2) | (alpha ? 4 : 0); TiffRasterReader uses Gray/Rgb/Alpha.
        Assert.Equal(RenderFlags2.Gray, (RenderFlags2)1);
        Assert.Equal(RenderFlags2.Rgb, (RenderFlags2)2);
        Assert.Equal(RenderFlags2.Alpha, (RenderFlags2)4);
        Assert.Equal(RenderFlags2.Gray, RenderFlags2.Gray);
        Assert.Equal(RenderFlags2.Rgb | RenderFlags2.Alpha, RenderFlags2.Rgb | RenderFlags2.Alpha);
        // ClampedAlpha drops Translucent to mark the image opaque.
        Assert.Equal(RenderFlags2.Rgb, (RenderFlags2.Rgb | RenderFlags2.Alpha) & ~RenderFlags2.Translucent);
    }

    [Fact]
    public void ElementKind_ChannelMinusOneIsTheOffsetInAPixel()
    {
        // ToneCurve reads Pixels[(int)channel - 1 + 4 * i]; ChannelExtract indexes inputs by channel.
        Assert.Equal(0, (int)ElementKind.Red - 1);
        Assert.Equal(3, (int)ElementKind.Alpha - 1);
        Assert.Equal(0, (int)ElementKind.Intensity);
        Assert.Equal(5, (int)ElementKind.Void);
    }

    [Fact]
    public void ColorMapping_ScaleGoesToChannelsAndOffsetBack()
    {
        // ColorBuffer.DefaultRange: 16-bit values on 24-bit channels.
        ColorMapping range = new ColorMapping(0.0, 65535.0, 0.0, 16777215.0);
        LinearMap toChannel = range.Scale;
        LinearMap toValue = range.Offset;
        Assert.Equal(16777215.0, 65535.0 * toChannel.Scale + toChannel.Offset, 6);
        Assert.Equal(65535.0, 16777215.0 * toValue.Scale + toValue.Offset, 6);
        // Factor and Bias go the other way (FloatRaster reads channels through MapScale.Factor).
        Assert.Equal(65535.0, 16777215.0 * toChannel.Factor + toChannel.Bias, 6);
        Assert.Equal(1.0, new ColorMapping(-1.0, 1.0, 0.0, 16777215.0).Map(16777215.0), 9);
        Assert.True(ColorMapping.Undefined.IsUndefined);
    }

    [Fact]
    public void Color_SrgbBytesSurviveTheLinearRoundTrip()
    {
        // PackedColor.FromBytes stores GammaToLinear(v * 257); GetRed8 gives (LinearToGamma(c) + 128) / 257.
        for (int v = 0; v < 256; v++)
            Assert.Equal(v, (Color.LinearToGamma(Color.GammaToLinear(v * 257)) + 128) / 257);
        Assert.Equal(0, Color.GammaToLinear(0));
        Assert.Equal(65535, Color.GammaToLinear(65535));
        Assert.True(Color.GammaToLinear(32768) < 32768);
    }

    private static ColorBuffer Sample(bool alpha)
    {
        ColorBuffer image = ColorBuffer.Create(5, 3);
        image.FillRect(0, 0, 5, 3, PackedColor.FromBytes(10, 20, 30, alpha ? 128 : 255));
        image.SetPixel(4, 2, PackedColor.FromBytes(200, 100, 50, 255));
        return image;
    }

    private static ColorBuffer ReadBack(FilePath path) =>
        ColorBuffer.FromSource(ImageSource.FromFile(DataSource.FromPath(path), ImageDefaults.Default));

    [Theory]
    [InlineData("bmp", false)]
    [InlineData("bmp", true)]
    [InlineData("tga", false)]
    [InlineData("tga", true)]
    public void SaveImage_ThenReadBack_KeepsSizeAndPixels(string extension, bool alpha)
    {
        var dir = System.IO.Directory.CreateTempSubdirectory();
        try
        {
            FilePath path = FilePath.Parse(System.IO.Path.Combine(dir.FullName, "a." + extension));
            Sample(alpha).SaveImage(path);
            ColorBuffer image = ReadBack(path);
            Assert.Equal(5, image.Width4);
            Assert.Equal(3, image.Height4);
            long corner = image.GetPixel(4, 2), first = image.GetPixel(0, 0);
            Assert.Equal(200, PackedColor.GetRed8(corner));
            Assert.Equal(50, PackedColor.GetBlue8(corner));
            Assert.Equal(20, PackedColor.GetGreen8(first));
            Assert.Equal(alpha ? 128 : 255, PackedColor.GetAlpha8(first));
            // The TGA descriptor's low bits count the alpha bits of a pixel.
            if (extension == "tga")
                Assert.Equal(alpha ? 8 : 0, System.IO.File.ReadAllBytes(System.IO.Path.Combine(dir.FullName, "a.tga"))[17] & 15);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void SaveImage_Pxb_NeedsTheLicencedCoderTables()
    {
        // PXB planes go through RangeCoder, whose starting model is unlocked from the licence.
        var dir = System.IO.Directory.CreateTempSubdirectory();
        try
        {
            FilePath path = FilePath.Parse(System.IO.Path.Combine(dir.FullName, "a.pxb"));
            Assert.Throws<BadStateException>(() => Sample(true).SaveImage(path));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Downsample_AveragesTwoByTwoAndRoundsOddSizesUp()
    {
        ColorBuffer image = ColorBuffer.Create(3, 2);
        image.FillRect(0, 0, 3, 2, PackedColor.FromChannels(0, 0, 0));
        image.FillRect(0, 0, 1, 2, PackedColor.FromChannels(40000, 0, 0));
        image.FillRect(1, 0, 1, 2, PackedColor.FromChannels(20000, 0, 0));
        ColorBuffer half = image.Downsample();
        Assert.Equal(2, half.Width4);
        Assert.Equal(1, half.Height4);
        Assert.Equal(30000, PackedColor.GetRed16(half.GetPixel(0, 0)));
    }

    [Fact]
    public void CompositeAdd_SaturatesAndDrawingIsFoundByTrimBorders()
    {
        ColorBuffer a = ColorBuffer.Create(2, 1), b = ColorBuffer.Create(2, 1), sum = ColorBuffer.Create(2, 1);
        a.FillRect(0, 0, 2, 1, PackedColor.FromChannels(40000, 100, 0));
        b.FillRect(0, 0, 2, 1, PackedColor.FromChannels(40000, 200, 0));
        sum.Composite(a, b, ColorOperation.Add);
        Assert.Equal(65535, PackedColor.GetRed16(sum.GetPixel(1, 0)));
        Assert.Equal(300, PackedColor.GetGreen16(sum.GetPixel(1, 0)));

        ColorBuffer canvas = ColorBuffer.Create(10, 8);
        canvas.FillRect(0, 0, 10, 8, 0L);
        canvas.DrawLine(2, 3, 6, 3, PackedColor.FromBytes(255, 0, 0));
        canvas.DrawRect(4, 1, 2, 5, PackedColor.FromBytes(0, 255, 0));
        ColorBuffer trimmed = canvas.TrimBorders(out Rect bounds);
        Assert.Equal((2, 1, 6, 5), (bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY));
        Assert.Equal(5, trimmed.Width4);
        ColorBuffer empty = ColorBuffer.Create(3, 3);
        empty.FillRect(0, 0, 3, 3, 0L);
        Assert.Null(empty.TrimBorders(out _));
    }

    [Fact]
    public void ScaleAndSampleBilinear_InterpolateBetweenPixels()
    {
        ColorBuffer image = ColorBuffer.Create(2, 1);
        image.SetPixel(0, 0, PackedColor.FromChannels(0, 0, 0));
        image.SetPixel(1, 0, PackedColor.FromChannels(0, 0, 0));
        ColorBuffer wide = ColorBuffer.Create(2, 2);
        wide.FillRect(0, 0, 1, 2, PackedColor.FromChannels(0, 0, 0));
        wide.FillRect(1, 0, 1, 2, PackedColor.FromChannels(0, 0, 60000));
        Assert.Equal(30000, PackedColor.GetBlue16(wide.SampleBilinear(1.0, 1.0)));
        Assert.Equal(0, PackedColor.GetBlue16(wide.SampleBilinear(0.2, 0.5)));

        ColorBuffer big = ColorBuffer.Create(4, 4);
        big.FillRect(0, 0, 4, 4, PackedColor.FromBytes(10, 200, 30));
        ColorBuffer small = big.Scale(2, 2);
        Assert.Equal(2, small.Width4);
        Assert.Equal(200, PackedColor.GetGreen8(small.GetPixel(1, 1)));
    }

    [Fact]
    public void ColorRamp_InterpolatesAndClampsAtTheEnds()
    {
        long black = PackedColor.FromChannels(0, 0, 0), white = PackedColor.FromChannels(60000, 60000, 60000);
        INumber ramp = ColorRamp.FromRange(black, white, 10.0, 20.0);
        Assert.Equal(30000, PackedColor.GetRed16(ramp.ColorAt(15.0)), 1.0);
        Assert.Equal(black, ramp.ColorAt(0.0));
        Assert.Equal(white, ramp.ColorAt(99.0));
        // A reversed range swaps the colours so the mapping stays the same.
        Assert.Equal(white, ColorRamp.FromRange(white, black, 20.0, 10.0).ColorAt(99.0));
        INumber stops = new ColorRamp().Append(0.0, black).Append(1.0, white).Append(2.0, black);
        Assert.Equal(white, stops.ColorAt(1.0));
        Assert.Equal(30000, PackedColor.GetGreen16(stops.ColorAt(1.5)), 1.0);
    }

    [Fact]
    public void PackedColor_PackedFormatsRoundTrip()
    {
        Assert.Equal(unchecked((int)0x80FF0010), PackedColor.ToArgb8888(PackedColor.FromArgb8888(unchecked((int)0x80FF0010))));
        long mid = PackedColor.Lerp(PackedColor.FromChannels(0, 0, 0, 0), PackedColor.FromChannels(1000, 2000, 3000, 4000), 0x8000);
        Assert.Equal(1000, PackedColor.GetGreen16(mid), 1.0);
    }

    [Theory]
    [InlineData("RGBA8888", 1)]
    [InlineData("RGB565", 5)]
    [InlineData("ARGB4444", 9)]
    [InlineData("DXT1", 12)]
    [InlineData("DXT5", 12)]
    public void SampleLevel_PacksAndUnpacksTexels(string format, int tolerance)
    {
        ColorBuffer image = ColorBuffer.Create(8, 8);
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 8; x++)
                image.SetPixel(x, y, PackedColor.FromBytes(x * 30, 80 + y, 100));
        PixelFormat pixelFormat = format switch
        {
            "RGBA8888" => PixelFormat.Rgba8888,
            "RGB565" => PixelFormat.Rgb565,
            "ARGB4444" => PixelFormat.Argb4444,
            "DXT1" => PixelFormat.Dxt1,
            _ => PixelFormat.Dxt5,
        };
        SampleLevel level = pixelFormat.CreateLevel(8, 8, 0);
        level.CopyRegion(image);
        ColorBuffer back = ColorBuffer.Create(8, 8);
        level.WriteRegion(back);
        foreach (var (x, y) in new[] { (0, 0), (7, 0), (3, 5), (7, 7) })
        {
            long expected = image.GetPixel(x, y), actual = back.GetPixel(x, y);
            Assert.InRange(PackedColor.GetRed8(actual) - PackedColor.GetRed8(expected), -tolerance, tolerance);
            Assert.InRange(PackedColor.GetGreen8(actual) - PackedColor.GetGreen8(expected), -tolerance, tolerance);
        }
    }

    [Fact]
    public void ImageDefaults_PicksFormatsBySignatureThenExtension()
    {
        Assert.Same(ImageDefaults.Bmp, ImageDefaults.FromHeader(new byte[] { 0x42, 0x4D, 0, 0 }, 4));
        Assert.Same(ImageDefaults.Hdr, ImageDefaults.FromHeader(System.Text.Encoding.ASCII.GetBytes("#?RADIANCE\n"), 11));
        Assert.Null(ImageDefaults.FromHeader(new byte[] { 1, 2, 3 }, 3));
        // TGA has no signature: only its extension names it, for reading and for writing.
        Assert.Same(ImageDefaults.Tga, ImageDefaults.FromExtension(FilePath.Parse("/x/a.TGA")));
        Assert.IsType<TgaWriter>(ImageDefaults.Writer.CreateWriter(FilePath.Parse("/x/a.tga")));
        Assert.Throws<System.ArgumentException>(() => ImageDefaults.Writer.CreateWriter(FilePath.Parse("/x/a.jpg")));
        Assert.Throws<System.ArgumentException>(() => ImageDefaults.Default.CreateImage(DataSource.FromBytes(new sbyte[] { 1, 2, 3 }), Axes.Buffered));
    }
    [Fact]
    public void ImageWriteTask_WritesAnImageExpressionThroughItsWriter()
    {
        var dir = System.IO.Directory.CreateTempSubdirectory();
        try
        {
            FilePath path = FilePath.Parse(System.IO.Path.Combine(dir.FullName, "a.tga"));
            IUnitValue image = ImageSource.Constant(3, 2, PackedColor.FromBytes(200, 100, 50)).CreateRect(1, 0, 2, 2);
            RuntimeTests.EnsureTaskPool();
            var progress = new ProgressCounter();
            image.Convert(ImageDefaults.Writer.CreateWriter(path)).Execute(progress);
            Assert.Null(progress.TakeError());
            ColorBuffer back = ReadBack(path);
            Assert.Equal((2, 2), (back.Width4, back.Height4));
            Assert.Equal(100, PackedColor.GetGreen8(back.GetPixel(1, 1)), 1.0);
        }
        finally
        {
            dir.Delete(true);
        }
    }
    [Fact]
    public void ColorRamp_EdgeBandsAndViewportGradient()
    {
        long band = PackedColor.FromChannels(0, 40000, 0), outer = PackedColor.FromChannels(0, 0, 40000);
        INumber edges = ColorRamp.FromEdgeBands(1.0, band, outer);
        Assert.Equal(band, edges.ColorAt(0.2));
        Assert.Equal(outer, edges.ColorAt(-3.0));
        Assert.Equal(0L, edges.ColorAt(3.0));
        // A range far from Earth's gets the Planet gradient stretched over it.
        INumber viewport = ColorRamp.FromViewport(new VerticalRange(0, 10));
        Assert.Equal(PackedColor.GetBlue16(ColorRamp.Planet.ColorAt(-1.0)), PackedColor.GetBlue16(viewport.ColorAt(0.0)), 2.0);
        Assert.Equal(PackedColor.GetRed16(ColorRamp.Planet.ColorAt(0.0)), PackedColor.GetRed16(viewport.ColorAt(5.0)), 2.0);
        Assert.Equal(PackedColor.GetGreen16(ColorRamp.Planet.ColorAt(1.0)), PackedColor.GetGreen16(viewport.ColorAt(10.0)), 2.0);
    }

    [Fact]
    public void Curves_AreRebuiltFromTheContinuityTheyReport()
    {
        // The curve schema writes a curve's Category as its continuity (Position, Tangent,
        // Curvature) and reads it back through CurveBase.Create, which picks the curve class.
        Assert.IsType<CatmullRomCurve>(CurveBase.Create(CurveBase.Create(Kind.CatmullRom).Category));
        Assert.IsType<LinearCurve>(CurveBase.Create(CurveBase.Create(Kind.Linear).Category));
        Assert.IsType<UniformBSplineCurve>(CurveBase.Create(CurveBase.Create(Kind.UniformBSpline).Category));
    }

    [Fact]
    public void PyramidRegionImage_ResolvesItsGeoreferenceWhenAskedForSpatialInfo()
    {
        // ImageOperations asks an image for its georeference with GetInfo(Axes.Spatial).
        RuntimeTests.EnsureTaskPool();
        PyramidSourceData flat = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).WithGeoref(Raster.WebMercator).BuildTile(PackedColor.FromChannels(1, 2, 3));
        IUnitValue region = flat.CreateTransform(2, new CubemapRect(0, 0, 256, 256, Orientation.Flat));
        Raster georef = region.GetInfo(Axes.Spatial).Source;
        Assert.NotNull(georef);
        Assert.Equal(-20037508.342789244, georef.Transform.Project(0.5, 0.5).X, 6);
        // Image_Import asks for the input's georeference with Axes.Coordinates.
        Assert.NotNull(region.GetInfo(Axes.Coordinates).Source);
    }
}

public class ImageReaderTests
{
    private static ColorBuffer Decode(byte[] bytes, string extension)
    {
        var dir = System.IO.Directory.CreateTempSubdirectory();
        try
        {
            string file = System.IO.Path.Combine(dir.FullName, "a." + extension);
            System.IO.File.WriteAllBytes(file, bytes);
            return ColorBuffer.FromSource(ImageSource.FromFile(DataSource.FromPath(FilePath.Parse(file)), ImageDefaults.Default));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Gif_DecodesLzwIndicesThroughThePaletteWithTransparency()
    {
        // 3x2, palette red/green/blue/grey, grey (3) transparent; indices 0 1 2 / 3 1 0.
        ColorBuffer image = Decode(System.Convert.FromHexString(
            "47494638396103000200810000ff000000ff000000ff09090921f90401000003002c000000000300020000020444340105003b"), "gif");
        Assert.Equal((3, 2), (image.Width4, image.Height4));
        Assert.Equal(255, PackedColor.GetRed8(image.GetPixel(0, 0)));
        Assert.Equal(255, PackedColor.GetGreen8(image.GetPixel(1, 1)));
        Assert.Equal(255, PackedColor.GetBlue8(image.GetPixel(2, 0)));
        Assert.Equal(255, PackedColor.GetRed8(image.GetPixel(2, 1)));
        Assert.Equal(0, PackedColor.GetAlpha8(image.GetPixel(0, 1)));
        Assert.Equal(255, PackedColor.GetAlpha8(image.GetPixel(1, 0)));
    }

    [Fact]
    public void Hdr_DecodesFlatRgbeScanlines()
    {
        // 3x2 pixels of RGBE (128, 64, 32, 129): 1.0, 0.5, 0.25.
        ColorBuffer image = Decode(System.Convert.FromHexString(
            "233f52414449414e43450a464f524d41543d33322d6269745f726c655f726762650a0a2d592032202b5820330a" +
            "804020818040208180402081804020818040208180402081"), "hdr");
        Assert.Equal((3, 2), (image.Width4, image.Height4));
        long pixel = image.GetPixel(2, 1);
        Assert.Equal(PackedColor.GetRed16(pixel), 2 * PackedColor.GetGreen16(pixel), 2.0);
        Assert.Equal(PackedColor.GetGreen16(pixel), 2 * PackedColor.GetBlue16(pixel), 2.0);
        Assert.Equal(pixel, image.GetPixel(0, 0));
    }

    [Fact]
    public void Dds_DecodesUncompressedBgraMasks()
    {
        var bytes = new System.IO.MemoryStream();
        var w = new System.IO.BinaryWriter(bytes);
        w.Write(0x20534444);
        foreach (int v in new[] { 124, 0x1007, 2, 2, 8, 0, 0 })
            w.Write(v);
        w.Write(new byte[44]);
        foreach (int v in new[] { 32, 0x41, 0, 32, 0xFF0000, 0xFF00, 0xFF, unchecked((int)0xFF000000), 0x1000, 0, 0, 0, 0 })
            w.Write(v);
        foreach (uint bgra in new[] { 0xFFFF0000u, 0xFF00FF00u, 0x800000FFu, 0xFF102030u })
            w.Write(bgra);
        ColorBuffer image = Decode(bytes.ToArray(), "dds");
        Assert.Equal((2, 2), (image.Width4, image.Height4));
        Assert.Equal(255, PackedColor.GetRed8(image.GetPixel(0, 0)));
        Assert.Equal(255, PackedColor.GetGreen8(image.GetPixel(1, 0)));
        Assert.Equal(255, PackedColor.GetBlue8(image.GetPixel(0, 1)));
        Assert.Equal(128, PackedColor.GetAlpha8(image.GetPixel(0, 1)));
        Assert.Equal(0x20, PackedColor.GetGreen8(image.GetPixel(1, 1)));
    }

    [Fact]
    public void Tiff_DecodesAPackBitsStripOfRgb()
    {
        // 2x2 sRGB (tag 40961), one strip: a literal run (red, blue) and a repeat run (grey 100).
        ColorBuffer image = Decode(System.Convert.FromHexString(
            "49492a00080000000b000001030001000000020000000101030001000000020000000201030003000000920000000301030001000000058000000601" +
            "030001000000020000001101040001000000980000001501030001000000030000001601030001000000020000001701040001000000090000001c01" +
            "0300010000000100000001a0030001000000010000000000000008000800080005ff00000000fffb64"), "tif");
        Assert.Equal((2, 2), (image.Width4, image.Height4));
        Assert.Equal(255, PackedColor.GetRed8(image.GetPixel(0, 0)));
        Assert.Equal(255, PackedColor.GetBlue8(image.GetPixel(1, 0)));
        Assert.Equal(0, PackedColor.GetGreen8(image.GetPixel(1, 0)));
        Assert.Equal(100, PackedColor.GetGreen8(image.GetPixel(1, 1)));
    }

    [Fact]
    public void ChannelScale_ConvertsBetweenBitDepthsWithRounding()
    {
        // The bodies scale 16 -> 24 (ScaleTo16), 24 -> 16, 24 -> 8 and 16 -> 8 bits; negatives stay -1.
        Assert.Equal(16777215, ChannelScale.ScaleTo16(65535));
        Assert.Equal(65535, ChannelScale.ScaleFrom8To16(16777215));
        Assert.Equal(255, ChannelScale.ScaleFrom16To8(16777215));
        Assert.Equal(128, ChannelScale.ScaleFrom16To8(128 * 65793));
        Assert.Equal(255, ChannelScale.ScaleTo8Truncated(65535));
        Assert.Equal(-1, ChannelScale.ScaleTo16(-5));
    }

    [Fact]
    public void Curves_LinearInterpolatesAndCatmullRomPassesThroughKeys()
    {
        IVectorLike linear = CurveBase.Create(Kind.Linear).Add(2).Add(6);
        Assert.Equal(3.0, linear.Evaluate(0.25), 9);
        Assert.Equal(6.0, linear.Evaluate(5.0), 9);
        Assert.Equal(4.0, linear.Integrate(0.0, 1.0), 6);
        IVectorLike spline = CurveBase.Create(Kind.CatmullRom).Add(0).Add(1).Add(4).Add(9);
        Assert.Equal(1.0, spline.Evaluate(1.0), 9);
        Assert.Equal(4.0, spline.Evaluate(2.0), 9);
        Assert.InRange(spline.Evaluate(1.5), 1.0, 4.0);
        Assert.True(double.IsNaN(CurveBase.Create(Kind.Linear).Evaluate(0.5)));
    }

    [Fact]
    public void ConstantImage_ReadsAndThroughThePointCoverageFilter()
    {
        long grey = PackedColor.FromChannels(40000, 20000, 10000);
        IMutableMeasurement image = ImageSource.Constant(4, 2, grey).Normalize();
        ColorBuffer pixels = ColorBuffer.FromImage(image);
        Assert.Equal((4, 2), (pixels.Width4, pixels.Height4));
        Assert.Equal(20000, PackedColor.GetGreen16(pixels.GetPixel(3, 1)), 2.0);

        // Point coverage samples at pixel corners: one sample more each way.
        IMutableMeasurement points = ((ImageNodeBase)ImageSource.Constant(4, 2, grey).Normalize()).CreateTaggedOrDefault(Visibility.Point);
        ColorBuffer filtered = ColorBuffer.FromImage(points);
        Assert.Equal((5, 3), (filtered.Width4, filtered.Height4));
        Assert.Equal(10000, PackedColor.GetBlue16(filtered.GetPixel(4, 2)), 2.0);
        Assert.Equal(40000, PackedColor.GetRed16(filtered.GetPixel(2, 1)), 2.0);
    }

    [Fact]
    public void SampleBuffer_PaintCropLayoutAndFill()
    {
        ColorBuffer image = ColorBuffer.Create(3, 2);
        for (int i = 0; i < 6; i++)
            image.SetPixel(i % 3, i / 3, i + 1);
        // A view of the right 2x2 block, copied out contiguously.
        ColorBuffer view = (ColorBuffer)image.Crop(1, 0, 2, 2);
        Assert.Equal(2L, view.GetPixel(0, 0));
        Assert.Equal(6L, view.GetPixel(1, 1));
        ColorBuffer copy = (ColorBuffer)view.Invert();
        Assert.Equal(5L, copy.GetPixel(0, 1));
        // The horizontal mirror of the top-left 2x2 block.
        image.Paint(0, 0, 2, 2, ErrorCode.Horizontal);
        Assert.Equal((2L, 1L, 5L), (image.GetPixel(0, 0), image.GetPixel(1, 0), image.GetPixel(0, 1)));
        // Scrolling right by one moves each row's pixels one step.
        image.Layout(1, 0);
        Assert.Equal(2L, image.GetPixel(1, 0));
        image.FillValue(7L);
        Assert.True(image.IsUniform(7L));
    }

    [Fact]
    public void SampleBuffer_TransposeMovesTheLastRowOfTheRectangleToo()
    {
        ColorBuffer image = ColorBuffer.Create(3, 3);
        for (int i = 0; i < 9; i++)
            image.SetPixel(i % 3, i / 3, i + 1);
        // 3 by 2 becomes 2 by 3: pixel (2, 1) lands at (1, 2).
        image.Paint(0, 0, 3, 2, ErrorCode.Transpose);
        Assert.Equal((4L, 3L, 2L, 6L), (image.GetPixel(1, 0), image.GetPixel(0, 2), image.GetPixel(0, 1), image.GetPixel(1, 2)));
        // A single row becomes a single column.
        ColorBuffer row = ColorBuffer.Create(3, 3);
        for (int i = 0; i < 3; i++)
            row.SetPixel(i, 0, i + 1);
        row.Paint(0, 0, 3, 1, ErrorCode.Transpose);
        Assert.Equal((1L, 2L, 3L), (row.GetPixel(0, 0), row.GetPixel(0, 1), row.GetPixel(0, 2)));
    }

    [Fact]
    public void ColorBuffer_SetFlagsKeepsTheGreyBit()
    {
        // PyramidLayerBase sets a grey format (Depth) on the buffer before Scan, which writes the
        // planes that Format names (Scan itself is licence-gated).
        ColorBuffer image = ColorBuffer.Create(2, 1);
        image.SetFlags(RenderFlags2.Gray | RenderFlags2.Alpha);
        Assert.Equal(RenderFlags2.Gray | RenderFlags2.Alpha, image.Format);
    }

    [Fact]
    public void PackedColor_HsvRoundTripAndSourceOverBlend()
    {
        long orange = PackedColor.FromChannels(60000, 30000, 6000);
        long back = PackedColor.FromHsvPacked(PackedColor.ToHsv(orange));
        Assert.Equal(60000, PackedColor.GetRed16(back), 2.0);
        Assert.Equal(30000, PackedColor.GetGreen16(back), 2.0);
        Assert.Equal(6000, PackedColor.GetBlue16(back), 2.0);
        long white = PackedColor.FromChannels(65535, 65535, 65535);
        long halfBlack = PackedColor.FromChannels(0, 0, 0, 32768);
        Assert.Equal(32767, PackedColor.GetRed16(PackedColor.Blend(white, halfBlack)), 2.0);
        Assert.Equal(white, PackedColor.Blend(white, PackedColor.FromChannels(0, 0, 0, 0)));
        Assert.Equal(20000, PackedColor.GetBlue16(PackedColor.Average(PackedColor.FromChannels(0, 0, 10000), PackedColor.FromChannels(0, 0, 30000))), 1.0);
    }

    [Fact]
    public void PackedColor_PerceptualDistanceReadsTheCosineOfAFullTurnHue()
    {
        // Red just short of a full turn of hue: its cosine is the sine table's entry 1536 + 384.
        Assert.Equal(1.0, PackedColor.PerceptualDistance(PackedColor.FromChannels(65535, 0, 100), PackedColor.FromChannels(0, 65535, 0)));
    }

    [Fact]
    public void SignedIntRaster_MoveScalesAndClampsToTheSignedRange()
    {
        SignedIntRaster small = SignedIntRaster.Create(2, 2), large = SignedIntRaster.Create(2, 2);
        small.FillValue(100);
        large.FillValue(0x3ffffff0);
        small.Move(2.0, 5.0);
        large.Move(2.0, 5.0);
        Assert.True(small.IsUniform(205));
        Assert.True(large.IsUniform(0x3fffffff));
        large.Move(-1.0, -0.5);
        Assert.True(large.IsUniform(-0x3fffffff));
    }

    [Fact]
    public void ScalarNoise_ArithmeticNodesAndOctaveSumsEvaluate()
    {
        IScalarFunction three = ScalarNodeBase.Create(3.0), four = ScalarNodeBase.Create(4.0);
        Assert.Equal(7.0, three.Add(four).Evaluate(0.5, 1.0, 2.0), 9);
        Assert.Equal(3.0, three.Min(four).Evaluate(0.0, 0.0, 0.0), 9);
        Assert.Equal(3.0, three.Lerp(0.0, 3.5).Evaluate(1.0, 1.0, 1.0), 9);
        // n(p) + a n(f p) + a^2 n(f^2 p) for a constant n.
        Assert.Equal(1.75 * 4.0, new SummedOctaveNoise(3, 0.5, 2.0, four).Evaluate(0.3, 0.2, 0.1), 9);
        IScalarFunction perlin = ScalarNodeBase.Variable;
        Assert.Equal(perlin.Evaluate(0.3, 0.7, 0.1), perlin.Evaluate(0.3, 0.7, 0.1));
        Assert.InRange(perlin.Evaluate(0.3, 0.7, 0.1), -1.5, 1.5);
    }

    [Fact]
    public void Jpeg_DecodesABaselineGreyBlock()
    {
        // 8x8 grey baseline JPEG: quantisation 1, one DC code (category 8: +128 -> level 144), one AC code (EOB).
        ColorBuffer image = Decode(System.Convert.FromHexString("ffd8ffdb004300" +
            string.Concat(System.Linq.Enumerable.Repeat("01", 64)) +
            "ffc0000b080008000801011100ffc40014000100000000000000000000000000000008" +
            "ffc40014100100000000000000000000000000000000ffda0008010100003f00403fffd9"), "jpg");
        Assert.Equal((8, 8), (image.Width4, image.Height4));
        Assert.Equal(144, PackedColor.GetRed8(image.GetPixel(0, 0)), 1.0);
        Assert.Equal(144, PackedColor.GetBlue8(image.GetPixel(7, 7)), 1.0);
    }

    [Fact]
    public void Tiff_DecodesAnLzwStripWithHorizontalPrediction()
    {
        // The same pixels as the PackBits test, LZW-coded (tag 259 = 5) with predictor 2 (tag 317).
        ColorBuffer image = Decode(System.Convert.FromHexString(
            "49492a00080000000c0000010300010000000200000001010300010000000200000002010300030000009e0000000301030001000000050000000601" +
            "030001000000020000001101040001000000a400000015010300010000000300000016010300010000000200000017010400010000000e0000001c01" +
            "030001000000010000003d010300010000000200000001a00300010000000100000000000000080008000800803fc000000801fe648440c01010"), "tif");
        Assert.Equal(255, PackedColor.GetRed8(image.GetPixel(0, 0)));
        Assert.Equal(255, PackedColor.GetBlue8(image.GetPixel(1, 0)));
        Assert.Equal(0, PackedColor.GetRed8(image.GetPixel(1, 0)));
        Assert.Equal(100, PackedColor.GetGreen8(image.GetPixel(1, 1)));
    }

    [Fact]
    public void ImageOperations_MontageCropBlendAndResizeConstantImages()
    {
        long red = PackedColor.FromChannels(40000, 0, 0), blue = PackedColor.FromChannels(0, 0, 30000);
        IUnitValue a = ImageSource.Constant(4, 2, red), b = ImageSource.Constant(4, 2, blue);
        ColorBuffer montage = ColorBuffer.FromSource(ImageSource.Grid(2, 0, new[] { a, b }));
        Assert.Equal((8, 2), (montage.Width4, montage.Height4));
        Assert.Equal(red, montage.GetPixel(3, 1));
        Assert.Equal(blue, montage.GetPixel(4, 0));

        ColorBuffer crop = ColorBuffer.FromSource(a.CreateRect(1, 0, 2, 1));
        Assert.Equal((2, 1), (crop.Width4, crop.Height4));

        long sum = ColorBuffer.FromSource(a.Merge(b, ColorOperation.Add)).GetPixel(2, 1);
        Assert.Equal(40000, PackedColor.GetRed16(sum), 2.0);
        Assert.Equal(30000, PackedColor.GetBlue16(sum), 2.0);

        ColorBuffer resized = ColorBuffer.FromSource(a.CreateGrid(2, 1));
        Assert.Equal((2, 1), (resized.Width4, resized.Height4));
        Assert.Equal(40000, PackedColor.GetRed16(resized.GetPixel(1, 0)), 2.0);
    }

    private static T RoundTrip<T>(T value) where T : class, ISerializable
    {
        var output = new MemoryDataStream(1024);
        new BinaryStream2(output).WriteObject(value);
        return (T)new BinaryStream2(MemoryDataStream.FromBytes(output.Buffer.Flip().ToArray())).ReadObject();
    }

    [Fact]
    public void ColorRamps_TransformModulateAndSurviveBinaryRoundTrip()
    {
        long black = PackedColor.FromChannels(0, 0, 0), white = PackedColor.FromChannels(60000, 60000, 60000);
        INumber two = ColorRamp.FromRange(black, white, 0.0, 10.0);
        // Transform(offset, scale) maps the domain to (x - offset) / scale: 0..10 becomes -50..-45.
        INumber moved = two.Transform(100.0, 2.0);
        Assert.Equal(30000, PackedColor.GetRed16(moved.ColorAt(-47.5)), 1.0);
        Assert.Equal(0.5, two.IndexAt(5.0), 9);
        Assert.Equal(30000, PackedColor.GetGreen16(RoundTrip(two).ColorAt(5.0)), 1.0);
        INumber stops = new ColorRamp().Append(0.0, black).Append(1.0, white).Append(3.0, black);
        Assert.Equal(30000, PackedColor.GetBlue16(RoundTrip(stops).ColorAt(2.0)), 1.0);
        long red = PackedColor.FromChannels(65535, 0, 0);
        Assert.Equal(0, PackedColor.GetGreen16(ColorRamp.FromColor(white).Modulate(red).ColorAt(0.0)));
        Assert.Equal(60000, PackedColor.GetRed16(ColorRamp.FromColor(white).Modulate(red).ColorAt(0.0)), 2.0);
    }

    [Fact]
    public void SampleLevel_ConvertToAndResizeKeepTheColours()
    {
        ColorBuffer image = ColorBuffer.Create(4, 4);
        image.FillRect(0, 0, 4, 4, PackedColor.FromBytes(200, 100, 50));
        SampleLevel level = PixelFormat.Rgba8888.CreateLevel(4, 4, 0), copy = PixelFormat.Rgba8888.CreateLevel(4, 4, 0);
        level.CopyRegion(image);
        copy.CopyRegion(image);
        // Resize and ConvertTo dispose the level they start from.
        SampleLevel small = copy.Resize(2, 2, PixelFormat.Rgb565, true);
        Assert.Equal((2, 2), (small.Width, small.Height));
        ColorBuffer back = ColorBuffer.Create(2, 2);
        small.WriteRegion(back);
        Assert.Equal(100, PackedColor.GetGreen8(back.GetPixel(1, 1)), 3.0);
        // (ToBase85/Save write TXB planes through the licence-gated RangeCoder.)
        SampleLevel text = level.ConvertTo(PixelFormat.Argb4444, true);
        ColorBuffer decoded = ColorBuffer.Create(4, 4);
        text.WriteRegion(decoded);
        Assert.Equal(200, PackedColor.GetRed8(decoded.GetPixel(3, 3)), 9.0);
    }

    [Fact]
    public void SampleLevel_ResizeToTheSameSizeStillConvertsTheFormat()
    {
        SampleLevel level = PixelFormat.Rgba8888.CreateLevel(4, 4, 0);
        Assert.Same(PixelFormat.Rgb565, level.Resize(4, 4, PixelFormat.Rgb565, level.Flag).Format);
    }

    [Fact]
    public void SampleLevel_ByteSizeOfALevelOf256MiB()
    {
        // 16384 x 16384 texels of 8 bits are 2^31 bits, but only 2^28 bytes.
        SampleLevel level = PixelFormat.R8.CreateLevel(16384, 16384, 1);
        Assert.Equal(1 << 28, level.ByteSize);
        Assert.Equal(1L << 28, ((IBufferView)level).ByteSize);
        level.Dispose();
    }

    [Fact]
    public void SampleLevel_ReadRegionTakesTheTexelsFromTheOffsetAndPadsPastTheImage()
    {
        ColorBuffer image = ColorBuffer.Create(10, 10);
        image.SetPixel(4, 4, PackedColor.FromBytes(200, 0, 0));
        image.SetPixel(9, 9, PackedColor.FromBytes(0, 200, 0));
        SampleLevel level = PixelFormat.Rgba8888.CreateLevel(8, 8, 0);
        level.ReadRegion(image, 4, 4);
        ColorBuffer back = ColorBuffer.Create(8, 8);
        level.WriteRegion(back);
        Assert.Equal(200, PackedColor.GetRed8(back.GetPixel(0, 0)));
        Assert.Equal(200, PackedColor.GetGreen8(back.GetPixel(5, 5)));
        Assert.Equal(0L, back.GetPixel(7, 7));
        // A block-compressed level padded to a whole block reads from the offset too.
        SampleLevel dxt = PixelFormat.Dxt1.CreateLevel(2, 2, 0);
        dxt.ReadRegion(image, 4, 4);
        ColorBuffer small = ColorBuffer.Create(2, 2);
        dxt.WriteRegion(small);
        Assert.Equal(200, PackedColor.GetRed8(small.GetPixel(0, 0)), 12.0);
    }

    [Fact]
    public void ImageOperations_ChromaKeyAndChannelExtract()
    {
        long green = PackedColor.FromChannels(0, 65535, 0), red = PackedColor.FromChannels(50000, 0, 0);
        IUnitValue montage = ImageSource.Grid(2, 0, new[] { ImageSource.Constant(2, 1, green), ImageSource.Constant(2, 1, red) });
        // The key colour becomes transparent; other colours stay opaque.
        ColorBuffer keyed = ColorBuffer.FromSource(montage.CreateFromTicks(green, 1));
        Assert.Equal(0, PackedColor.GetAlpha16(keyed.GetPixel(0, 0)));
        Assert.Equal(65535, PackedColor.GetAlpha16(keyed.GetPixel(3, 0)));
        // The red channel as grey.
        ColorBuffer channel = ColorBuffer.FromSource(montage.CreateOfKind(ElementKind.Red));
        Assert.Equal(0, PackedColor.GetGreen16(channel.GetPixel(1, 0)), 2.0);
        Assert.Equal(50000, PackedColor.GetGreen16(channel.GetPixel(2, 0)), 2.0);
    }

    [Fact]
    public void RawImage_ReadsInterleavedSamplesAfterTheOffsetWithAStride()
    {
        // Four header bytes, then rows of 2 BGR pixels padded to 8 bytes.
        sbyte[] bytes = (sbyte[])(System.Array)new byte[] { 9, 9, 9, 9, 255, 0, 0, 0, 0, 255, 7, 7, 0, 255, 0, 10, 20, 30, 7, 7 };
        IUnitValue raw = ImageSource.Raw(DataSource.FromBytes(bytes), 2, 2, RawLayout.Bgr8, 4, 8);
        ColorBuffer image = ColorBuffer.FromSource(raw);
        Assert.Equal((2, 2), (image.Width4, image.Height4));
        Assert.Equal(255, PackedColor.GetBlue8(image.GetPixel(0, 0)));
        Assert.Equal(255, PackedColor.GetRed8(image.GetPixel(1, 0)));
        Assert.Equal(255, PackedColor.GetGreen8(image.GetPixel(0, 1)));
        // Raw samples are taken as linear values.
        Assert.Equal(30 * 257, PackedColor.GetRed16(image.GetPixel(1, 1)), 2.0);
    }

    [Fact]
    public void RawImage_ACropBelowTheFirstRowSkipsItsPaddingOnce()
    {
        // The rows of RawImage_ReadsInterleavedSamplesAfterTheOffsetWithAStride; the crop passes over row 0.
        sbyte[] bytes = (sbyte[])(System.Array)new byte[] { 9, 9, 9, 9, 255, 0, 0, 0, 0, 255, 7, 7, 0, 255, 0, 10, 20, 30, 7, 7 };
        ColorBuffer image = ColorBuffer.FromSource(ImageSource.Raw(DataSource.FromBytes(bytes), 2, 2, RawLayout.Bgr8, 4, 8).CreateRect(0, 1, 2, 1));
        Assert.Equal((2, 1), (image.Width4, image.Height4));
        Assert.Equal(255, PackedColor.GetGreen8(image.GetPixel(0, 0)));
        Assert.Equal(30 * 257, PackedColor.GetRed16(image.GetPixel(1, 0)), 2.0);
    }

    [Fact]
    public void ImageOperations_InvertChannelsAndPad()
    {
        IUnitValue image = ImageSource.Constant(2, 2, PackedColor.FromChannels(10000, 20000, 65535));
        long inverted = ColorBuffer.FromSource(image.CreateFromKind(ElementKind.Red)).GetPixel(1, 1);
        Assert.Equal(65535 - 10000, PackedColor.GetRed16(inverted), 2.0);
        Assert.Equal(20000, PackedColor.GetGreen16(inverted), 2.0);
        ColorBuffer padded = ColorBuffer.FromImage(((ImageNodeBase)image.Normalize()).CreateSized(1));
        Assert.Equal((4, 4), (padded.Width4, padded.Height4));
    }

    [Fact]
    public void ColorFunctions_ConstantAndScalarThroughARamp()
    {
        long orange = PackedColor.FromChannels(60000, 30000, 0);
        Assert.Equal(orange, ColorFunctionBase.Constant(orange).Evaluate(1.0, 2.0, 3.0));
        INumber ramp = ColorRamp.FromRange(PackedColor.FromChannels(0, 0, 0), PackedColor.FromChannels(0, 0, 40000), 0.0, 1.0);
        long mid = ScalarNodeBase.Create(0.25).ToColorRamp(ramp).Evaluate(5.0, 5.0, 5.0);
        Assert.Equal(10000, PackedColor.GetBlue16(mid), 1.0);
    }

    [Fact]
    public void Gif_InterlacedRowsComeBackInImageOrder()
    {
        // 1x8, interlaced: rows stored as 0, 4, 2, 6, 1, 3, 5, 7; row r has palette index r % 4 (red 80 * index).
        ColorBuffer image = Decode(System.Convert.FromHexString(
            "47494638396101000800810000000000500000a00000f000002c00000000010008004002040424315a003b"), "gif");
        for (int row = 0; row < 8; row++)
            Assert.Equal(80 * (row % 4), PackedColor.GetRed8(image.GetPixel(0, row)));
    }

    [Fact]
    public void Jpeg_YCbCr420DecodesAlikeFromOneScanOrThree()
    {
        // 16x16, Y sampled 2x2 and Cb/Cr 1x1 (the buffered converter): luma 144 on top, 128 below, Cr 144, Cb 128.
        string head = "ffd8ffdb004300" + string.Concat(System.Linq.Enumerable.Repeat("01", 64)) +
            "ffc00011080010001003012200021100031100ffc4001500000200000000000000000000000000000008" +
            "ffc40014100100000000000000000000000000000000";
        // One interleaved scan, then one scan per component (coefficients kept in block grids).
        foreach (string scans in new[] { "ffda000c03010002000300003f0060017f00c03fffd9",
            "ffda0008010100003f0060017f0fffda0008010200003f001fffda0008010300003f00601fffd9" })
        {
            ColorBuffer image = Decode(System.Convert.FromHexString(head + scans), "jpg");
            Assert.Equal((16, 16), (image.Width4, image.Height4));
            long top = image.GetPixel(15, 7), bottom = image.GetPixel(0, 8);
            Assert.Equal((166, 133, 144), (PackedColor.GetRed8(top), PackedColor.GetGreen8(top), PackedColor.GetBlue8(top)));
            Assert.Equal((150, 117, 128), (PackedColor.GetRed8(bottom), PackedColor.GetGreen8(bottom), PackedColor.GetBlue8(bottom)));
            Assert.Equal(top, image.GetPixel(0, 1));
        }
    }

    [Fact]
    public void PooledRasters_ReadAnImageAndWriteItBack()
    {
        IUnitValue image = ImageSource.Constant(4, 2, PackedColor.FromChannels(65535, 32768, 0));
        // A scalar raster takes the grey of the red channel over its 0..2^30-1 range.
        IntRaster heights = IntRaster.Create(4, 2);
        RasterExtensions2.ReadAll(heights, image.CreateOfKind(ElementKind.Red).Normalize());
        Assert.True(heights.IsUniform(0x3fffffff));
        heights.Invert2();
        Assert.True(heights.IsUniform(0));
        heights.Move(1.0, -5.0);
        Assert.True(heights.IsUniform(0));
        // Bicubic resampling of a ramp shifted by half a sample stays on the ramp.
        for (int x = 0; x < 4; x++)
            heights.FillValue(1000 * x, x, 0, 1, 2);
        IntRaster shifted = IntRaster.Create(4, 2);
        heights.TransformInto(AffineMatrix.Translation(0.5f, 0f), false, shifted);
        Assert.Equal(1500, shifted.Samples[shifted.Offset(1, 1)], 1.0);
        // A material raster keeps four weights (0..255) by channel; the pool's owners give it the 24-bit map.
        LongColorRaster weights = LongColorRaster.Create(4, 2);
        weights.ColorMap = LongColorRaster.ValueRange;
        RasterExtensions2.ReadAll(weights, image.Normalize());
        long back = ColorBuffer.FromImage(RasterExtensions2.OpenCursor(weights)).GetPixel(3, 1);
        Assert.Equal((255, 0, 255), (PackedColor.GetRed8(back), PackedColor.GetBlue8(back), PackedColor.GetAlpha8(back)));
        Assert.Equal(PackedColor.GetGreen8(PackedColor.FromChannels(0, 32768, 0)), PackedColor.GetGreen8(back), 1.0);
    }

    [Fact]
    public void CellularAndClampNoise_Evaluate()
    {
        // Default cellular noise is the distance to the nearest feature point; the clamp bounds it.
        IScalarFunction cellular = ScalarNodeBase.Create();
        double d = cellular.Evaluate(0.3, 1.7, 2.2);
        Assert.InRange(d, 0.0, 2.0);
        Assert.Equal(2 * d + 1, ScalarNodeBase.Create(b0: 2, c: 1).Evaluate(0.3, 1.7, 2.2), 9);
        Assert.Equal(d * d, ScalarNodeBase.Create(b0: 0, a0: 1).Evaluate(0.3, 1.7, 2.2), 9);
        Assert.Equal(d + 0.1, cellular.Lerp(d + 0.1, 9.0).Evaluate(0.3, 1.7, 2.2));
        Assert.Equal(d / 2, cellular.Lerp(-9.0, d / 2).Evaluate(0.3, 1.7, 2.2));
    }

    [Fact]
    public void CellularNoise_NodesWithOtherCoefficientsAreNotEqual()
    {
        Assert.True(ScalarNodeBase.Create(b0: 2, c: 1).Equals((IValueMarker)ScalarNodeBase.Create(b0: 2, c: 1)));
        Assert.False(ScalarNodeBase.Create(b0: 2, c: 1).Equals((IValueMarker)ScalarNodeBase.Create(b0: 2, c: 3)));
        Assert.False(ScalarNodeBase.Create().Equals((IValueMarker)ScalarNodeBase.Create(b0: 0, a0: 1)));
    }

    [Fact]
    public void Noise_SurvivesBinaryRoundTripButConfigNeedsTheLicence()
    {
        IScalarFunction noise = new SummedOctaveNoise(3, 0.5, 2.0, ScalarNodeBase.Create(b0: 2, c: 1).Lerp(0.0, 1.5));
        IScalarFunction back = RoundTrip(noise);
        Assert.Equal(noise.Evaluate(0.3, 0.7, 0.1), back.Evaluate(0.3, 0.7, 0.1));
        Assert.True(noise.Equals((IValueMarker)back));
        // Config text needs the licence-locked config language.
        Assert.IsType<BadStateException>(Assert.ThrowsAny<System.Exception>(() => ((IFactory)noise).ToConfig()).GetBaseException());
    }

    [Fact]
    public void SampleLevel_BitPlaneLevelsNeedTheLicencedCoder()
    {
        // Each 16-bit texel is split into byte planes, which the licence-gated RangeCoder packs.
        var dir = System.IO.Directory.CreateTempSubdirectory();
        try
        {
            SampleLevel level = PixelFormat.Rgb565.CreateLevel(4, 4, 0);
            Assert.Throws<BadStateException>(() => level.Save(FilePath.Parse(System.IO.Path.Combine(dir.FullName, "a.txb"))));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void PyramidLevel_ReadsARegionAsAnImage()
    {
        long red = PackedColor.FromChannels(60000, 0, 0), blue = PackedColor.FromChannels(0, 0, 60000);
        PyramidSourceData pyramid = PixelPyramidBase.Create().WithExtent(1024).WithTileSize(256).BuildTileRange(red, blue);
        // Columns 200..349 of level 1 cross two tiles.
        ColorBuffer image = ColorBuffer.FromSource(pyramid.CreateTransform(1, new CubemapRect(200, 100, 150, 20, Orientation.PosX)));
        Assert.Equal((150, 20), (image.Width4, image.Height4));
        Assert.Equal(30000, PackedColor.GetRed16(image.GetPixel(149, 19)));
        Assert.Equal(30000, PackedColor.GetBlue16(image.GetPixel(0, 0)));
    }

    [Fact]
    public void VectorNoise_OperatorsEvaluateComponentwise()
    {
        // Input: p * 2 + (1, 0, 0); at (1, 1, 1) that is (3, 2, 2).
        IVectorFunction p = VectorFunction.Create(2.0, new Vector3(1, 0, 0)), q = VectorFunction.Create(1.0, Vector3.Zero);
        Assert.Equal(new Vector3(3, 2, 2), p.Evaluate(1, 1, 1));
        Assert.Equal(new Vector3(4, 3, 3), p.Add(q).Evaluate(1, 1, 1));
        Assert.Equal(new Vector3(3, 2, 2), p.Union(q).Evaluate(1, 1, 1));
        Assert.Equal(new Vector3(2, 1, 1), p.Divide(q).Evaluate(1, 1, 1));
        Assert.Equal(1.0, p.Invert().Evaluate(1, 1, 1).Length, 9);
        // Constants fold into the linear node and keep the same meaning.
        IVectorFunction two = VectorFunction.Create(new Vector3(2, 2, 2));
        Assert.Equal(new Vector3(5, 4, 4), p.Add(two).Evaluate(1, 1, 1));
        Assert.Equal(new Vector3(6, 4, 4), p.Union(two).Evaluate(1, 1, 1));
        Assert.Equal(new Vector3(1, 0, 0), p.Divide(two).Evaluate(1, 1, 1));
        Assert.Equal(new Vector3(3, 2, 2), p.Add(two).Divide(two).Evaluate(1, 1, 1));
        Assert.Equal(new Vector3(7, 6, 6), RoundTrip(p.Transform(q.Add(two))).Evaluate(1, 1, 1));
    }

    [Fact]
    public void ImageResize_GrowsThroughTheCubicFilters()
    {
        long red = PackedColor.FromChannels(40000, 0, 0), blue = PackedColor.FromChannels(0, 0, 30000);
        IUnitValue montage = ImageSource.Grid(2, 0, new[] { ImageSource.Constant(2, 1, red), ImageSource.Constant(2, 1, blue) });
        ColorBuffer big = ColorBuffer.FromSource(montage.CreateGrid(8, 3));
        Assert.Equal((8, 3), (big.Width4, big.Height4));
        Assert.Equal(40000, PackedColor.GetRed16(big.GetPixel(0, 2)), 2.0);
        Assert.Equal(30000, PackedColor.GetBlue16(big.GetPixel(7, 0)), 2.0);
        Assert.InRange(PackedColor.GetRed16(big.GetPixel(4, 1)), 1, 39999);
    }

    [Fact]
    public void Coverage_AreaFromPointsAveragesTwoByTwo()
    {
        long red = PackedColor.FromChannels(40000, 0, 0), blue = PackedColor.FromChannels(0, 0, 40000);
        IUnitValue montage = ImageSource.Grid(2, 0, new[] { ImageSource.Constant(2, 1, red), ImageSource.Constant(2, 1, blue) });
        IMutableMeasurement points = ((ImageNodeBase)montage.Normalize()).CreateTaggedOrDefault(Visibility.Point);
        ColorBuffer area = ColorBuffer.FromImage(((ImageNodeBase)points).CreateTaggedOrDefault(Visibility.Area));
        Assert.Equal((4, 1), (area.Width4, area.Height4));
        Assert.Equal(40000, PackedColor.GetRed16(area.GetPixel(0, 0)), 2.0);
        Assert.Equal(0, PackedColor.GetBlue16(area.GetPixel(0, 0)), 2.0);
        Assert.Equal(30000, PackedColor.GetRed16(area.GetPixel(1, 0)), 2.0);
        Assert.Equal(10000, PackedColor.GetBlue16(area.GetPixel(1, 0)), 2.0);
    }

    [Fact]
    public void RandomImage_IsRepeatableAndVoidsMoreAsAsked()
    {
        ColorBuffer noise = ColorBuffer.FromSource(ImageSource.Random(16, 16, 50, 7));
        Assert.True(noise.Equals(ColorBuffer.FromSource(ImageSource.Random(16, 16, 50, 7))));
        Assert.False(noise.Equals(ColorBuffer.FromSource(ImageSource.Random(16, 16, 50, 8))));
        int Holes(ColorBuffer image)
        {
            int count = 0;
            for (int i = 0; i < 256; i++)
                count += PackedColor.GetAlpha16(image.GetPixel(i % 16, i / 16)) == 0 ? 1 : 0;
            return count;
        }
        // The low byte of the running state decides the voids; (a negative state reads as void too.)
        Assert.True(Holes(noise) > Holes(ColorBuffer.FromSource(ImageSource.Random(16, 16, 0, 7))));
        Assert.Equal(256, Holes(ColorBuffer.FromSource(ImageSource.Random(16, 16, 100, 7))), 4.0);
    }

    [Fact]
    public void Tga_DecodesRunLengthPackets()
    {
        // 3x2 grey, top-down, type 11: a run of three 100s, then a raw packet 10 20 30; TGA 2.0 footer.
        ColorBuffer image = Decode(System.Convert.FromHexString(
            "00000b000000000000000000030002000820" + "8264020a141e" + "0000000000000000" + "54525545564953494f4e2d5846494c452e00"), "tga");
        Assert.Equal((3, 2), (image.Width4, image.Height4));
        Assert.Equal(100, PackedColor.GetGreen8(image.GetPixel(2, 0)));
        Assert.Equal(10, PackedColor.GetGreen8(image.GetPixel(0, 1)));
        Assert.Equal(30, PackedColor.GetGreen8(image.GetPixel(2, 1)));
    }

    [Fact]
    public void Tga_ReadsAFileShorterThanTheFooter()
    {
        // 3x2 grey, top-down, type 3, no footer: 24 bytes in all.
        ColorBuffer image = Decode(System.Convert.FromHexString("000003000000000000000000030002000820" + "0a141e28323c"), "tga");
        Assert.Equal((3, 2), (image.Width4, image.Height4));
        Assert.Equal(10, PackedColor.GetGreen8(image.GetPixel(0, 0)));
        Assert.Equal(60, PackedColor.GetGreen8(image.GetPixel(2, 1)));
    }

    [Fact]
    public void Bmp_ReadsThreeBitfieldMasksAfterAnInfoHeader()
    {
        // 2x1, 16-bit, 40-byte header with BI_BITFIELDS: masks F800/07E0/001F, then red and green.
        ColorBuffer image = Decode(System.Convert.FromHexString(
            "424d4600000000000000420000002800000002000000010000000100100003000000040000000000000000000000000000000000000000f80000e00700001f00000000f8e007"), "bmp");
        Assert.Equal(255, PackedColor.GetRed8(image.GetPixel(0, 0)));
        Assert.Equal(255, PackedColor.GetGreen8(image.GetPixel(1, 0)));
        Assert.Equal(0, PackedColor.GetRed8(image.GetPixel(1, 0)));
    }

    [Fact]
    public void Tiff_PredictsEachSampleFromTheSameSampleOfThePreviousPixel()
    {
        // 4x1 RGB, planar (tag 284 = 2), predictor 2: R 10 20 35 5, G 20 90 100 0, B 1 2 3 4.
        ColorBuffer planar = Decode(System.Convert.FromHexString(
            "49492a00080000000c0000010300010000000400000001010300010000000100000002010300030000009e0000000301030001000000010000000601" +
            "030001000000020000001101040003000000a40000001501030001000000030000001601030001000000010000001701040003000000b00000001c01" +
            "030001000000020000003d010300010000000200000001a00300010000000100000000000000080008000800bc000000c0000000c400000004000000" +
            "04000000040000000a0a0fe214460a9c01010101"), "tif");
        Assert.Equal((20, 90, 2), (PackedColor.GetRed8(planar.GetPixel(1, 0)), PackedColor.GetGreen8(planar.GetPixel(1, 0)), PackedColor.GetBlue8(planar.GetPixel(1, 0))));
        Assert.Equal(5, PackedColor.GetRed8(planar.GetPixel(3, 0)));
        // 3x1 RGBX, the fourth sample unused (tag 338 = 0): (10,20,30) (40,60,90) (5,200,100).
        ColorBuffer rgbx = Decode(System.Convert.FromHexString(
            "49492a00080000000c0000010300010000000300000001010300010000000100000002010300040000009e0000000301030001000000010000000601" +
            "030001000000020000001101040001000000a600000015010300010000000400000016010300010000000100000017010400010000000c0000003d01" +
            "0300010000000200000052010300010000000000000001a0030001000000010000000000000008000800080008000a141e001e283c07dd8c0a02"), "tif");
        Assert.Equal((40, 60, 90), (PackedColor.GetRed8(rgbx.GetPixel(1, 0)), PackedColor.GetGreen8(rgbx.GetPixel(1, 0)), PackedColor.GetBlue8(rgbx.GetPixel(1, 0))));
        Assert.Equal(200, PackedColor.GetGreen8(rgbx.GetPixel(2, 0)));
    }

    [Fact]
    public void GeoTiff_GivesItsGeoreferenceWhenAskedForSpatialInfo()
    {
        // 4x2 grey; pixel scale (0.5, 0.25), tie point (0,0) -> (10,50); GeoKeys 1024 = 2, 1025 = 1, 2048 = 4326.
        IUnitValue image = ImageSource.FromFile(DataSource.FromBytes((sbyte[])(System.Array)System.Convert.FromHexString(
            "49492a00080000000c000001030001000000040000000101030001000000020000000201030001000000080000000301030001000000010000000601" +
            "030001000000010000001101040001000000060100001501030001000000010000001601030001000000020000001701040001000000080000000e83" +
            "0c00030000009e00000082840c0006000000b6000000af87030010000000e600000000000000000000000000e03f000000000000d03f000000000000" +
            "0000000000000000000000000000000000000000000000000000000000000000244000000000000049400000000000000000010001000000030000040000" +
            "010002000104000001000100000800000100e6100001020304050607")), ImageDefaults.Default);
        Raster georef = image.GetInfo(Axes.Spatial).Source;
        Assert.NotNull(georef);
        Assert.Equal((11.0, 49.75), (georef.Transform.Project(2, 1).X, georef.Transform.Project(2, 1).Y));
    }

    [Fact]
    public void Gif_InterlacedRowsComeBackInImageOrderWhenComputed()
    {
        // The 1x8 interlaced GIF above, read into texels as ImageValue.Compute and the image write task read it.
        IUnitValue gif = ImageSource.FromFile(DataSource.FromBytes((sbyte[])(System.Array)System.Convert.FromHexString(
            "47494638396101000800810000000000500000a00000f000002c00000000010008004002040424315a003b")), ImageDefaults.Default);
        ColorBuffer image = ColorBuffer.Create(1, 8);
        gif.Compute().WriteRegion(image);
        for (int row = 0; row < 8; row++)
            Assert.Equal(80 * (row % 4), PackedColor.GetRed8(image.GetPixel(0, row)));
    }

    [Fact]
    public void Dds_R8IsReadLinear()
    {
        // 1x1, DX10 header with DXGI format 61 (R8_UNORM), one byte 128: linear, so red16 is 128 * 257.
        var bytes = new System.IO.MemoryStream();
        var w = new System.IO.BinaryWriter(bytes);
        foreach (int v in new[] { 0x20534444, 124, 0x1007, 1, 1, 1, 0, 0 })
            w.Write(v);
        w.Write(new byte[44]);
        foreach (int v in new[] { 32, 4, 0x30315844, 0, 0, 0, 0, 0, 0x1000, 0, 0, 0, 0, 61, 3, 0, 1, 0 })
            w.Write(v);
        w.Write((byte)128);
        ColorBuffer image = Decode(bytes.ToArray(), "dds");
        Assert.Equal(32896, PackedColor.GetRed16(image.GetPixel(0, 0)));
        Assert.Equal(0, PackedColor.GetGreen16(image.GetPixel(0, 0)));
        // Stored back into a linear R8 level, the byte is 128 again.
        SampleLevel level = PixelFormat.R8.CreateLevel(1, 1, 0);
        level.Flag = false;
        level.ReadRegion(image);
        Assert.Equal(128, level.Data.GetByteAt(0) & 255);
    }
}
