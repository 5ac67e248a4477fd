using System;

/// <summary>
/// The names under which the file systems, path helpers and streams use a FilePath. A path's
/// volume (also its scheme, such as "http:") is its root part, which ends in a colon.
/// </summary>
internal sealed partial class FilePath
{
    /// <summary>The bare root separator.</summary>
    public static FilePath Root => SeparatorPath;

    public static FilePath CurrentFolder => CurrentDirectory;

    public static FilePath ParentFolder => ParentDirectory;

    public static bool Matches(string pattern, string name, bool ignoreCase = true) => MatchesPattern(pattern, name, ignoreCase);

    public FilePath Canonical => Normalized;

    public FilePath Absolute => Normalized;

    public FilePath Normalize(bool rebase = true) => rebase || isAbsolute ? Normalized : this;

    public FilePath MakeAbsolute(FilePath directory) => isAbsolute || directory == null ? this : directory.Append(this);

    public FilePath Parent() => GetParent();

    /// <summary>A path that names nothing: empty text or the unresolved marker.</summary>
    public bool IsVoid => string.IsNullOrEmpty(Text) || IsUnresolved;

    public bool NamesNothing => IsVoid;

    /// <summary>A path whose last segment names a file rather than a folder.</summary>
    public bool IsFilePath => !TrailingSeparator && lastSegmentStart < BodyEnd && LastSegment != "." && LastSegment != "..";

    /// <summary>The path in the form that path comparisons walk: absolute and normalized. A file keeps its name.</summary>
    public FilePath Folder => Normalized;

    /// <summary>The folder of this path: the path itself when it names a folder, else its parent.</summary>
    public FilePath ContainingFolder => IsFilePath ? (GetParent() ?? CurrentDirectory) : this;

    public string PathName => LastSegment;

    public int PathLength => Text.Length;

    public int LengthOfBase => rootLength;

    public int PrefixLength => rootLength;

    public string Volume => RootPart;

    public string Scheme => RootPart;

    public string NameOfBase => RootPart;

    public FilePath WithVolume(string volume) => WithRoot(volume);

    public FilePath WithoutVolume() => RemoveRoot();

    public FilePath WithName(string name) => GetParent() is FilePath parent ? parent.PathChild(name) : new FilePath(name);

    public FilePath PathChild(string name) => Append(new FilePath(name, false));

    public FilePath ChildPath(string name) => PathChild(name);

    public FilePath GetRelativePath(FilePath basePath, FilePath fallback = null, bool ignoreCase = true) => GetRelative(basePath, fallback, ignoreCase);

    public IFileSystem GetService() => ResolveSource();

    /// <summary>The path as URI text: every separator is a forward slash.</summary>
    public string ToUriString() => Text.Replace('\\', '/');

    /// <summary>
    /// Resolves text against this path: an absolute path stands for itself, a bare root such as
    /// "mem:" moves this path to that root, and a relative path is appended.
    /// </summary>
    public FilePath Resolve(string text)
    {
        if (string.IsNullOrEmpty(text))
            return this;
        FilePath other = Parse(text);
        if (string.IsNullOrEmpty(Text) || other.isAbsolute)
            return other;
        if (other.HasRoot)
            return other.BodyStart == other.BodyEnd ? WithRoot(other.RootPart) : other;
        return Append(other);
    }

    /// <summary>The directory name under this path (this path itself for an empty name), with a trailing separator.</summary>
    public FilePath MakeDirectory(string name) => (string.IsNullOrEmpty(name) ? this : PathChild(name)).WithTrailingSeparator(true);

    /// <summary>Appends text to the last segment, as in "a/b" with ".tmp" giving "a/b.tmp".</summary>
    public FilePath Append(string text) => AppendText(text);

    public FilePath Append(char separator, string text) => AppendWithSeparator(separator, text);

    public FilePath Combine(FilePath other) => Combine(this, other);

    /// <summary>This path relative to basePath, or fallback when it does not lie under basePath.</summary>
    public FilePath MakeRelative(FilePath basePath, FilePath fallback, bool ignoreCase) => GetRelative(basePath, fallback, ignoreCase);

    /// <summary>The folder a recursive scan starts from when none is given: the root itself.</summary>
    public static FilePath ScanRoot => CurrentDirectory;

    /// <summary>The current directory, where a screenshot goes when no settings folder is set.</summary>
    public static FilePath ScreenshotFolder => CurrentDirectory;

    /// <summary>This path resolved against basePath: an absolute path stays as it is, a relative one is appended.</summary>
    public FilePath ResolveAgainst(FilePath basePath) => isAbsolute ? this : basePath.Append(this);

    /// <summary>The directory of this path (its parent), or null when it has none.</summary>
    public FilePath GetDirectory() => GetParent();

    /// <summary>A folder path as the file scans give it: with a trailing separator.</summary>
    public bool IsDirectory => TrailingSeparator;

    /// <summary>True when one of the two paths, read as a wildcard pattern, matches the other.</summary>
    public bool Covers(FilePath other, bool ignoreCase) => MatchesPattern(Text, other.Text, ignoreCase) || MatchesPattern(other.Text, Text, ignoreCase);

    /// <summary>True when the name pattern matches the last segment of this path.</summary>
    public bool Covers(string name, bool ignoreCase) => MatchesPattern(name, LastSegment, ignoreCase);

    /// <summary>The path text, as shown in messages.</summary>
    public string DisplayText => Text;
}
