/// <summary>FilePath members used by the path operators of the config language.</summary>
internal sealed partial class FilePath
{
    /// <summary>The path for <paramref name="text"/>; null for an empty text.</summary>
    public static FilePath Create(string text) => TryParse(text);

    /// <summary>True for a text such as ".txt": a dot followed by a name with no separator or further dot.</summary>
    public static bool IsExtension(string text)
    {
        return text != null && text.Length > 1 && text[0] == '.' && text.IndexOf('.', 1) < 0 && IsSimpleName(text.Substring(1));
    }

    /// <summary>True when the path names an existing file.</summary>
    public bool IsFile => PathExtensions.IsFile(this);

    public bool IsRooted => HasRoot;

    /// <summary>The extension of the last part, without its dot; "" when there is none.</summary>
    public string Extension => GetExtension('.');

    public FilePath ParentDir => GetParent();

    /// <summary>The path with or without a trailing separator.</summary>
    public FilePath ExtendWith(bool trailingSeparator) => WithTrailingSeparator(trailingSeparator);

    /// <summary>An absolute path made relative, a relative one made absolute.</summary>
    public FilePath Invert() => IsAbsolute ? RemoveLeadingSeparator() : AddLeadingSeparator();

    /// <summary>The path without the text from the last <paramref name="marker"/> of its last part on.</summary>
    public FilePath StripSuffix(char marker) => RemoveExtension(marker);

    public FilePath TrimAfter(char marker) => RemoveExtension(marker);

    /// <summary>The path with its extension replaced by <paramref name="extension"/> (given with its dot, such as ".log").</summary>
    public FilePath WithExtension(string extension) => RemoveExtension('.').AppendText(extension);
}
