/// <summary>The FilePath members that files of many areas use.</summary>
internal sealed partial class FilePath
{
    private static FilePath empty;

    /// <summary>The path with no text, as carried by streams that have no file.</summary>
    public static FilePath Empty => empty ?? (empty = new FilePath(string.Empty, false));

    /// <summary>No path: the unresolved marker.</summary>
    public static FilePath None => Unresolved;

    /// <summary>True for a path that names nothing (empty text or the unresolved marker).</summary>
    public bool IsEmpty => string.IsNullOrEmpty(Text) || IsUnresolved;

    /// <summary>The last segment (file or folder name).</summary>
    public string Name => LastSegment;

    /// <summary>The path without the extension that starts at the last marker of its last segment.</summary>
    public FilePath RemoveExtension(char marker = '.') => GetDirectoryName(marker);

    public FilePath NormalForm => Normalized;

    public FilePath Child(string name) => Append(new FilePath(name, false));

    public IFileSystem GetFileSystem() => ResolveSource();

    public static FilePath PathOf(IDataStream stream) => stream == null ? Unresolved : stream.ajng;

    public static FilePath PathOf(ErrorContext context) => FromSource(context);

    public static FilePath ParseText(string text) => Parse(text);

    /// <summary>The path of an archive entry name; null for a null or empty name.</summary>
    public static FilePath FromEntryName(string name) => TryParse(name);

    /// <summary>This path, made absolute against the folder of <paramref name="basePath"/> when it is relative.</summary>
    public FilePath ResolveBeside(FilePath basePath) => MakeAbsolute(basePath?.ContainingFolder);

    public static FilePath OrElse(FilePath first, FilePath second) => Coalesce(first, second);

    public static FilePath FromValueOr(object value, FilePath fallback) => value != null && FromObject(value) is FilePath path && !path.IsUnresolved ? path : fallback;

    /// <summary>This path with other appended.</summary>
    public FilePath AppendPath(FilePath other) => Append(other);

    public FilePath WithTrailing(bool trailingSeparator) => WithTrailingSeparator(trailingSeparator);

    /// <summary>The extension after the last marker of the last segment.</summary>
    public string ExtensionAfter(char marker) => GetExtension(marker);

    /// <summary>Same as <see cref="GetExtension"/>.</summary>
    public string GetSuffix(char marker) => GetExtension(marker);

    public FilePath AppendSeparated(char separator, string text) => AppendWithSeparator(separator, text);

    public bool HasSuffix(string suffix, bool ignoreCase) => EndsWith(suffix, ignoreCase);
}
