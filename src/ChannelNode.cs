using System;

/// <summary>
/// An image read row by row: a reader or filter sets its size, traits, mapping and metadata, and
/// fills one row at a time in <see cref="ReadRows"/>; <see cref="DiscardRows"/> passes over rows.
/// </summary>
internal abstract class ChannelNode : ImageNodeBase
{
    protected RenderFlags2 traits;
    protected ImageDefaults format;
    protected FilePath region;
    protected Raster transform;
    protected int rowWidth;
    private int rowCount;
    private int nextRow;
    private Visibility coverage = Visibility.Area;
    private double gamma = 1.0;
    private double noData = double.NaN;
    private double sourceGamma = 1.0;
    private ColorMapping mapping = ColorMapping.Standard;
    private ColorMapping remapFrom;
    private bool remap;
    private BufferOptions options;
    private Interval lookup;
    private RasterGridPosition layer;
    private ErrorCollector diagnostics;
    private int sampleMode = 1;

    protected ChannelNode(Axes axes) : base(axes)
    {
    }

    /// <summary>Fills <paramref name="output"/> with the pixels of row <paramref name="row"/>.</summary>
    protected abstract void ReadRows(int row, AudioChunk output);

    /// <summary>Passes over the next <paramref name="count"/> rows without reading them.</summary>
    protected abstract void DiscardRows(int count);

    public override Visibility Coverage => coverage;
    /// <summary>The gamma the pixels are meant for; negative for sRGB, such as -2.2.</summary>
    public override double Scale2 => gamma;
    public override Raster Transform { get => transform; set => transform = value; }
    public override bool HasAlpha => (traits & RenderFlags2.Alpha) != 0;
    public override int Height => rowCount;
    public override ImageDefaults Format => format;
    public override BufferOptions EdgeMode => options;
    public override RasterGridPosition ColorModel => layer;
    /// <summary>The value that marks missing data; NaN for none.</summary>
    public override double Offset => noData;
    public override FilePath Region => region;
    public override RenderFlags2 Traits => traits;
    protected RenderFlags2 RenderValue { get => traits; set => traits = value; }
    protected RenderFlags2 ChannelFlags { get => traits; set => traits = value; }
    public override ColorMapping Encoding => mapping;
    public override Interval Lookup => lookup;
    public override int Width => rowWidth;
    public override bool IsValid => nextRow >= rowCount;
    public override int Rank => nextRow;

    /// <summary>Number of channels: gray or red, green and blue, plus alpha.</summary>
    public override int Channels => ((traits & RenderFlags2.Rgb) != 0 ? 3 : 1) + ((traits & RenderFlags2.Alpha) != 0 ? 1 : 0);

    public ImageDefaults SourceFormat { get => format; set => format = value; }
    public ImageDefaults Settings { get => format; set => format = value; }
    public FilePath SourceName { get => region; set => region = value; }
    public FilePath SourcePath { get => region; set => region = value; }
    public FilePath Origin { get => region; set => region = value; }
    public Raster Georef { get => transform; set => transform = value; }

    /// <summary>The messages of the reader, such as unsupported features of a file.</summary>
    public ErrorCollector Diagnostics => diagnostics ?? (diagnostics = new ErrorCollector());
    public ErrorCollector Metadata => Diagnostics;
    public ErrorCollector Messages => Diagnostics;

    public int RowCount => rowCount;
    public int OutputHeight => rowCount;
    public int ScanlineLength => rowWidth;
    public int PixelWidth => rowWidth;
    public int OutputWidth => rowWidth;

    /// <summary>A warning for a feature of a file that the reader does not support.</summary>
    public static Diagnostic2 UnsupportedFeature(string feature) => ConfigMessageFactory.FromMessage("Unsupported feature: " + feature, ConfigMessageKind.Warning);

    /// <summary>Sets the size, and the traits unless <paramref name="flags"/> is None (then those set before stay).</summary>
    protected void SetSize(int width, int height, RenderFlags2 flags)
    {
        rowWidth = width;
        rowCount = height;
        if (flags != RenderFlags2.None)
            traits = flags;
    }

