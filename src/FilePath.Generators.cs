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
}
