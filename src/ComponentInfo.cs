/// <summary>
/// Plain mutable record for one image component, holding sampling factors, block counts, table ids,
/// a quantization table and per-scan decode state; the row converters read the sampling factors and
/// clear IsSampled on components they skip.
/// </summary>
sealed class ComponentInfo
{
    public int ComponentId;
    public int HorizontalSampling;
    public int VerticalSampling;
    public int BlocksPerLine;
    public int BlocksPerColumn;
    public int PaddedBlocksPerLine;
    public int PaddedBlocksPerColumn;
    public int MaxVerticalSampling;
    public int QuantTableId;
    public int DcTableId;
    public bool IsSampled;
    public int AcTableId;
    public short[] QuantTable;
    public int DcPrediction;
    public int BlockIndex;
    public int EndOfBlock;
    public int RunLength;
    public int Coefficient;
    public int BitBuffer;
    public int BitCount;
    public int MaxHorizontalSampling;
}