    protected void SetDimensions(int width, int height, RenderFlags2 flags) => SetSize(width, height, flags);
    protected void Setup(int width, int height, RenderFlags2 flags) => SetSize(width, height, flags);
    protected void Initialize(int width, int height, RenderFlags2 flags) => SetSize(width, height, flags);
    protected void InitializeImage(int width, int height, RenderFlags2 flags) => SetSize(width, height, flags);

    /// <summary>
    /// Sets how channels map to values; with <paramref name="remap"/> the rows that follow are
    /// rescaled from the mapping set before to this one.
    /// </summary>
    protected void SetColorMapping(ColorMapping value, bool remap = false)
    {
        this.remap = remap && !value.Equals(mapping);
        remapFrom = mapping;
        mapping = value;
    }

    protected void SetMapping(ColorMapping value, bool remap = false) => SetColorMapping(value, remap);
    protected void SetMode(ColorMapping value) => SetColorMapping(value);
    protected void Setup(ColorMapping value) => SetColorMapping(value);

    protected void SetGamma(double value) => gamma = value;

    /// <summary>The value that marks missing data.</summary>
    protected void SetNoData(double value) => noData = value;

    protected void SetLookup(Interval values) => lookup = values;

    /// <summary>
    /// How <see cref="ReadColorSample(ReadAheadStream2)"/> reads samples: 1 and 2 for unsigned 8- and 16-bit
    /// integers, -1 and -2 for signed ones, 0 for 32-bit floats; the mapping becomes the range of that type.
    /// </summary>
    protected void SetSampleMode(int mode)
    {
        sampleMode = mode;
        double max = mode == 1 ? 255.0 : mode == -1 ? 127.0 : mode == 2 ? 65535.0 : mode == -2 ? 32767.0 : 1.0;
        mapping = new ColorMapping(mode < 0 ? -max - 1.0 : 0.0, max, 0.0, AudioChunk.MaxChannel);
    }

    private double ReadSample(ReadAheadStream2 stream)
    {
        switch (sampleMode)
        {
            case 1: return stream.ReadUInt8();
            case -1: return stream.ReadSByte();
            case 2: return stream.ReadUInt16();
            case -2: return stream.ReadInt16();
            default: return stream.ReadSingle();
        }
    }

    /// <summary>Reads a colour sample as a linear 24-bit channel; -1 when it is no number.</summary>
    protected int ReadColorSample(ReadAheadStream2 stream) => ConvertColor(ReadSample(stream));

    /// <summary>Reads an alpha sample as a 24-bit channel.</summary>
    protected int ReadAlphaSample(ReadAheadStream2 stream) => ConvertAlpha(ReadSample(stream));

    /// <summary>Passes over one sample.</summary>
    protected void SkipSample(ReadAheadStream2 stream) => ReadSample(stream);

    /// <summary>The gamma the file stored its values with (negative for sRGB); readers linearise while decoding.</summary>
    protected void SetSourceGamma(double value) => sourceGamma = value;

    protected void SetScale(double value) => gamma = value;
    protected void SetupScale(double value) => gamma = value;
    protected void SetCoverage(Visibility value) => coverage = value;
    protected void SetVisibility(Visibility value) => coverage = value;

    protected void SetBufferOptions(BufferOptions value, RenderFlags2 flags)
    {
        options = value;
        traits |= flags;
    }

    protected void SetFormat(BufferOptions value, RenderFlags2 flags) => SetBufferOptions(value, flags);

    protected void InheritCoverage(IMeasurement first, IMeasurement second) => coverage = first.Unit;
    protected void InheritExtent(IMeasurement first, IMeasurement second) => coverage = first.Unit;

    /// <summary>The transform of the first source, or of the second when the first has none.</summary>
    protected void InheritTransform(IMeasurement first, IMeasurement second) => transform = first.Source ?? second?.Source;

    protected void InheritBufferOptions(IMeasurement first, IMeasurement second) => options = second == null ? first.Flags : first.Flags | second.Flags;
    protected void InheritLayer(IMeasurement source) => layer = source.Layer;

