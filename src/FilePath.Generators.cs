internal sealed partial class FilePath
{
    /// <summary>
    /// The path with the text appended to its last part: "a/lib" and "_cs" give "a/lib_cs".
    /// </summary>
    public FilePath AppendToName(string suffix) => Append(suffix);

    /// <summary>
    /// The folder that holds this path, or null at the root.
    /// </summary>
    public FilePath GetParentFolder() => GetParent();

    /// <summary>
    /// The path with text appended to its last part, as <see cref="AppendToName"/>: "a/b" and ".glsl"
    /// give "a/b.glsl".
    /// </summary>
    public FilePath AppendSuffix(string suffix) => Append(suffix);

    /// <summary>
    /// The path without the last part's text from its last <paramref name="marker"/> on: "a/b.c.d"
    /// and '.' give "a/b.c".
    /// </summary>
    public FilePath TrimFromLast(char marker) => RemoveExtension(marker);

    public FilePath TrimExtension(char marker) => RemoveExtension(marker);

    /// <summary>
    /// The file of the given name inside this folder.
    /// </summary>
    public FilePath GetFile(string name) => Child(name);

    /// <summary>
    /// The entry of the given name inside this folder; same as <see cref="Child"/>.
    /// </summary>
    public FilePath Combine(string name) => Child(name);

    /// <summary>
    /// The path with the separator and text appended to its last part: "a/b", '.' and "x" give
    /// "a/b.x".
    /// </summary>
    public FilePath Combine(char separator, string text) => Append(separator, text);
}
