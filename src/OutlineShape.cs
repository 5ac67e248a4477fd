/// <summary>
/// Saves a shape to a file in the compiled shape format (see ShapeExtensions.Save).
/// </summary>
internal sealed class OutlineShape : Operation
{
    private FilePath path;
    private IVectorShape shape;

    public static IBinder<Drawing> Factory => OutlineShapeFactory.Instance.GetInstance();

    internal OutlineShape(FilePath path, IVectorShape shape)
    {
        this.path = path;
        this.shape = shape;
    }

    public override ConfigValue ToConfig()
    {
        return OutlineShapeFactory.Instance.GetInstance().definition.AsValue().NewInstance()
            .SetPath("file", path)
            .SetConfigured("shape", shape)
            .Resolve(this);
    }

    public override string Name => "Shape.Save";

    protected override void ReleaseResources()
    {
        path = null;
        shape = null;
        base.ReleaseResources();
    }

    protected override void RunCore(IProgress progress)
    {
        // Save disposes nothing itself, so the file stream is closed here.
        BinaryStream stream = path.OpenStream(FileFlags.Write | FileFlags.Create);
        try
        {
            shape.Save(stream);
        }
        finally
        {
            stream.Dispose();
        }
    }
}

/// <summary>The config type of the shape-saving operation: the target file and the shape.</summary>
internal sealed class OutlineShapeFactory : ConfiguratorObject<Drawing>
{
    internal readonly ClassType definition;

    public override ConfigType Schema => definition;

    protected override Drawing Deserialize(ConfigValue record)
    {
        if ((object)record.ValueType == (object)definition)
            return new OutlineShape(record.GetPath("file", false), ShapeBase.AllShapes.ReadChild(record, "shape"));
        return base.Deserialize(record);
    }

    [Constructor]
    public OutlineShapeFactory()
    {
        definition = ClassType.NewBuilder("Tinman.Shape.Save", TerrainCacheConfig.Instance)
            .Add(this)
            .Add(Operation.Registry)
            .Add("file", ConfigType.Path, "# != null")
            .Add("shape", ShapeBase.AllShapes, "# != null")
            .Build();
    }

    internal static readonly SingletonBase<OutlineShapeFactory> Instance = new DefaultSingleton<OutlineShapeFactory>();
}
