using Xunit;

public class ImagingTests
{
    [Fact]
    public void RenderFlags2_TraitBitsMatchTheReadersCasts()
    {
        // TgaImageReader casts (isGray ? 1 : 2) | (alpha ? 4 : 0); TiffRasterReader uses ttv/tty/ttx.
        Assert.Equal(RenderFlags2.Gray, (RenderFlags2)1);
        Assert.Equal(RenderFlags2.Rgb, (RenderFlags2)2);
        Assert.Equal(RenderFlags2.Alpha, (RenderFlags2)4);
        Assert.Equal(RenderFlags2.Gray, RenderFlags2.ttv);
        Assert.Equal(RenderFlags2.Rgb | RenderFlags2.Alpha, RenderFlags2.tty | RenderFlags2.ttx);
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
        sum.Composite(a, b, BlendMode4.Add);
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
}
