/// <summary>
/// Describes the GeoJSON format: non-directory paths with suffix "json" or "geojson" match. Reading
/// builds a JsonShapeReader, which parses the whole file during construction.
/// </summary>
internal sealed class JsonShapeFormat : ShapeFileFormat
{
    // Constructors

    internal JsonShapeFormat()
        : base("JSON", "GeoJSON", "application/geo+json", false)
    {
        this.AddChild(ShapeFileFormat.AnyFormat);
    }

    // Methods

    public override bool Matches(string pathName, bool isDir = false)
    {
        // The suffix arrives already lowercased, so "GeoJSON" files match too.
        return !isDir && (pathName == "json" || pathName == "geojson");
    }

    protected override IRouteSession DoReadShapes(
        IFlagged data,
        RouteKind options)
    {
        try
        {
            return new JsonShapeReader(data, options);
        }
        catch (ParseException ex)
        {
            // A ParseException from the eager parse is rethrown as an invalid-file error that
            // names GeoJSON and carries the exception text.
            throw ArchiveIoException.ForInvalidFile(
                "ShapeFormat_Json.DoReadShapes",
                data.DataPath,
                "GeoJSON",
                ex.ToString());
        }
    }
}
