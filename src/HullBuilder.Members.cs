internal sealed partial class HullBuilder
{
    /// <summary>The number of planes built, as the cursor's end position.</summary>
    int ICursor.Position => SegmentCount;
}
