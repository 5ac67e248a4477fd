/// <summary>
/// Describes the shapefile format: non-directory paths with suffix "shp" match, content is
/// recognized by its header code, and reading goes to a ShapefileReader with the caller's options.
/// </summary>
internal sealed class ShpShapeFormat : ShapeFileFormat
{
    // Constructors

    internal ShpShapeFormat()
        : base("SHP", "ESRI Shapefile", "application/vnd.shp", false)
    {
        this.AddChild(ShapeFileFormat.AnyFormat);
    }

    // Properties

    public override int MaxDepth
    {
        get { return 4; }
    }

    // Methods

    public override bool Matches(string pathName, bool isDir = false)
    {
        return !isDir && pathName == "shp";
    }

    protected override bool OnRender(ByteBuffer dataChannel)
    {
        // The first four bytes, read big-endian, must equal 9994, the file code at the start of
        // every shapefile header.
        return dataChannel.ReadInt(ByteOrder.BigEndian) == 9994;
    }

    protected override IRouteSession DoReadShapes(
        IFlagged data,
        RouteKind options)
    {
        return new ShapefileReader(data, options);
    }
}
