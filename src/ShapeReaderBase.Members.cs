/// <summary>The route-info names of the session's members.</summary>
internal abstract partial class ShapeReaderBase
{
    RouteKind IRouteInfo.Kind => Flags;

    bool IRouteInfo.IsResolved => IsEmpty;
}
