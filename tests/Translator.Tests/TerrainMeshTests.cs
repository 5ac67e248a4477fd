using Xunit;

public class TerrainMeshTests
{
    [Fact]
    public void PackAngle_OnlyRaisesTheSelectedHorizonByte()
    {
        // 45 degrees quantizes to 128 + 67.5 = 195, written into byte 2 of an empty word.
        Assert.Equal(195L << 16, AngleMath.PackAngle(0L, 2, 1f, 1f));
        // A lower angle leaves the larger stored byte, and the other bytes stay as they were.
        long word = (200L << 8) | 7L;
        Assert.Equal(word, AngleMath.PackAngle(word, 1, 1f, -1f));
        // Only the low three bits of the alias pick the byte: 9 is byte 1.
        Assert.Equal(195L << 8, AngleMath.PackAngle(0L, 9, 1f, 1f));
    }

    [Fact]
    public void QuantizeAndHashBytes_MapTheHorizonWordToOcclusion()
    {
        Assert.Equal(143, AngleMath.QuantizeAngle(10f));
        Assert.Equal(255, AngleMath.QuantizeAngle(100f));
        Assert.Equal(0, AngleMath.QuantizeAngle(-100f));
        // The byte sum is centred on 1020 (four bytes at 255) and scaled by 85.
        Assert.Equal(0, AngleMath.HashBytes(0xFFFFFFFFL));
        Assert.Equal(86700, AngleMath.HashBytes(-1L));
        Assert.Equal(-86700, AngleMath.HashBytes(0L));
    }

    [Fact]
    public void Combine_FoldsCountSignsIntoAnOctant()
    {
        Assert.Equal(7, AngleMath.Combine(1, 1));
        Assert.Equal(AngleMath.Combine(5, 3), AngleMath.Combine(1, 1));
        Assert.NotEqual(AngleMath.Combine(1, 1), AngleMath.Combine(-1, 1));
    }

    static ViewFrustum ClipCube()
    {
        // The identity as view-projection: x and y in -1..1, and (high accuracy) z in 0..1.
        var frustum = new ViewFrustum();
        frustum.ExtractFromMatrix(Matrix42.Identity);
        return frustum;
    }

    [Fact]
    public void ViewFrustum_ExtractsSixPlanesInTheirSlots()
    {
        ViewFrustum frustum = ClipCube();
        Assert.Equal(1, frustum.Seek(0).DistanceTo(Vector3.Zero), 9);   // left: x >= -1
        Assert.Equal(2, frustum.Seek(1).DistanceTo(new Vector3(-1, 0, 0)), 9); // right: x <= 1
        Assert.Equal(0.5, frustum.Seek(4).DistanceTo(new Vector3(0, 0, 0.5)), 9); // near: z >= 0
        Assert.Equal(0.5, frustum.Seek(5).DistanceTo(new Vector3(0, 0, 0.5)), 9); // far: z <= 1
        // Without high accuracy the near plane is w + z >= 0.
        var loose = new ViewFrustum { Enabled = false };
        loose.ExtractFromMatrix(Matrix42.Identity);
        Assert.True(loose.Seek(4).DistanceTo(new Vector3(0, 0, -0.5)) > 0);
    }

    [Fact]
    public void ComputeMask_CullsInsidesAndStraddlersOfSpheresBoxesAndSweeps()
    {
        ICursor frustum = ClipCube();
        Assert.Equal(int.MaxValue, frustum.ComputeMask(new Vector3(0, 0, 0.5), 0.25));
        Assert.Equal(-1, frustum.ComputeMask(new Vector3(5, 0, 0.5), 0.5));
        // Straddling the right plane (slot 1) clears its bit; a skipped plane is not tested.
        Assert.Equal(int.MaxValue ^ 2, frustum.ComputeMask(new Vector3(1, 0, 0.5), 0.25));
        Assert.Equal(int.MaxValue, frustum.ComputeMask(new Vector3(1, 0, 0.5), 0.25, 2));
        // Touching a plane from outside counts as culled.
        Assert.Equal(-1, frustum.ComputeMask(new Vector3(1.5, 0, 0.5), 0.5));
        var box = Bounds.FromMatrix(new Matrix42(0.2, 0, 0, 0, 0, 0.2, 0, 0, 0, 0, 0.2, 0, 0, 0, 0, 1));
        Assert.Equal(int.MaxValue ^ (1 << 4), frustum.ComputeMask(box));
        // A sphere swept from outside into the frustum straddles the plane it crosses.
        Assert.Equal(int.MaxValue ^ 2, frustum.ComputeMask(new Vector3(3, 0, 0.5), 0.1, new Vector3(-3, 0, 0)));
        Assert.Equal(-1, frustum.ComputeMask(new Vector3(3, 0, 0.5), 0.1, new Vector3(1, 0, 0)));
    }
}