    protected void InheritGeometry(IMeasurement first, IMeasurement second)
    {
        InheritCoverage(first, second);
        InheritTransform(first, second);
        InheritLayer(first);
    }

    protected void InheritGeoref(IMeasurement first, IMeasurement second) => InheritGeometry(first, second);
    protected void Setup(IMeasurement first, IMeasurement second) => InheritGeometry(first, second);

    /// <summary>Gamma, no-data value and value list.</summary>
    protected void InheritColor(IMeasurement first, IMeasurement second)
    {
        gamma = first.Magnitude;
        noData = first.Scale;
        lookup = first.Kind;
    }

    protected void InheritValues(IMeasurement first, IMeasurement second) => InheritColor(first, second);
    protected void SetupScale(IMeasurement first, IMeasurement second) => InheritColor(first, second);
    protected void InheritRange(IMeasurement first, IMeasurement second) => lookup = first.Kind;

    /// <summary>Format, file name and buffer options.</summary>
    protected void InheritMetadata(IMeasurement first, IMeasurement second = null)
    {
        format = first.Bounds;
        region = first.ajng ?? second?.ajng;
        InheritBufferOptions(first, second);
    }

    protected void InheritAttributes(IMeasurement first, IMeasurement second)
    {
        InheritMetadata(first, second);
        InheritColor(first, second);
    }

    protected void SetupEncoding(IMeasurement first, IMeasurement second) => InheritMetadata(first, second);
    protected void Publish(ColorMapping value) => SetColorMapping(value);
    protected void Publish(int width, int height, RenderFlags2 flags) => SetSize(width, height, flags);
    protected void Publish(AudioChunk row) => EmitRow(row);
    protected void Setup(IMeasurement source) => InheritLayer(source);

    /// <summary>An 8-bit (or mapped) colour value as a linear 24-bit channel; -1 when it is no number.</summary>
    protected int ConvertColor(double value)
    {
        double v = Normalize(value);
        if (double.IsNaN(v))
            return -1;
        return ToChannel(Decode(v, gamma));
    }

    /// <summary>An 8-bit (or mapped) alpha value as a 24-bit channel; -1 when it is no number.</summary>
    protected int ConvertAlpha(double value)
    {
        double v = Normalize(value);
        return double.IsNaN(v) ? -1 : ToChannel(v);
    }

    private double Normalize(double value)
    {
        double range = mapping.Maximum - mapping.Minimum;
        return range == 0.0 ? double.NaN : (value - mapping.Minimum) / range;
    }

    /// <summary>A value of the 0..1 mapping as a channel (above 16777215 for high dynamic range); -1 for NaN.</summary>
    protected static int ToFixed(double value) => double.IsNaN(value) ? -1 : (int)Math.Clamp(value * AudioChunk.MaxChannel + 0.5, 0.0, int.MaxValue);

    private static int ToChannel(double v) => (int)(Math.Clamp(v, 0.0, 1.0) * AudioChunk.MaxChannel + 0.5);

    /// <summary>Linearises a 0..1 value of the given gamma (negative for sRGB).</summary>
    private static double Decode(double v, double gamma)
    {
        if (gamma < 0.0)
            return v <= 0.04045 ? v / 12.92 : Math.Pow((v + 0.055) / 1.055, 2.4);
        return gamma == 1.0 || gamma == 0.0 ? v : Math.Pow(v, gamma);
    }

