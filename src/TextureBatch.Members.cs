/// <summary>The layout of the batch, read from layer 0 as SampleLevel reads its own (width, height, level count).</summary>
internal sealed partial class TextureBatch
{
    public int Depth => Count;

    public PixelFormat Frame => FirstFormat;

    public int Spacing => FirstWidth;

    public int Columns => FirstHeight;

    public int Rows => FirstLayer;

    public bool IsEnabled
    {
        get { return Premultiplied; }
        set { Premultiplied = value; }
    }
}
