using System.Collections.Generic;
using Xunit;

public class MathTests
{
    private sealed class RectList : IMatchTest<Rect>
    {
        public readonly List<Rect> Items = new List<Rect>();
        public bool Add(Rect item) { Items.Add(item); return true; }
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.X, actual.X, 9);
        Assert.Equal(expected.Y, actual.Y, 9);
        Assert.Equal(expected.Z, actual.Z, 9);
    }

    // Rotation of 90 degrees about Z, scale 2, offset (1, 2, 3).
    private static readonly Affine3d Turn = new Affine3d(new Vector3(1, 2, 3), new Matrix3(0, -1, 0, 1, 0, 0, 0, 0, 1), 2);

    [Fact]
    public void AffineDecomposesItsMatrixAndInvertsPoints()
    {
        Affine3d back = Affine3d.Decompose(Turn.ToMatrix());
        Vector3 p = Turn.TransformPoint(new Vector3(1, 0, 0));
        Near(new Vector3(1, 4, 3), p);
        Near(p, back.TransformPoint(new Vector3(1, 0, 0)));
        Assert.Equal(2, back.Scale, 9);
        Near(new Vector3(1, 0, 0), Turn.InverseTransformPoint(p));
        Near(new Vector3(1, 0, 0), Turn.Inverse().Transform(p, 1));
    }

    [Fact]
    public void AffineTransformsBoundsThroughAllCorners()
    {
        Bounds32 box = Turn.TransformBounds(new Bounds32(0, 0, 0, 1, 2, 3));
        Assert.Equal(new Bounds32(-3, 2, 3, 1, 4, 9), box);
    }

    [Fact]
    public void BoundsRelateContainAndRayHits()
    {
        var box = new Bounds32(0, 0, 0, 2, 2, 2);
        Assert.Equal(1, new Bounds32(1, 1, 1, 2, 2, 2).Relate(box));
        Assert.Equal(0, box.Inflate(1).Relate(box));
        Assert.Equal(-1, new Bounds32(3, 3, 3, 4, 4, 4).Relate(box));
        Assert.Equal(new Bounds32(1, 1, 1, 2, 2, 2), box.Intersect(new Bounds32(1, 1, 1, 3, 3, 3)));
        Assert.True(box.Intersects(new Box(new Vector3(-1, 1, 1), new Vector3(1, 0, 0))));
        Assert.False(box.Intersects(new Box(new Vector3(-1, 1, 1), new Vector3(1, 0, 0)), 0.5));
        Assert.False(box.Intersects(new Box(new Vector3(-1, 1, 1), new Vector3(-1, 0, 0))));
    }

    [Fact]
    public void BoundsIntersectTransformedBox()
    {
        var box = new Bounds32(0, 0, 0, 1, 1, 1);
        var shift = new Affine3d(new Vector3(5, 0, 0));
        Assert.True(box.Intersects(new Bounds32(5.5, 0.5, 0.5, 7, 2, 2), shift));
        Assert.False(box.Intersects(new Bounds32(0, 0, 0, 1, 1, 1), shift));
        // A thin slab crossing the box with no corner inside either box: only the edge rays find it.
        Assert.True(box.Intersects(new Bounds32(4, 0.4, 0.4, 7, 0.6, 0.6), shift));
    }

    [Fact]
    public void BoundsFormatterRoundTrips()
    {
        var stream = new MemoryDataStream(64);
        var value = new Bounds32(-1, 2, -3, 4, 5.5, 6);
        Bounds32.Formatter.Write(new BinaryStream2(stream), value);
        stream.SwitchToRead();
        Assert.Equal(value, Bounds32.Formatter.Read(new BinaryStream2(stream)));
    }

    [Fact]
    public void RectIntersectUnionAndRelate()
    {
        Rect a = Rect.FromCorners(5, 5, 0, 0);
        Rect b = Rect.FromSize(3, 2, 5, 6);
        Assert.Equal(new Rect(3, 2, 5, 5), a.Intersect(b));
        Assert.Equal(new Rect(0, 0, 7, 7), a.Union(b));
        Assert.Equal(36, a.Area);
        Assert.Equal(1, new Rect(1, 1, 2, 2).Relate(a));
        Assert.Equal(0, a.Relate(new Rect(1, 1, 2, 2)));
        Assert.Equal(-1, a.Relate(new Rect(6, 0, 9, 9)));
        Assert.True(Rect.FromSize(5, 5, 0, 3).IsEmpty);
    }

    [Fact]
    public void RectClipperListsUncoveredStrips()
    {
        var strips = new RectList();
        Assert.Equal(1, RectClipper.ClipRect(3, -2, 10, 8, strips));
        Assert.Equal(new[] { Rect.Create(0, 6, 10, 2), Rect.Create(0, 0, 3, 6) }, strips.Items);
        Assert.Equal(0, RectClipper.ClipRect(0, 0, 10, 8, strips));
        strips.Items.Clear();
        Assert.Equal(-1, RectClipper.ClipRect(0, 8, 10, 8, strips));
        Assert.Equal(new[] { Rect.Create(0, 0, 10, 8) }, strips.Items);
    }

    [Fact]
    public void Rect2dClassifiesSegments()
    {
        Rect2d r = Rect2d.FromCorners(2, 2, 0, 0);
        Assert.Equal(1, r.ClassifySegment(0.5, 0.5, 1.5, 1.5));
        Assert.Equal(0, r.ClassifySegment(1, 1, 3, 1));
        Assert.Equal(2, r.ClassifySegment(-1, 1, 3, 1));
        Assert.Equal(-1, r.ClassifySegment(-1, 2.5, 0.5, 4));
        Assert.Equal(-1, r.ClassifySegment(-1, 1.5, 0.5, 3.5));
        Assert.Equal(Rect2d.Empty, r.Intersect(Rect2d.FromCorners(3, 3, 4, 4)));
        Assert.Equal(Rect2d.FromCorners(0, 0, 4, 4), r.Union(Rect2d.FromCorners(3, 3, 4, 4)));
    }

    [Fact]
    public void RectSerializersRoundTrip()
    {
        var stream = new MemoryDataStream(64);
        var writer = new BinaryStream2(stream);
        Rect.Formatter.Write(writer, new Rect(1, -2, 3, 4));
        Rect2d.Serializer.Write(writer, Rect2d.FromCorners(0.5, 1, 2, 3.25));
        Rect2f.Serializer.Write(writer, Rect2f.FromOriginAndSize(1, 2, 3, 4));
        stream.SwitchToRead();
        var reader = new BinaryStream2(stream);
        Assert.Equal(new Rect(1, -2, 3, 4), Rect.Formatter.Read(reader));
        Assert.Equal(Rect2d.FromCorners(0.5, 1, 2, 3.25), Rect2d.Serializer.Read(reader));
        Assert.Equal(Rect2f.FromOriginAndSize(1, 2, 3, 4), Rect2f.Serializer.Read(reader));
    }
}
