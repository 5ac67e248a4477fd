/// <summary>
/// File shape: the shapes read from a data source in one of the shape formats, optionally
/// modified and filtered, merged into one shape when the file shape is built.
/// </summary>
sealed class ShapeFile : HeightmapDecorator
{
    private readonly IFlagged data;
    private readonly ShapeFileFormat format;
    private readonly RouteKind kinds;
    private readonly IRouteKey modifier;
    private readonly IRouteChecker filter;

    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().FileShape.Create().NewInstance().SetConfigured("data", (IFactory)data).SetString("format", format.Title)
            .SetBool("georef", (kinds & RouteKind.Georef) != 0).SetBool("metadata", (kinds & RouteKind.Metadata) != 0)
            .SetBool("values", (kinds & RouteKind.Values) != 0).SetBool("merge", (kinds & RouteKind.Merge) != 0)
            .SetConfigured("modifier", modifier).SetConfigured("filter", filter).Resolve(this);
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        return inner == null ? double.MaxValue : inner.Offset(x, y, maxDistance);
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        if (inner == null)
        {
            edge = Edge.None;
            weights = Vector3.Zero;
            return double.MaxValue;
        }
        return inner.OffsetDetailed(x, y, out edge, out weights, maxDistance);
    }

    /// <summary>A clipped file shape is the clipped shape read from the file.</summary>
    protected override IVectorShape Transform(IVectorShape value)
    {
        return value;
    }

    internal ShapeFile(IFlagged data, ShapeFileFormat format, RouteKind kinds, IRouteKey modifier, IRouteChecker filter)
        : base(null, Load(data, format, kinds, modifier, filter))
    {
        this.data = data;
        this.format = format;
        this.kinds = kinds;
        this.modifier = modifier;
        this.filter = filter;
    }

    /// <summary>Reads every shape the filter accepts, after the modifier, merged into one.</summary>
    private static IVectorShape Load(IFlagged data, ShapeFileFormat format, RouteKind kinds, IRouteKey modifier, IRouteChecker filter)
    {
        IRouteSession session = format.ReadShapes(data, kinds);
        if (modifier != null)
            session = session.Derive(modifier);
        return session.ReadShapes(filter);
    }
}
