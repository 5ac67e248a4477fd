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
}
