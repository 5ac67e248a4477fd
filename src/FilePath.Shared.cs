/// <summary>The FilePath members that files of many areas use.</summary>
internal sealed partial class FilePath
{
    /// <summary>The path with no text, as carried by streams that have no file.</summary>
    public static readonly FilePath Empty = new FilePath(string.Empty, false);

    /// <summary>No path: the unresolved marker.</summary>
    public static FilePath None => Unresolved;

    /// <summary>True for a path that names nothing (empty text or the unresolved marker).</summary>
    public bool IsEmpty => string.IsNullOrEmpty(Text) || IsUnresolved;

    /// <summary>The last segment (file or folder name).</summary>
    public string Name => LastSegment;

    /// <summary>The path without the extension that starts at the last marker of its last segment.</summary>
    public FilePath RemoveExtension(char marker = '.') => GetDirectoryName(marker);

    public FilePath Child(string name) => Append(new FilePath(name, false));

    public IFileSystem GetFileSystem() => ResolveSource();

    public static FilePath mtf(ReadAheadStream2 stream) => stream == null ? Unresolved : stream.Name;

    public static FilePath mtf(ErrorContext context) => FromSource(context);

    public static FilePath mtf(string text) => Parse(text);

    public static FilePath mtf(FilePath first, FilePath second) => Coalesce(first, second);

    public static FilePath mtf(object value, FilePath fallback) => value != null && FromObject(value) is FilePath path && !path.IsUnresolved ? path : fallback;
}
