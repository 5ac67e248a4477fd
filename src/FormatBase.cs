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

    public static readonly FormatBase GlbNode = new GlbFormat();

    public static readonly FormatBase GltfNode = new GltfFormat();

    public static readonly FormatBase CmhNode = new CmhFormat();

    /// <summary>The group, then the formats in the order they joined it; WriteDiagnostics walks the chain from Format1.</summary>
    public static FileNode Format1 => ModelFormats;
    public static FormatBase Format2 => ObjNode;
    public static FormatBase Format3 => LasNode;
    public static FormatBase Format4 => GlbNode;
    public static FormatBase Format5 => GltfNode;
    public static FormatBase Format6 => CmhNode;

    protected FormatBase(string key, string title, string contentType, bool composite)
        : base(title, key, contentType, key, composite)
    {
    }

    protected abstract IDisposableSession CreateReader(IFlagged source);

    /// <summary>Formats that can be written override this; the others are read-only.</summary>
    protected virtual Drawing CreateWriter(FilePath path, IModelNode model)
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
