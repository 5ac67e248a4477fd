/// <summary>The queue names of the rasterizer's members.</summary>
internal abstract partial class AdaptiveRasterizer<T>
{
    INumber IRouteQueue<T>.Route => Transform;

    IRouteFactory<T> IRouteQueue<T>.Router => Owner;

    bool IRouteQueue<T>.IsOpen => HasLowerBound;

    bool IRouteQueue<T>.IsActive => HasUpperBound;
}
