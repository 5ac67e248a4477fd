using System;

abstract partial class GeoObject
{
    /// <summary>The kind of georeferencing object.</summary>
    public TokenKind Kind => Type;

    /// <inheritdoc />
    public ConfigValue ToConfig() => ToConfigValue();

    public ConfigValue __nc52c5cb159fd21bc7eede5ba() => ToConfigValue();
}
