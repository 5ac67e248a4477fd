using System;

/// <summary>
/// Finds a type of this program by its full name.
/// </summary>
internal static class TypeLookup
{
    /// <summary>
    /// The named type, or null. Types here live in the global namespace, so a name built from an
    /// empty namespace (".CamelNamingStyle") is looked up without its leading dot.
    /// </summary>
    public static Type Find(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;
        name = name.TrimStart('.');
        return typeof(TypeLookup).Assembly.GetType(name) ?? Type.GetType(name);
    }
}
