using System;

abstract partial class GeoObject
{
    /// <summary>The object's name (blank names are stored as null).</summary>
    public string Name => Name3;

    /// <summary>The object's name, under the name some subclasses read it by.</summary>
    protected string amwl => Name3;

    /// <summary>The kind of georeferencing object.</summary>
    public TokenKind Kind => Type;

    /// <inheritdoc />
    public ConfigValue ToConfig() => ToConfigValue();

    public ConfigValue __nc52c5cb159fd21bc7eede5ba() => ToConfigValue();
}
