internal sealed partial class FilePath
{
    /// <summary>
    /// The path with the text appended to its last part: "a/lib" and "_cs" give "a/lib_cs".
    /// </summary>
    public FilePath apup(string suffix) => Append(suffix);

    /// <summary>
    /// The folder that holds this path, or null at the root.
    /// </summary>
    public FilePath apuq() => GetParent();

    /// <summary>
    /// The path with text appended to its last part, as <see cref="apup"/>: "a/b" and ".glsl"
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
}
