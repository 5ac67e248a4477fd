/// <summary>
/// Registers the LAS point-cloud format. It matches the extension "las" only in non-strict mode,
/// recognizes files by a 4-byte little-endian signature, and creates a LasReader to read them.
/// </summary>
internal sealed class LasFormat : FormatBase
{
  public override int MaxDepth => 4;

  public override bool Matches(string extension, bool strict = false)
  {
    return !strict && extension == "las";
  }

  protected override bool OnRender(ByteBuffer header)
  {
    return header.ReadInt(ByteOrder.LittleEndian) == 1179861324;
  }

  protected override IDisposableSession CreateReader(IFlagged source)
  {
    return new LasReader(source);
  }

  internal LasFormat()
    : base("LAS", "LASer (LAS) File Format 1.3", "application/vnd.las", false)
  {
    AddChild(FormatBase.ModelFormats);
  }
}
