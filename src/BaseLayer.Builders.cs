using System;

/// <summary>
/// Where new heightmap layers start: builders for a shape, and the registry that opens and shares
/// dataset files.
/// </summary>
internal abstract partial class BaseLayer
{
    private static readonly SingletonBase<LayerRegistry> registry = new DefaultSingleton<LayerRegistry>();

    public static LayerRegistry Registry => registry.GetInstance();

    public static LayerRegistry Datasets => Registry;

    public static LayerRegistry FileFormat => Registry;

    public static LayerRegistry Shared => Registry;

    public static LayerRegistry Default => Registry;

    /// <summary>A cube map of size samples along each face edge.</summary>
    public static LayerBuilder Create(int size)
    {
        return new LayerBuilder(SwitchState.On, size, size, Visibility.Point);
    }

    /// <summary>A flat grid of width by height samples.</summary>
    public static LayerBuilder Create(int width, int height, Visibility coverage)
    {
        return new LayerBuilder(SwitchState.Off, width, height, coverage);
    }

    /// <summary>A layer of the shape a grid position describes (its samples are AsPoint).</summary>
    public static LayerBuilder Create(RasterGridPosition position)
    {
        Size2 samples = position.AsPoint;
        if (position.Shape == SwitchState.Off)
            return new LayerBuilder(SwitchState.Off, samples.X, samples.Y, position.Kind);
        return new LayerBuilder(SwitchState.On, samples.X, samples.X, position.Kind);
    }

    /// <summary>A layer of the shape, georeference and range of canvas.</summary>
    public static LayerBuilder Create(ILayerCanvas canvas)
    {
        return Create(canvas.Layer).Georef(canvas.Source).Range(canvas.Range);
    }

    public static LayerBuilder Configure(int width, int height, Visibility coverage) => Create(width, height, coverage);

    public static LayerBuilder create(int size) => Create(size);

    public static LayerBuilder create(int width, int height, Visibility coverage) => Create(width, height, coverage);

    public static LayerBuilder create(ILayerCanvas canvas) => Create(canvas);
}
