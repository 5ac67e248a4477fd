/// <summary>
/// A file-type node read as a chain of strings: its title, key and URL, the next node of the
/// chain, the bytes it needs to match, and its content type.
/// </summary>
internal abstract partial class FileNode
{
    string IStringLike.Text => Title;

    string IStringLike.Prefix => Key;

    /// <summary>The name (FindByLocation compares it with the name that ShapeCodec's "format" holds, the Title).</summary>
    string IStringLike.Suffix => Title;

    IStringLike IStringLike.Empty => child;

    int IStringLike.Length => MaxDepth;

    string IStringLike.Separator => ContentType;

    /// <summary>Called on a static format field so that the format, and the chain it joins, is set up.</summary>
    public void Initialize()
    {
    }

    public void Touch()
    {
    }
}