    /// <summary>Finishes a row that a reader filled: rescales it when the mapping was changed with remapping.</summary>
    protected void EmitRow(AudioChunk row)
    {
        if (!remap)
            return;
        int[] values = row.Values;
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i] >= 0)
                values[i] = ToChannel((remapFrom.Map(values[i]) - mapping.Minimum) / (mapping.Maximum - mapping.Minimum));
        }
    }

    protected void Output(AudioChunk row) => EmitRow(row);
    protected void Submit(AudioChunk row) => EmitRow(row);
    protected void WriteRow(AudioChunk row) => EmitRow(row);
    protected void FinishRow(AudioChunk row) => EmitRow(row);
    protected void CompleteRow(AudioChunk row) => EmitRow(row);
    protected void CompleteScanline(AudioChunk row) => EmitRow(row);

    /// <summary>Reads the next row into <paramref name="chunk"/> and returns its index; -1 after the last row.</summary>
    public override int IndexOf(AudioChunk chunk)
    {
        if (IsValid)
            return -1;
        int row = nextRow++;
        ReadRows(row, chunk);
        return row;
    }

    /// <summary>Passes over <paramref name="rows"/> rows.</summary>
    public override void Resize(int rows)
    {
        rows = Math.Min(rows, rowCount - nextRow);
        if (rows <= 0)
            return;
        DiscardRows(rows);
        nextRow += rows;
    }

    /// <summary>Starts reading again at the first row.</summary>
    public override void Reset() => nextRow = 0;

    /// <summary>Reads all rows into a colour buffer, releasing this image.</summary>
    public override ColorBuffer Resolve()
    {
        try
        {
            return ColorBuffer.FromImage(this);
        }
        finally
        {
            Dispose();
        }
    }

    /// <summary>The range of the intensity values of all pixels, releasing this image.</summary>
    public override Interval Measure()
    {
        try
        {
            AudioChunk chunk = AudioChunk.Create(this);
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            while (!IsValid)
            {
                IndexOf(chunk);
                for (int i = 0; i < chunk.Width; i++)
                {
                    int value = chunk.GetIntensity(i);
                    if (value < 0)
                        continue;
                    double mapped = mapping.Map(value);
                    min = Math.Min(min, mapped);
                    max = Math.Max(max, mapped);
                }
            }
            return min > max ? new Interval(double.NaN, double.NaN) : new Interval(min, max);
        }
        finally
        {
            Dispose();
        }
    }

    /// <summary>Reports the messages of the reader.</summary>
    public override void Execute(ErrorCollector errors)
    {
        if (diagnostics != null)
            errors.Append(diagnostics);
    }

    public override IMutableMeasurement CreateTagged(Visibility visibility) => new Retagged(this) { coverage = visibility };
    public override IMutableMeasurement CreateFromScale(double value) => new Retagged(this) { gamma = value };
    public override IMutableMeasurement CreateFromSource(Raster raster) => new Retagged(this) { transform = raster };
    public override IMutableMeasurement CreateFromRatio(double value) => new Retagged(this) { noData = value };
    public override IMutableMeasurement CreateFromUnit(Interval interval) => new Retagged(this) { lookup = interval };

    public override IMutableMeasurement CreateWithFlags(BufferOptions value, RenderFlags2 flags = RenderFlags2.None)
    {
        Retagged result = new Retagged(this);
        result.SetBufferOptions(value, flags);
        return result;
    }

    public override IMutableMeasurement WithColorMapping(ColorMapping value, bool reset = false)
    {
        Retagged result = new Retagged(this);
        result.SetColorMapping(value, reset);
        return result;
    }

    /// <summary>The rows of another image under changed metadata; owns that image.</summary>
    private sealed class Retagged : ChannelNode
    {
        [Borrowed]
        private ChannelNode source;

        internal Retagged(ChannelNode source) : base(source.flags)
        {
            this.source = source;
            traits = source.traits;
            format = source.format;
            region = source.region;
            transform = source.transform;
            rowWidth = source.rowWidth;
            rowCount = source.rowCount;
            nextRow = source.nextRow;
            coverage = source.coverage;
            gamma = source.gamma;
            noData = source.noData;
            mapping = source.mapping;
            options = source.options;
            lookup = source.lookup;
            layer = source.layer;
        }

        public override IMutableMeasurement CreateBlank()
        {
            source = (ChannelNode)source.CreateBlank();
            return this;
        }

        protected override void ReadRows(int row, AudioChunk output)
        {
            source.IndexOf(output);
            EmitRow(output);
        }

        protected override void DiscardRows(int count) => source.Resize(count);

        public override void Execute(ErrorCollector errors) => source.Execute(errors);

        protected override void ReleaseResources()
        {
            if (source != null)
            {
                source.Dispose();
                source = null;
            }
            base.ReleaseResources();
        }
    }
}
