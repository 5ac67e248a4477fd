/// <summary>The route-key names of the modifier's members.</summary>
internal abstract partial class ShapeModifier
{
    ConfigValue IFactory.ToConfig() => ToConfigValue();
}
