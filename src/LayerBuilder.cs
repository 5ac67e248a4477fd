using System;

/// <summary>
/// Collects the shape, georeference and range of a new heightmap layer, then builds it as a
/// constant, memory, shape, procedural or dataset layer. The setters change this builder and
/// return it, so calls chain.
/// </summary>
internal sealed class LayerBuilder
{
    private readonly SwitchState topology;
    private readonly int width;
    private readonly int height;
    private readonly Visibility coverage;
    private Raster georef;
    private VerticalRange range = VerticalRange.Empty;

    /// <summary>A cube map (topology On) takes width as its size and ignores height.</summary>
    internal LayerBuilder(SwitchState topology, int width, int height, Visibility coverage)
    {
        this.topology = topology;
        this.width = width;
        this.height = topology == SwitchState.Off ? height : width;
        this.coverage = coverage;
    }

    /// <summary>Area coverage: width by height cells rather than samples on the cell corners.</summary>
    private bool IsArea => coverage == Visibility.Area;

    public LayerBuilder Georef(Raster georef)
    {
        this.georef = georef;
        return this;
    }

    public LayerBuilder With(Raster georef) => Georef(georef);

    public LayerBuilder WithReference(Raster georef) => Georef(georef);

    public LayerBuilder WithSource(Raster georef) => Georef(georef);

    public LayerBuilder Range(VerticalRange range)
    {
        this.range = range;
        return this;
    }

    public LayerBuilder With(VerticalRange range) => Range(range);

    public LayerBuilder WithRange(VerticalRange range) => Range(range);

    /// <summary>A layer of one sample everywhere.</summary>
    public ILayerCanvas Constant(Sample sample, BufferOptions layers)
    {
        return new ConstantHeightmap(sample, layers, width, height, topology, georef, range, IsArea);
    }

    public ILayerCanvas resample(Sample sample, BufferOptions layers) => Constant(sample, layers);

    /// <summary>A layer held in memory blocks.</summary>
    public ILayerCanvas Memory(BufferOptions layers)
    {
        return new HeightmapMemory(width, height, topology, layers, georef, range, IsArea);
    }

    public ILayerCanvas With(BufferOptions layers) => Memory(layers);

    /// <summary>A layer rasterized from the shapes stored into it.</summary>
    public IShapeSource Shapes(BufferOptions layers)
    {
        return new ShapeHeightmap(topology, width, height, layers, georef, range, BaseLayer.Registry.Blocks);
    }

    /// <summary>A layer computed from functions of position; its functions are set on the result.</summary>
    public ProceduralBuilder Procedural(double scale, Vector3 seed)
    {
        return new ProceduralBuilder(topology, width, height, georef, range, scale, seed);
    }

    /// <summary>
    /// Creates a dataset file at path and registers it with the shared registry. The path must
    /// fall idle within timeout milliseconds, else Locked is thrown.
    /// </summary>
    public ISurfaceCanvas Dataset(FilePath path, ISurface format, int timeout = 0)
    {
        LayerRegistry registry = BaseLayer.Registry;
        registry.Enter();
        try
        {
            if (!registry.WaitFor(path, timeout))
                throw ArchiveIoException.FromKind("Heightmap_Builder.Dataset", path, FileErrorCode.Locked);
            FileHandle file = PathExtensions.CreateFile(path, FileFlags.Write | FileFlags.Create | FileFlags.NoShare);
            // The dataset releases its block cache when disposed (Open acquires one the same way), so it gets a reference of its own.
            HeightmapDataset dataset = HeightmapDataset.Create(new CachedStream(file), width, height, topology, coverage, format, (BlockCache)registry.Blocks.TryAcquire());
            try
            {
                if (georef != null)
                    dataset.Attach(georef);
                if (!range.Equals(VerticalRange.Empty))
                    dataset.SetLayer(range);
                dataset.Save();
            }
            catch (Exception)
            {
                dataset.Dispose();
                throw;
            }
            registry.Add(dataset);
            return dataset;
        }
        finally
        {
            registry.Exit();
        }
    }

    public ISurfaceCanvas With(FilePath path, ISurface format, int timeout = 0) => Dataset(path, format, timeout);

    public ISurfaceCanvas WithFile(FilePath path, ISurface format, int timeout = 0) => Dataset(path, format, timeout);

    /// <summary>Builds the dataset at the path of a reserved file; the reservation is closed first.</summary>
    public ISurfaceCanvas WithFile(FileHandle file, ISurface format, int timeout = 0)
    {
        FilePath path = file.Path;
        file.Dispose();
        return Dataset(path, format, timeout);
    }

    public ISurfaceCanvas Create(FilePath path, ISurface format, int timeout = 0) => Dataset(path, format, timeout);

    public ISurfaceCanvas resample(FilePath path, ISurface format, int timeout = 0) => Dataset(path, format, timeout);
}
