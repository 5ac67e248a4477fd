using System;

/// <summary>
/// Maps the values of an image (Minimum..Maximum) onto its 24-bit channels (Low..High) and back.
/// </summary>
internal partial struct ColorMapping
{
    /// <summary>Channels hold the values themselves.</summary>
    public static readonly ColorMapping Identity = new ColorMapping(0.0, AudioChunk.MaxChannel, 0.0, AudioChunk.MaxChannel);

    /// <summary>8-bit values, as bitmap files store them.</summary>
    public static readonly ColorMapping Bitmap = new ColorMapping(0.0, 255.0, 0.0, AudioChunk.MaxChannel);

    public static readonly ColorMapping Default = Bitmap;

    /// <summary>Values normalised to 0..1.</summary>
    public static readonly ColorMapping Standard = new ColorMapping(0.0, 1.0, 0.0, AudioChunk.MaxChannel);

    public static readonly ColorMapping Linear = Standard;

    /// <summary>No mapping known yet, e.g. before the blocks of a mosaic agree on one.</summary>
    public static readonly ColorMapping Undefined = new ColorMapping(double.NaN, double.NaN, double.NaN, double.NaN);

    public readonly double Minimum;
    public readonly double Maximum;
    public readonly double Low;
    public readonly double High;

    public ColorMapping(double minimum, double maximum, double low, double high)
    {
        Minimum = minimum;
        Maximum = maximum;
        Low = low;
        High = high;
    }

    /// <summary>The value range as (Minimum, Maximum).</summary>
    public Point2 Range => new Point2(Minimum, Maximum);

    public bool IsUndefined => double.IsNaN(Minimum) || double.IsNaN(Maximum);

    /// <summary>Value to channel (Scale, Offset); its Factor and Bias go back from channel to value.</summary>
    public LinearMap Scale => LinearMap.Between(Minimum, Maximum, Low, High);

    /// <summary>Channel to value (Scale, Offset); its Factor and Bias go back from value to channel.</summary>
    public LinearMap Offset => LinearMap.Between(Low, High, Minimum, Maximum);

    /// <summary>The value of a channel.</summary>
    public double Map(double channel) => High == Low ? Minimum : Minimum + (channel - Low) * (Maximum - Minimum) / (High - Low);

    public double MapValue(double channel) => Map(channel);

    /// <summary>The channel of a value.</summary>
    public double Unmap(double value) => Maximum == Minimum ? Low : Low + (value - Minimum) * (High - Low) / (Maximum - Minimum);
}
