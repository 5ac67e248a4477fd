/*
 * Reads and describes the configuration form of MapShape. The constructor builds the class type
 * with its field names and defaults: layer 0, from 0, to int.MaxValue, op Normal and gsd
 * Interval.Default. Deserialize reads those fields back only when the value is of this type.
 * `Provider` gives the shared instance.
 */
using System;

/// <summary>
/// A factory for <see cref="MapShape"/> instances.
/// </summary>
internal sealed class MapShapeCodec : ConfiguratorObject<MapShape>
{
    private readonly ClassType type;

    /// <inheritdoc/>
    public override ConfigType Schema => type;

    /// <inheritdoc/>
    protected override MapShape Deserialize(ConfigValue value)
    {
        // A value of any other type is handed to the base deserializer.
        if (value.ValueType == type)
        {
            var shape = ShapeBase.AllShapes.ReadField(value, "shape");
            var ramp = ColorRamp.Descriptor.ReadField(value, "ramp");
            var layer = value.GetInt("layer");
            var from = value.GetInt("from");
            var to = value.GetInt("to");
            var operation = PackedColor.ColorOperations.ReadField(value, "op");
            var gsd = IntervalUtil.IntervalOperations.ReadField(value, "gsd");
            // The ramp is optional: without one, the shape has no colour route. With one, the
            // route is bound to the shape just read.
            var route = ramp == null ? null : ShapeBase.Create(ramp).CreateQueue(shape);
            // "from" and "to" are packed into the shape's range point.
            return new MapShape(shape, layer, Point.Of(from, to), gsd, route, operation);
        }
        return base.Deserialize(value);
    }

    /// <summary>
    /// Constructs a new instance.
    /// </summary>
    [Constructor]
    public MapShapeCodec()
    {
        this.type = ClassType.NewBuilder("Tinman.Pyramid.MapShape", TerrainCacheConfig.Instance)
            .With(this)
            .With("shape", ShapeBase.AllShapes)
            .With("ramp", ColorRamp.Descriptor)
            .With("layer", ConfigType.Integer, ConfigValue.ZeroValue)
            .With("from", ConfigType.Integer, ConfigValue.ZeroValue)
            .With("to", ConfigType.Integer, ConfigValue.NewNumber(int.MaxValue))
            .With("op", PackedColor.ColorOperations, PackedColor.ColorOperations.ToValue(ColorOperation.Normal))
            .With("gsd", IntervalUtil.IntervalOperations, IntervalUtil.IntervalOperations.ToValue(Interval.Default))
            .Build();
    }

    internal static readonly SingletonBase<MapShapeCodec> Provider = new DefaultSingleton<MapShapeCodec>();
}
