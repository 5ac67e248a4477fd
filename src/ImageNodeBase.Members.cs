using System;

/// <summary>
/// The measurement interfaces of an image node, answered by the node's own properties.
/// </summary>
internal abstract partial class ImageNodeBase
{
    /// <summary>Configuration binder of image reader descriptions.</summary>
    public static IBinder<IMeasurement> Registry => ImageNodeConfigurator.Default;

    /// <summary>True once every row has been read.</summary>
    public abstract bool IsValid { get; }

    /// <summary>The row that the next read returns.</summary>
    public abstract int Rank { get; }

    Visibility IMeasurement.Unit => Coverage;
    double IMeasurement.Magnitude => Scale2;
    int IMeasurement.Precision => Height;
    ImageDefaults IMeasurement.Bounds => Format;
    BufferOptions IMeasurement.Flags => EdgeMode;
    double IMeasurement.Scale => Offset;
    RenderFlags2 IMeasurement.Render => Traits;
    ColorMapping IMeasurement.Mode => Encoding;
    Interval IMeasurement.Kind => Lookup;
    int IMeasurement.Count => Width;
    FilePath ErrorContext.ajng => Region;
    Raster ISourced.Source => Transform;
    RasterGridPosition ILayerInfo.Layer => ColorModel;

    IMutableMeasurement ISelfFactory<IMutableMeasurement>.CreateOfKind(ElementKind kind) => ExtractChannel(kind);
    IMutableMeasurement ISelfFactory<IMutableMeasurement>.CreateVariant(ElementKind kind) => InjectChannel(kind);
    IMutableMeasurement ISelfFactory<IMutableMeasurement>.CreateVariant(ElementKind kind, IMutableMeasurement template) => InjectChannel(kind, template);
    IMutableMeasurement ISelfFactory<IMutableMeasurement>.CreateFromMapping(ColorMapping mapping, bool invert) => WithColorMapping(mapping, invert);
}
