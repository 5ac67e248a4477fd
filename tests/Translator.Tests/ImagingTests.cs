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
}
