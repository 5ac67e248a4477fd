/// <summary>
/// Picks a concrete shape format for a data path from its lowercased suffix and whether it is a
/// directory, then hands reading to that format. Candidates form a chain walked through FirstChild
/// links, starting at this format's own first child. A matching format that throws a ParseException
/// is logged and skipped, so the next matching format in the chain gets a chance. If no candidate
/// succeeds, an error naming the path, directory flag and suffix is thrown.
/// </summary>
internal sealed class AnyShapeFormat : ShapeFileFormat
{
    // Fields

    public static readonly LogChannel Log
        = LogFactory.GetChannel("Tinman.Terrain.Shapes.ShapeFormat_Any");

    // Constructors

    internal AnyShapeFormat()
        : base("Any", "Automatic shape format", null, true)
    {
    }

    // Methods

    protected override IRouteSession DoReadShapes(
        IFlagged data,
        RouteKind options)
    {
        FilePath path = data.DataPath;
        string pathName = StringUtil.ToLower(path.GetSuffix('.'));
        bool isDir = PathExtensions.IsDirectory(path);

        // Each step moves to the current format's FirstChild, and the walk stops when a format has
        // no child.
        for (ShapeFileFormat format = (ShapeFileFormat)this.FirstChild; format != null;
            format = (ShapeFileFormat)format.FirstChild)
        {
            if (format.Matches(pathName, isDir))
            {
                try
                {
                    return format.ReadShapes(data, options);
                }
                catch (ParseException ex)
                {
                    // Logging is optional, but the ParseException is swallowed either way, so one
                    // bad match never stops the search.
                    if (Logger.IsEnabled(AnyShapeFormat.Log))
                    {
                        Logger.LogException(AnyShapeFormat.Log, ex);
                    }

                    continue;
                }
            }
        }

        // Reached when no format in the chain matched, or when every matching format failed to
        // parse.
        throw FileNode.CreateError(
            "ShapeFormat_Any.DoReadShapes",
            path,
            "Any",
            isDir,
            pathName);
    }
}
