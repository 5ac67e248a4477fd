/// <summary>
/// Describes the compiled-shape format: it accepts only non-directory paths with suffix "csh",
/// recognizes content by a fixed 64-bit signature, and gives each data item to a new
/// CshShapeReader.
/// </summary>
internal sealed class CshShapeFormat : ShapeFileFormat
{
    // Constructors

    internal CshShapeFormat()
        : base("CSH",
              "Tinman 3D Compiled SHape",
              null,
              false)
    {
        // Attaches the shared AnyFormat instance as a child of this format.
        this.AddChild(ShapeFileFormat.AnyFormat);
    }

    // Properties

    public override int MaxDepth
    {
        get { return 8; }
    }

    // Methods

    public override bool Matches(string pathName, bool isDir = false)
    {
        return !isDir && pathName == "csh";
    }

    protected override bool OnRender(ByteBuffer dataChannel)
    {
        // The first eight bytes, read little-endian, must equal this fixed signature constant.
        return dataChannel.ReadLong(ByteOrder.LittleEndian) == 727905341938025353L;
    }

    protected override IRouteSession DoReadShapes(
        IFlagged data,
        RouteKind options)
    {
        return new CshShapeReader(data);
    }
}
