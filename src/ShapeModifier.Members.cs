/// <summary>The route-key names of the modifier's members.</summary>
internal abstract partial class ShapeModifier
{
    IRouteKey IRouteKey.Merge(IRouteKey other) => Combine(other);

    ConfigValue IFactory.ToConfig() => ToConfigValue();
}
