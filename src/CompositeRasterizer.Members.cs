/// <summary>The queue names of the composite's members.</summary>
internal sealed partial class CompositeRasterizer<T>
{
    INumber IRouteQueue<T>.Route => Transform;

    IRouteFactory<T> IRouteQueue<T>.Router => Owner;

    bool IRouteQueue<T>.IsOpen => AnyOuterBound;

    bool IRouteQueue<T>.IsActive => AnyInnerBound;
}
