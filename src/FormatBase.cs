/// <summary>
/// A model file format: named by a key and title, recognised by extension or header bytes, with a
/// reader (and, for writable formats, a writer). Every format joins the <see cref="ModelFormats"/> group.
/// </summary>
internal abstract class FormatBase : FileNode
{
    /// <summary>The group of all model formats; a format found through it reads any model file.</summary>
    public static readonly FileNode ModelFormats = new FormatGroup();

    public static readonly FormatBase ObjNode = new ObjFormat();

    public static readonly FormatBase LasNode = new LasFormat();

    protected FormatBase(string key, string title, string contentType, bool composite)
        : base(title, key, contentType, key, composite)
    {
    }

    protected abstract IDisposableSession CreateReader(IFlagged source);

    /// <summary>Formats that can be written override this; the others are read-only.</summary>
    protected virtual Drawing CreateWriter(FilePath path, IElementNode2 model)
    {
        throw ArchiveIoException.ForUnsupported("ModelFormat.CreateWriter", path, Key, "writing");
    }

    private sealed class FormatGroup : FileNode
    {
        public FormatGroup()
            : base("Model formats", "Model", null, "Model", true)
        {
        }
    }
}
