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
}
