using System;

internal sealed partial class FilePath
{
    /// <summary>True when the path's extension is <paramref name="extension"/> (with or without its leading dot).</summary>
    public bool HasExtension(string extension, bool ignoreCase) =>
        string.Equals(GetExtension('.'), extension.TrimStart('.'), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
}
