using System;

/// <summary>
/// Describes a vector map shape that is drawn into pyramid tiles, optionally coloured by a ramp.
/// </summary>
internal sealed partial class MapShape : IItemFactory<MapShape>, IColumnItem, IFactory
{
    /// <summary>
    /// The gsd field is exposed as Gradient and written and read under the "gsd" key.
    /// </summary>
    private readonly Interval gsd;
    private readonly int layer;
    private readonly Point range;
    private readonly IVectorShape shape;
    private readonly ColorOperation operation;
    private readonly IRouteQueue<ColorBuffer> ramp;

    public static IBinder<MapShape> Instance => MapShapeCodec.Provider.GetInstance();

    /// <summary>
    /// Every field is written, including the defaulted ones, so FromValue can rebuild the same
    /// shape; a missing ramp is written as null.
    /// </summary>
    public ConfigValue ToConfig() => MapShapeCodec.Provider.GetInstance().Schema.GetPrototype().NewInstance().SetConfigured("shape", shape).SetConfigured("ramp", ramp?.Route).SetLong("layer", layer).SetLong("from", range.From).SetLong("to", range.To).SetChild("op", PackedColor.ColorOperations.ToValue(operation)).SetChild("gsd", IntervalUtil.IntervalOperations.ToValue(gsd)).Resolve(this);

    /// <summary>The ground sample distance.</summary>
    public Interval Gradient => gsd;

    /// <summary>The pyramid layer.</summary>
    public int Layer => layer;

    /// <summary>The range of values to process.</summary>
    public Point Range => range;

    /// <summary>The map shape.</summary>
    public IVectorShape Shape3 => shape;

    /// <summary>The evaluation operator.</summary>
    public ColorOperation Operation => operation;

    /// <summary>The palette.</summary>
    public IRouteQueue<ColorBuffer> Ramp => ramp;

    /// <summary>Creates a map shape from the specified <paramref name="shape"/>.</summary>
    [Factory]
    public static MapShape Create(IVectorShape shape, int layer = 0) => new(shape, layer, Point.Of(0, int.MaxValue), Interval.Default, default, ColorOperation.Normal);

    /// <summary>Returns a copy with the specified <paramref name="gradient"/>.</summary>
    public MapShape WithGradient(Interval gradient) => new(shape, layer, range, gradient, ramp, operation);

    /// <summary>Returns a copy with the specified <paramref name="newLayer"/>.</summary>
    public MapShape Create(int newLayer) => newLayer == layer ? this : new(shape, newLayer, range, gsd, ramp, operation);

    /// <summary>Returns a copy whose shape is translated by <paramref name="coordinates"/>.</summary>
    public MapShape CreateAt(CoordinateSystem coordinates, double offset = 0) => CreateFrom(((IVectorTransforms)shape).Translate(coordinates, offset));

    /// <summary>Returns a copy whose shape is rotated by <paramref name="angle"/>.</summary>
    public MapShape CreateScaled(double angle = 0) => CreateFrom(((IVectorTransforms)shape).Rotate(angle));

    /// <summary>Returns a copy with the specified <paramref name="newShape"/>.</summary>
    public MapShape CreateFrom(IVectorShape newShape)
    {
        // A null shape gives a null result rather than a MapShape that holds no shape.
        if (newShape == null)
        {
            return default;
        }
        else if (newShape == shape)
        {
            // The same shape instance returns this unchanged, so callers can compare by reference
            // to see whether anything changed.
            return this;
        }
        // The ramp's router is bound again to the new shape so the colours follow the new
        // geometry; with no ramp, the copy has none either.
        var bound = ramp?.Router.CreateQueue(newShape);
        return new(newShape, layer, range, gsd, bound, operation);
    }

    /// <summary>Returns a copy with the default colour ramp.</summary>
    public MapShape CreateDefault() => CreateRamped(ColorRamp.FromEdgeBands(0, 4629700416936869888, -1, 1E-5));

    /// <summary>Returns a copy that is coloured by the specified <paramref name="values"/>.</summary>
    public MapShape CreateRamped(INumber values, long color = -1, double min = 0, double max = 1, ColorOperation mode = ColorOperation.Normal) => CreateRampedWithMode(values, DashPattern.Solid, color, min, max, mode);

    /// <summary>Returns a copy that is coloured by the specified <paramref name="values"/> and <paramref name="pattern"/>.</summary>
    public MapShape CreateRampedWithMode(INumber values, DashPattern pattern, long color = -1, double min = 0, double max = 1, ColorOperation mode = ColorOperation.Normal)
    {
        // The values are rescaled from [min, max] before the colour is applied, then bound to the
        // current shape; the mode passed in replaces the current operation.
        return new(shape, layer, range, gsd, ShapeBase.Create(values.Scale(min, max).WithOffset(color), pattern).CreateQueue(shape), mode);
    }

    /// <summary>
    /// The constructor accepts anything, including a null ramp, which means no colouring.
    /// </summary>
    internal MapShape(IVectorShape shape, int layer, Point range, Interval gsd, IRouteQueue<ColorBuffer> ramp, ColorOperation operation)
    {
        this.layer = layer;
        this.range = range;
        this.gsd = gsd;
        this.operation = operation;
        this.shape = shape;
        this.ramp = ramp;
    }
}
