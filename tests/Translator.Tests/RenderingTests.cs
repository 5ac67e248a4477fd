using Xunit;

public class RenderingTests
{
    [Fact]
    public void ColorTexture_EntersAsAUniformImageAndUploadsAsTexels()
    {
        long color = PackedColor.FromBytes(200, 100, 50);
        IScopeNode texture = TextureSource.FromPackedColor(color);
        ColorBuffer image = texture.Enter();
        Assert.Equal(4, image.Width4);
        Assert.Equal(color, image.GetPixel(3, 3));
        SampleLevel texels = texture.CreateTextureBuffer();
        ColorBuffer back = ColorBuffer.Create(texels.Width, texels.Height);
        texels.WriteRegion(back);
        Assert.Equal(100, PackedColor.GetGreen8(back.GetPixel(2, 1)));
        Assert.True(texture.Equals(TextureSource.FromPackedColor(color)));
        Assert.False(texture.Equals(TextureSource.FromPackedColor(color, false)));
    }

    [Fact]
    public void PrimitiveRange_StripsKeepTheirWindingAndOnlyAdjacentListsMerge()
    {
        Edge[] triangles = PrimitiveRange.TriangleStrip(0, 4).GetTriangles(null);
        Assert.Equal(new Edge(0, 1, 2), triangles[0]);
        Assert.Equal(new Edge(3, 2, 1), triangles[1]);
        Edge[] indexed = PrimitiveRange.IndexedTriangles(3, 3).GetTriangles(new[] { 9, 9, 9, 4, 5, 6 });
        Assert.Equal(new Edge(4, 5, 6), Assert.Single(indexed));
        PrimitiveRange merged = PrimitiveRange.Lines(0, 4).MergeWith(PrimitiveRange.Lines(4, 2));
        Assert.Equal(6, merged.Count);
        Assert.Equal(PrimitiveRange.Empty, PrimitiveRange.Lines(0, 4).MergeWith(PrimitiveRange.Lines(5, 2)));
        Assert.Equal(PrimitiveRange.Empty, PrimitiveRange.TriangleStrip(0, 4).MergeWith(PrimitiveRange.TriangleStrip(4, 4)));
    }

    [Fact]
    public void RenderingUtil_SizesMipChainsAndPrimitiveCounts()
    {
        Assert.Equal(9, RenderingUtil.ComputeMipCount(256, 100, 0));
        Assert.Equal(4, RenderingUtil.ComputeMipCount(256, 100, 4));
        Assert.Equal(9, RenderingUtil.ComputeMipCount(256, 100, 20));
        // 4x4 RGBA8: 64 + 16 + 4 bytes.
        Assert.Equal(84, RenderingUtil.ComputeBlockCount(4, 4, 32));
        Assert.Equal(2, RenderingUtil.ComputePrimitiveCount(LayoutMode.TriangleStrip, 4));
        Assert.Equal(3, RenderingUtil.ComputePrimitiveCount(LayoutMode.LineList, 7));
        Size2 size = RenderingUtil.ClampTextureSize(3000, 300, 2048, false, true);
        Assert.Equal((2048, 512), (size.Width, size.Height));
        Assert.Equal(64, new Multisample(500).count);
        Assert.Equal(1, new Multisample(0).count);
    }
}
