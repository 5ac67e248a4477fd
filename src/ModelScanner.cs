/// <summary>
/// This class collects the settings for scanning a model into a heightmap.
/// </summary>
internal sealed class ModelScanBuilder : DisposableBase, IDescribable
{
    /// <summary>
    /// Sets the horizontal blur radius.
    /// </summary>
    /// <value>The horizontal blur radius.</value>
    public int BlurX
    {
        // Stored as given; the factory passes at least 1, but this setter does no range check of
        // its own.
        set => blurX = value;
    }

    /// <summary>
    /// Sets the vertical blur radius.
    /// </summary>
    /// <value>The vertical blur radius.</value>
    public int BlurY
    {
        set => blurY = value;
    }

    /// <summary>
    /// Sets the heightmap.
    /// </summary>
    /// <value>The heightmap.</value>
    public FilePath HeightMap
    {
        set => heightMap = value;
    }

    /// <summary>
    /// Sets the model.
    /// </summary>
    /// <value>The model.</value>
    [Owned]
    public IDisposableSession Model
    {
        // Taking ownership: any model already held is disposed before the new one is stored, so
        // setting the model twice never leaks the first session.
        set
        {
            if (model != null)
            {
                model.Dispose();
                model = null;
            }

            model = value;
        }
    }

    /// <summary>
    /// Sets the scan size.
    /// </summary>
    /// <value>The scan size.</value>
    public int Size
    {
        // Values below 257 become 257 and values above 2^30 + 1 become 2^30 + 1, so a later size
        // of 0 or a negative size still gives a usable grid.
        set => size = MathUtil.Clamp(value, 257, (1 << 30) + 1);
    }

    /// <summary>
    /// The horizontal blur radius.
    /// </summary>
    private int blurX = 5;

    /// <summary>
    /// The vertical blur radius.
    /// </summary>
    private int blurY = 50;

    /// <summary>
    /// The heightmap.
    /// </summary>
    private FilePath heightMap;

    /// <summary>
    /// The model.
    /// </summary>
    [Borrowed]
    private IDisposableSession model;

    /// <summary>
    /// The size.
    /// </summary>
    private int size = 257;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModelScanBuilder"/> class.
    /// </summary>
    public ModelScanBuilder() : base(false)
    {
    }

    /// <summary>
    /// Creates the operation that scans the model.
    /// </summary>
    /// <returns>The scan operation.</returns>
    [Configure]
    public Drawing Scan()
    {
        ModelLoader.Trace(this, "ModelScanner.Scan", null, null, null);
        // The operation gets its own acquired session, so disposing this builder afterwards leaves
        // the operation's model open. Throws if no model was set; call Validate first.
        return new ScanOperation(model.Acquire(), heightMap, size, blurY, blurX);
    }

    /// <summary>
    /// Reports the missing inputs.
    /// </summary>
    /// <param name="errors">The error collector.</param>
    public void Validate(ErrorCollector errors)
    {
        // Both checks run, so a configuration missing both inputs reports two errors rather than
        // stopping at the first.
        if (heightMap == null)
            errors.Report("Heightmap", ConfigMessageFactory.Required(), null);

        if (model == null)
            errors.Report("ModelReader", ConfigMessageFactory.Required(), null);
    }

    /// <summary>
    /// Releases the model and the heightmap.
    /// </summary>
    protected override void ReleaseResources()
    {
        // The builder owns the model session, so it must be disposed here; the operation holds a
        // separate acquired session.
        if (model != null)
        {
            model.Dispose();
            model = null;
        }

        heightMap = null;
        base.ReleaseResources();
    }
}

/// <summary>
/// Creates model scan operations from configuration values.
/// </summary>
internal sealed class ScanModelFactory : ConfiguratorObject<Drawing>
{
    /// <summary>
    /// The configuration schema.
    /// </summary>
    internal readonly ClassType schema;

    /// <summary>
    /// Gets the configuration schema.
    /// </summary>
    /// <value>The schema.</value>
    public override ConfigType Schema => schema;

    /// <summary>
    /// Creates the scan operation that the given configuration value describes.
    /// </summary>
    /// <param name="config">The configuration value.</param>
    /// <returns>The scan operation.</returns>
    protected override Drawing Deserialize(ConfigValue config)
    {
        if (ReferenceEquals(config.ValueType, schema))
        {
            IDisposableSession model = ModelTypes.Model.Read(config, "model");
            FilePath heightmap = config.GetPath("heightmap", false);
            int size = config.GetInt("size");
            Point2 blur = Converter.Point2.Read(config, "blur");
            ModelScanBuilder builder = new ModelScanBuilder();
            builder.Model = model;
            builder.HeightMap = heightmap;
            // The size is normalized by the layer set before the builder clamps it to 257 through
            // 2^30 + 1.
            builder.Size = LayerSet.CountCells(size, 0);
            // Blur X in the configuration feeds the vertical radius and blur Y feeds the
            // horizontal one. Both are rounded and kept at least 1, so 0.4 becomes 1 and 4.6
            // becomes 5.
            builder.BlurY = (int)MathUtil.Max(1d, MathUtil.Round(blur.X, 0));
            builder.BlurX = (int)MathUtil.Max(1d, MathUtil.Round(blur.Y, 0));
            try
            {
                return builder.Scan();
            }
            finally
            {
                builder.Dispose();
            }
        }

        // Configuration values of any other type go to the base factory.
        return base.Deserialize(config);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ScanModelFactory"/> class.
    /// </summary>
    [Constructor]
    public ScanModelFactory()
    {
        schema = ClassType.NewBuilder("Tinman.Model.Scan", ResourcePackage.Instance)
            .Implement(this)
            .Extend(Operation.Registry)
            .Field("model", ModelTypes.Model, "# != null")
            .Field("heightmap", ConfigType.Path, "# != null")
            .Field("size", ConfigType.Number, ConfigValue.NewNumber(257d), null)
            .Field("blur", Converter.Point2, Converter.Point2.ToValue(new Point2(50d, 5d)), null)
            .Build();
    }

    /// <summary>
    /// The shared instance.
    /// </summary>
    internal static readonly SingletonBase<ScanModelFactory> Instance = new DefaultSingleton<ScanModelFactory>();
}
