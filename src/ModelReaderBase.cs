/// <summary>
/// Base of the model file readers: a session over a source file whose root node is read on first
/// request and kept. Subclasses read the file in ReadModel (or DoReadModel).
/// </summary>
internal abstract class ModelReaderBase : DisposableBase, IDisposableSession
{
    private readonly IFlagged source;
    private readonly ParseOptions options;
    private IModelNode root;

    protected ModelReaderBase(IFlagged source, ParseOptions options)
    {
        this.source = source;
        this.options = options;
    }

    /// <summary>The file the model is read from.</summary>
    public IFlagged Source => source;

    public IFlagged Input => source;

    public ParseOptions Options => options;

    /// <summary>The model, read on the first call.</summary>
    public IModelNode GetRoot()
    {
        if (root == null)
        {
            root = ReadModel();
        }
        return root;
    }

    IDisposableSession IDisposableSession.Acquire()
    {
        return (IDisposableSession)Acquire();
    }

    protected virtual IModelNode ReadModel()
    {
        return DoReadModel();
    }

    /// <summary>Readers that override neither hook read nothing: the format is reported unsupported.</summary>
    protected virtual IModelNode DoReadModel()
    {
        throw ArchiveIoException.ForUnsupported("ModelReader.DoReadModel", source.Path, GetType().Name, "reading");
    }

    /// <summary>The config that recreates this reader; without one, an empty value.</summary>
    public virtual ConfigValue ToConfig()
    {
        return GetConfigValue();
    }

    public virtual ConfigValue GetConfigValue()
    {
        return Describe();
    }

    public virtual ConfigValue Describe()
    {
        return ConfigValue.EmptyValue;
    }

    /// <summary>Reports problems of the reader's settings; the base has none to report.</summary>
    public virtual void WriteData(ErrorCollector errors)
    {
    }

    protected override void ReleaseResources()
    {
        root = null;
        base.ReleaseResources();
    }
}
