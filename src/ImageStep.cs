using System;

/// <summary>
/// An image whose reader applies one step of the reader's own factory to the source's reader:
/// changed coverage, gamma, georeference, layer, no-data value, range or values.
/// </summary>
internal sealed class ImageStep : ImageValueDecorator
{
    internal enum Kind
    {
        Coverage, Gamma, Georef, Layer, NoData, Range, Values
    }

    private readonly Kind kind;

    internal Visibility Coverage;
    internal double Number;
    internal Raster Georef;
    internal BufferOptions Layer;
    internal RenderFlags2 Format;
    internal ColorMapping Mapping;
    internal bool Reinterpret;
    internal Interval Values;

    internal ImageStep(IUnitValue source, Kind kind) : base(source)
    {
        this.kind = kind;
    }

    protected override IMutableMeasurement Realize(Axes axes)
    {
        IMutableMeasurement image = source.Normalize(axes);
        switch (kind)
        {
            case Kind.Coverage:
                return image.CreateTagged(Coverage);
            case Kind.Gamma:
                return image.CreateFromScale(Number);
            case Kind.Georef:
                return image.CreateFromSource(Georef);
            case Kind.Layer:
                return image.CreateWithFlags(Layer, Format);
            case Kind.NoData:
                return image.CreateFromRatio(Number);
            case Kind.Range:
                return image.CreateFromMapping(Mapping, Reinterpret);
            default:
                return image.CreateFromUnit(Values);
        }
    }

    protected override ConfigValue BuildConfig()
    {
        ImageOperations operations = ImageOperations.Factory.GetInstance();
        switch (kind)
        {
            case Kind.Coverage:
                return operations.CoverageOp.CreateValue().NewInstance().SetConfigured("image", (IFactory)source).SetChild("coverage", ErrorFactory.CoverageType.ToValue(Coverage)).SetLong("op", 0);
            case Kind.Gamma:
                return operations.GammaOp.CreateValue().NewInstance().SetConfigured("image", (IFactory)source).SetNumber("gamma", Number);
            case Kind.Georef:
                return operations.GeorefOp.CreateValue().NewInstance().SetConfigured("image", (IFactory)source).SetConfigured("georef", (IFactory)Georef);
            case Kind.Layer:
                return operations.LayerOp.CreateValue().NewInstance().SetConfigured("image", (IFactory)source).SetChild("layer", LayerSet.Descriptor.ToValue(Layer)).SetChild("format", ErrorFactory.FormatType.ToValue(Format));
            case Kind.NoData:
                return operations.NoDataOp.CreateValue().NewInstance().SetConfigured("image", (IFactory)source).SetNumber("nodata", Number);
            case Kind.Range:
                return operations.RangeOp.CreateValue().NewInstance().SetConfigured("image", (IFactory)source).SetChild("range", ColorMapping.Descriptor.ToValue(Mapping)).SetBool("reinterpret", Reinterpret);
            default:
                return operations.ValuesOp.CreateValue().NewInstance().SetConfigured("image", (IFactory)source).SetChild("values", ValueList.Descriptor.ToValue(Values));
        }
    }

    protected override bool IsSameAs(ImageValue other)
    {
        ImageStep step = (ImageStep)other;
        return base.IsSameAs(other) && kind == step.kind && Coverage == step.Coverage
            && Number.Equals(step.Number) && EqualityHelper<Raster>.AreEqual(Georef, step.Georef) && Layer == step.Layer && Format == step.Format
            && Mapping.Equals(step.Mapping) && Reinterpret == step.Reinterpret && Values.Equals(step.Values);
    }

    public override int GetHashCode() => HashCodeCombiner.MixInt((int)kind, base.GetHashCode());
}
