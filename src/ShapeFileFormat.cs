[Singleton]
internal abstract class ShapeFileFormat : FileNode
{
    // Fields

    public static readonly ShapeFileFormat AnyFormat = new AnyShapeFormat();

    public static readonly ShapeFileFormat CshFormat = new CshShapeFormat();

    public static readonly ShapeFileFormat JsonFormat = new JsonShapeFormat();

    public static readonly ShapeFileFormat ShpFormat = new ShpShapeFormat();

    // Methods

    [Configure]
    protected abstract IRouteSession DoReadShapes(
        IFlagged data,
        RouteKind options);

    /// <summary>
    /// Looks up a format by location through the Any format; when no registered format matches, the
    /// Any format itself is returned so callers never get null.
    /// </summary>
    public static ShapeFileFormat Resolve(string itemName)
    {
        return (ShapeFileFormat.AnyFormat.FindByLocation(itemName) as ShapeFileFormat) ??
            ShapeFileFormat.AnyFormat;
    }

    // Constructors

    protected ShapeFileFormat(
        string itemName,
        string itemTitle,
        string mediaType,
        bool isAggregate = false)
        : base(
            itemName,
            itemTitle,
            "Shape",
            mediaType,
            isAggregate)
    {
    }

    // Methods

    [Configure]
    public IRouteSession ReadShapes(
        IFlagged data,
        RouteKind options = RouteKind.Geographic | RouteKind.Properties | RouteKind.Elevation)
    {
        // Checked before the session is created, so a null argument fails here and never reaches a
        // format-specific reader.
        ModelLoader.CheckNotNull((IDescribable)data, "ShapeFormat.ReadShapes", null, "data", null);

        IRouteSession reader = this.DoReadShapes(data, options);

        // The session is disposed even when AsShape or the null check throws, so only the
        // resulting shape outlives this call.
        try
        {
            ModelLoader.CheckNotNull(
                (IDescribable)reader,
                "ShapeFormat.ReadShapes",
                null,
                "reader",
                null);

            return reader.AsShape();
        }
        finally
        {
            reader.Dispose();
        }
    }
}
