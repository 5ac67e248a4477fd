using System;

sealed partial class GeoObjectRef
{
    /// <summary>The namespace.</summary>
    public Authority Authority => mNamespace;

    /// <summary>The ID string portion.</summary>
    public string Code => mObjectString;

    /// <summary>The kind of object referred to.</summary>
    public TokenKind Kind => mObjectType;

    /// <inheritdoc />
    public ConfigValue ToConfig() => ToConfigValue();

    /// <summary>Fetch the registered reference of a named item, or null.</summary>
    public static GeoObjectRef Create(INamedItem item) => FromObject(item);

    /// <summary>Fetch the registered reference of a named item, or null.</summary>
    public static GeoObjectRef From(INamedItem item) => FromObject(item);

    /// <summary>Fetch the registered reference of a named item, or null.</summary>
    public static GeoObjectRef FromItem(INamedItem item) => FromObject(item);

    /// <summary>Fetch the registered reference of a named item, or null.</summary>
    public static GeoObjectRef Of(INamedItem item) => FromObject(item);
}
