/// <summary>The CMH model format: files with the extension "cmh" that start with the 8-byte CMH signature.</summary>
internal sealed class CmhFormat : FormatBase
{
    public override int MaxDepth => 8;

    public override bool Matches(string extension, bool strict = false)
    {
        return !strict && extension == "cmh";
    }

    protected override bool OnRender(ByteBuffer header)
    {
        return header.ReadLong(ByteOrder.LittleEndian) == 727905342476608393L;
    }

    protected override IDisposableSession CreateReader(IFlagged source)
    {
        return new CmhModelReader(source);
    }

    internal CmhFormat()
        : base("CMH", "CMH model", "model/x-cmh", false)
    {
        AddChild(FormatBase.ModelFormats);
    }
}
