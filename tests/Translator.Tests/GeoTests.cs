using Xunit;

public class GeoTests
{
    [Fact]
    public void ProjectionMath_LevelsFollowTheGridSize()
    {
        // log2(2^30 / size), capped at 22: 256 gives 22 and 2^20 gives 10.
        Assert.Equal(22, ProjectionMath.ComputeLevel(256));
        Assert.Equal(22, ProjectionMath.ComputeLevel(1));
        Assert.Equal(10, ProjectionMath.ComputeLevel(1 << 20));
        // Sizes round up to a power of two, no lower than the bound (256 by default).
        Assert.Equal(512, ProjectionMath.ClampLevel(300));
        Assert.Equal(256, ProjectionMath.ClampLevel(10));
        Assert.Equal(1024, ProjectionMath.ClampLevel(0, 1000));
        Assert.Equal(1 << 30, ProjectionMath.ClampLevel(int.MaxValue));
    }

    [Fact]
    public void ProjectionMath_TransformPointWrapsClampsOrRejects()
    {
        WrapOrClamp wrap = WrapOrClamp.CreateWrapping(360);
        WrapOrClamp clamp = WrapOrClamp.Create(180);
        Point2 p = ProjectionMath.TransformPoint(new Point2(-30, 200), wrap, clamp);
        Assert.Equal(330, p.X);
        Assert.Equal(180, p.Y);
        // An exact multiple of the period maps to the maximum, not to zero.
        Assert.Equal(360, wrap.Normalize(720));
        // A coordinate outside an unclamped range rejects the whole point.
        Assert.Equal(Point2.Maximum, ProjectionMath.TransformPoint(new Point2(10, -1), wrap, WrapOrClamp.CreateNonWrapping(180)));
    }
}
