/// <summary>
/// Holds color ramps, which map a double position to a packed long color and to an index, and a set
/// of integer channel rescaling helpers. It also holds the arc-length code of a piecewise curve.
/// ColorRampOne and ColorRampTwo are leaf ramps. ColorRampModulate and ColorRampTransform wrap
/// another INumber ramp, and their Modulate and Transform push tints and reparametrisations into
/// the wrapped ramp where they can. Each ramp writes its fields with Encode, reads them back in the
/// same order with Decode, and describes itself as a config value. CurveBase keeps per-point key
/// and tangent arrays that stay null while every entry is zero. It caches segment lengths and total
/// length lazily, and every write through SetValue marks those caches stale.
/// </summary>
internal sealed class ColorRampModulate : ColorRampBase
{
    /// <summary>
    /// Tint multiplied into every color the wrapped ramp returns.
    /// </summary>
    private long color;
    private INumber ramp;
    public override ConfigValue ToConfig()
    {
        // Described as a tint entry holding the wrapped ramp as a configured child and the tint as
        // a color value.
        return ColorRampConfig.Instance.Get().TintSchema.Template().NewInstance().SetConfigured("ramp", (IFactory)ramp).SetChild("color", PackedColor.BaseColors.ToValue(color)).Resolve(this);
    }
    public override Interval Domain
    {
        get
        {
            // Tinting leaves positions untouched, so the wrapped ramp's Unit interval is reported
            // as this ramp's domain.
            return ramp.Unit;
        }
    }
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        // Field order must match Encode: the packed color first, then the wrapped ramp object.
        color = stream.ReadLong();
        ramp = (INumber)stream.ReadObject();
        return this;
    }
    public override bool Equals(INumber other)
    {
        ColorRampModulate modulate;
        if ((modulate = other as ColorRampModulate) == null)
        {
            return false;
        }
        // Equal only to another modulate wrapper with the same tint and an equal wrapped ramp.
        return color == modulate.color && ramp.Equals(modulate.ramp);
    }
    public override long ColorAt(double position)
    {
        // The wrapped ramp picks the color for the position, then the stored tint is multiplied
        // into it.
        return PackedColor.Multiply(ramp.ColorAt(position), color);
    }
    public override double IndexAt(double position)
    {
        return ramp.IndexAt(position);
    }
    public override INumber Modulate(long tint)
    {
        // A tint of -1 is the identity case and returns this instance unchanged.
        if (tint == -1L)
        {
            return this;
        }
        // The stored and new tints are combined first and pushed into the wrapped ramp, so the
        // result is whatever the wrapped ramp's Modulate builds rather than a second wrapper
        // around this one.
        return ramp.Modulate(PackedColor.Multiply(color, tint));
    }
    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteLong(color);
        stream.WriteObject(ramp);
    }
    public override INumber Transform(double offset, double scale = 1d)
    {
        // Zero offset with unit scale changes nothing, so no new ramp is built.
        if (offset == 0d && scale == 1d)
        {
            return this;
        }
        // The reparametrisation goes to the wrapped ramp and the tint is applied again on top, so
        // the tint stays outermost.
        return ramp.Transform(offset, scale).Modulate(color);
    }
    /// <summary>
    /// Parameterless constructor for the Decode path; both fields stay unset until Decode runs.
    /// </summary>
    [Constructor]
    public ColorRampModulate() : base(Descriptor)
    {
    }
    internal ColorRampModulate(INumber ramp, long color) : base(Descriptor)
    {
        this.ramp = ramp;
        this.color = color;
    }
    /// <summary>
    /// Format descriptor handed to the base constructor, pairing this type with its name and
    /// numeric id; every ramp class here has its own.
    /// </summary>
    public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorRampModulate>("ColorRamp_Modulate", 120);
}
/// <summary>
/// Ramp that returns one fixed color at every position.
/// </summary>
internal sealed class ColorRampOne : ColorRampBase
{
    private long color;
    public override ConfigValue ToConfig()
    {
        // Saved as a spline entry whose colors list holds this single color and which has no
        // coordinates.
        ConfigValue colors = PackedColor.BaseColors.Name.ArrayOf().Template().NewInstance();
        colors.Elements.Add().CopyFrom(PackedColor.BaseColors.ToValue(color));
        return ColorRampConfig.Instance.Get().SplineSchema.Template().NewInstance().SetChild("colors", colors).Resolve(this);
    }
    public override Interval Domain
    {
        get
        {
            // Positions have no effect on a constant ramp, so the fixed unit interval is reported.
            return Interval.Unit;
        }
    }
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        color = stream.ReadLong();
        return this;
    }
    public override bool Equals(INumber other)
    {
        ColorRampOne one;
        if ((one = other as ColorRampOne) == null)
        {
            return false;
        }
        return color == one.color;
    }
    public override long ColorAt(double position)
    {
        return color;
    }
    public override double IndexAt(double position)
    {
        // A single color has nothing to index between, so every position reports index 0.
        return 0d;
    }
    public override INumber Modulate(long tint)
    {
        if (tint == -1L)
        {
            return this;
        }
        // A new constant ramp is built with the tint multiplied in; this instance is left
        // unchanged.
        return new ColorRampOne(PackedColor.Multiply(color, tint));
    }
    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteLong(color);
    }
    public override INumber Transform(double offset, double scale = 1d)
    {
        // Shifting or scaling positions cannot change a constant, so this instance is returned for
        // any offset and scale.
        return this;
    }
    [Constructor]
    public ColorRampOne() : base(Descriptor)
    {
    }
    internal ColorRampOne(long color) : base(Descriptor)
    {
        this.color = color;
    }
    public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorRampOne>("ColorRamp_One", 121);
}
/// <summary>
/// Reparametrises a wrapped ramp: a query at position p reads the wrapped ramp at p * scale +
/// offset.
/// </summary>
internal sealed class ColorRampTransform : ColorRampBase
{
    private INumber ramp;
    private double offset;
    private double scale;
    public override ConfigValue ToConfig()
    {
        // Saved as a transform entry with the wrapped ramp as a configured child plus the offset
        // and scale numbers.
        return ColorRampConfig.Instance.Get().TransformSchema.Template().NewInstance().SetConfigured("ramp", (IFactory)ramp).SetNumber("offset", offset).SetNumber("scale", scale).Resolve(this);
    }
    public override Interval Domain
    {
        get
        {
            Interval inner = ramp.Unit;
            // The inverse of the position mapping applied to the wrapped ramp's Unit interval. For
            // example, inner [0, 1] with offset 0.5 and scale 2 gives [-0.25, 0.25], because -0.25
            // * 2 + 0.5 = 0.
            return Interval.FromRange((inner.Min - offset) / scale, (inner.Max - offset) / scale);
        }
    }
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        ramp = (INumber)stream.ReadObject();
        offset = stream.ReadDouble();
        scale = stream.ReadDouble();
        // Reads the fields in the same order Encode writes them, then hands on to base.Decode,
        // whose result is returned.
        return base.Decode(version, stream);
    }
    public override bool Equals(INumber other)
    {
        ColorRampTransform transform;
        if ((transform = other as ColorRampTransform) == null)
        {
            return false;
        }
        // Offsets and scales are compared exactly, so transforms that are equal only up to
        // rounding differ.
        return offset == transform.offset && scale == transform.scale && ramp.Equals(transform.ramp);
    }
    public override long ColorAt(double position)
    {
        // Maps the outer position into the wrapped ramp's coordinates before looking up the color.
        return ramp.ColorAt(position * scale + offset);
    }
    public override double IndexAt(double position)
    {
        return ramp.IndexAt(position * scale + offset);
    }
    public override INumber Modulate(long tint)
    {
        if (tint == -1L)
        {
            return this;
        }
        // The tint goes into the wrapped ramp first and the same offset and scale are applied
        // again to the result, so the reparametrisation stays outermost.
        return ramp.Modulate(tint).Transform(offset, scale);
    }
    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteObject(ramp);
        stream.WriteDouble(offset);
        stream.WriteDouble(scale);
    }
    public override INumber Transform(double offset, double scale = 1d)
    {
        if (offset == 0d && scale == 1d)
        {
            return this;
        }
        // Composes the two mappings into one transform of the wrapped ramp: outer(p) = inner(p *
        // s2 + o2) = ramp(p * s2 * s1 + o2 * s1 + o1). With this offset 1, scale 2 and a new
        // offset 3, scale 4, the result is offset 7, scale 8; p = 1 gives 15 either way.
        return ramp.Transform(this.offset + offset * this.scale, scale * this.scale);
    }
    [Constructor]
    public ColorRampTransform() : base(Descriptor)
    {
    }
    /// <summary>
    /// The argument order is ramp, scale, offset, which is not the order the fields are encoded in.
    /// </summary>
    internal ColorRampTransform(INumber ramp, double scale, double offset) : base(Descriptor)
    {
        this.ramp = ramp;
        this.scale = scale;
        this.offset = offset;
    }
    public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorRampTransform>("ColorRamp_Transform", 122);
}
/// <summary>
/// Two-stop ramp that holds startColor up to start and endColor from end on, and interpolates
/// between them.
/// </summary>
internal sealed class ColorRampTwo : ColorRampBase
{
    private double start;
    private double end;
    /// <summary>
    /// Cached 1 / (end - start). It is not serialized, so the constructor and Decode both compute
    /// it. When start equals end it is infinite, but ColorAt and IndexAt then return an endpoint
    /// for every position before using it.
    /// </summary>
    private double inverseSpan;
    private long startColor;
    private long endColor;
    public override ConfigValue ToConfig()
    {
        ConfigValue colors = PackedColor.BaseColors.Name.ArrayOf().Template().NewInstance();
        colors.Elements.Add().CopyFrom(PackedColor.BaseColors.ToValue(startColor));
        colors.Elements.Add().CopyFrom(PackedColor.BaseColors.ToValue(endColor));
        ConfigValue coords;
        // Coordinates are written only when the stops differ from the default 0 and 1; otherwise
        // the coords child is the config null value.
        if (start != 0d || end != 1d)
        {
            coords = ConfigType.Number.ArrayOf().Template().NewInstance();
            coords.Elements.Add().AsNumber = start;
            coords.Elements.Add().AsNumber = end;
        }
        else
        {
            coords = ConfigValue.NullValue;
        }
        return ColorRampConfig.Instance.Get().SplineSchema.Template().NewInstance().SetChild("colors", colors).SetChild("coords", coords).Resolve(this);
    }
    public override Interval Domain
    {
        get
        {
            return Interval.FromRange(start, end);
        }
    }
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        startColor = stream.ReadLong();
        endColor = stream.ReadLong();
        start = stream.ReadDouble();
        end = stream.ReadDouble();
        // The span factor is derived from the two stops just read, because Encode does not store
        // it.
        inverseSpan = 1d / (end - start);
        return this;
    }
    public override bool Equals(INumber other)
    {
        ColorRampTwo two;
        if ((two = other as ColorRampTwo) == null)
        {
            return false;
        }
        return startColor == two.startColor && endColor == two.endColor && start == two.start && end == two.end;
    }
    public override long ColorAt(double position)
    {
        // Positions at or beyond either stop clamp to that stop's color, without interpolation.
        if (position <= start)
        {
            return startColor;
        }
        if (position >= end)
        {
            return endColor;
        }
        // The fraction along the span drives the interpolation. With start 2, end 6 and position
        // 3, the fraction is (3 - 2) * 0.25 = 0.25.
        return PackedColor.LerpPrecise(startColor, endColor, (position - start) * inverseSpan);
    }
    public override double IndexAt(double position)
    {
        // Returns the same clamped fraction ColorAt interpolates with: 0 at or before start, 1 at
        // or after end, and for start 2, end 6, position 5 the value 0.75.
        if (!(position <= start))
        {
            if (!(position >= end))
            {
                return (position - start) * inverseSpan;
            }
            return 1d;
        }
        return 0d;
    }
    public override INumber Modulate(long tint)
    {
        if (tint == -1L)
        {
            return this;
        }
        // Both stop colors are tinted and a new ramp with the same stops is built.
        return new ColorRampTwo(PackedColor.Multiply(startColor, tint), PackedColor.Multiply(endColor, tint), start, end);
    }
    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteLong(startColor);
        stream.WriteLong(endColor);
        stream.WriteDouble(start);
        stream.WriteDouble(end);
    }
    public override INumber Transform(double offset, double scale = 1d)
    {
        if (offset == 0d && scale == 1d)
        {
            return this;
        }
        // The stops move by the inverse of the position mapping, so the new ramp at p shows what
        // this one shows at p * scale + offset. Stops 0 and 1 with offset 0.5 and scale 2 become
        // -0.25 and 0.25.
        return new ColorRampTwo(startColor, endColor, (start - offset) / scale, (end - offset) / scale);
    }
    [Constructor]
    public ColorRampTwo() : base(Descriptor)
    {
    }
    internal ColorRampTwo(long startColor, long endColor, double start, double end) : base(Descriptor)
    {
        this.startColor = startColor;
        this.endColor = endColor;
        this.start = start;
        this.end = end;
        inverseSpan = 1d / (end - start);
    }
    public static readonly ReadContext Descriptor = new ComponentFormatOf<ColorRampTwo>("ColorRamp_Two", 123);
}
/// <summary>
/// Integer channel rescaling helpers. Each one maps a negative input to -1. Most of them add half
/// the divisor, rounded down, before an integer division, so the result rounds to the nearest
/// value.
/// </summary>
internal static class ChannelScale
{
    [HotPath]
    public static int ScaleTo16(int value)
    {
        // Computed in long arithmetic; input 1 gives (65793 + 128) / 257 = 256 and input 0 gives
        // 0.
        return (int)(value < 0 ? -1L : (value * 65793L + 128L) / 257L);
    }
    [HotPath]
    public static int ScaleTo8Truncated(int value)
    {
        if (value >= 0)
        {
            // Rounds to the nearest multiple of the divisor: 128 gives 0, 129 gives 1 and 65535
            // gives 255.
            return (value + 128) / 257;
        }
        return -1;
    }
    [HotPath]
    public static int ScaleFrom8To16(int value)
    {
        if (value >= 0)
        {
            // The product is taken in long so large inputs do not overflow before the division;
            // input 128 gives 0 and input 129 gives 1.
            return (int)((value * 257L + 32896L) / 65793L);
        }
        return -1;
    }
    [HotPath]
    public static int ScaleFrom16To8(int value)
    {
        if (value >= 0)
        {
            // Rounds to nearest: inputs up to 32896 give 0 and 32897 gives 1.
            return (value + 32896) / 65793;
        }
        return -1;
    }
    [HotPath]
    public static int ScaleTo24(int value)
    {
        if (value >= 0)
        {
            // Input 16384 gives (357908480 + 178956970) / 357913941 = 1.
            return (int)((value * 21845L + 178956970L) / 357913941L);
        }
        return -1;
    }
    [HotPath]
    public static int ScaleTo32(int value)
    {
        if (value >= 0)
        {
            // Input 64 gives (17043520 + 8521760) / 17043521 = 1.
            return (int)((value * 266305L + 8521760L) / 17043521L);
        }
        return -1;
    }
    [HotPath]
    public static int ScaleTo5Bit(int value)
    {
        // Same rounding form as the other helpers, with the product taken in long.
        return (int)(value < 0 ? -1L : (value * 85L + 178956970L) / 357913941L);
    }
    [HotPath]
    public static int Expand8To16(int value)
    {
        if (value >= 0)
        {
            // Plain multiplication with no rounding; 255 gives 65535. This product is computed in
            // int.
            return value * 257;
        }
        return -1;
    }
    [HotPath]
    public static int Expand8To24(int value)
    {
        if (value >= 0)
        {
            // Plain multiplication; 255 gives 16777215.
            return value * 65793;
        }
        return -1;
    }
    [HotPath]
    public static int ScaleTo85(int value)
    {
        // Input 1 gives (357913941 + 42) / 85 = 4210752 after truncation.
        return (int)(value < 0 ? -1L : (value * 357913941L + 42L) / 85L);
    }
}
internal abstract partial class CurveBase : SerializableBase, IVectorLike, System.IEquatable<IVectorLike>, ISerializable, IFactory, ConfigBase
{
    /// <summary>
    /// Number of points added or decoded; every per-point array is indexed from 0 to pointCount -
    /// 1.
    /// </summary>
    protected int pointCount;
    /// <summary>
    /// Index of the newest point, so pointCount - 1, and -1 while the curve is empty. It also sets
    /// how many segments the length cache holds.
    /// </summary>
    protected int lastIndex;
    /// <summary>
    /// Per-point key components. An array stays null while every value written to it is zero, and
    /// readers treat null as all zeros.
    /// </summary>
    protected double[] keyTerms;
    protected double[] keyValues;
    protected double[] keyWeights;
    protected double[] keyBiases;
    protected double[] outWeights;
    /// <summary>
    /// Per-point tangent components, used only when hasTangents is set; they follow the same
    /// null-means-zero rule.
    /// </summary>
    protected double[] inTangents;
    protected double[] outTangents;
    protected double[] inWeights;
    /// <summary>
    /// Fixed by the constructor. It decides which AddPoint family stores data and whether Encode
    /// and Decode include the tangent arrays.
    /// </summary>
    private readonly bool hasTangents;
    /// <summary>
    /// Cached total segment length; a negative value means stale and makes Area recompute it.
    /// </summary>
    private double area;
    /// <summary>
    /// Lazily built cache of per-segment lengths, cleared whenever a point value is written.
    /// </summary>
    private double[] segmentLengths;
    /// <summary>
    /// Counter raised on every SetValue call, and so several times per added point; Reset does not
    /// clear it.
    /// </summary>
    private int revision;
    public abstract Kind Kind
    {
        get;
    }
    public abstract double Evaluate(double position);
    public abstract Point2 EvaluateSegment(double position);
    /// <summary>
    /// Point samples from this method feed all the arc-length and advance measurement below.
    /// </summary>
    public abstract Vector3 SampleBasis(double position);
    public abstract DoubleVector4 EvaluateTangent(double position);
    public static IBinder<IVectorLike> Registry
    {
        get
        {
            return CurveSchemaBuilder.Factory.Get();
        }
    }
    public ConfigValue ToConfig()
    {
        return Registry.ToValue(this);
    }
    public int PointCount
    {
        get
        {
            return pointCount;
        }
    }
    public bool HasTangents
    {
        get
        {
            return hasTangents;
        }
    }
    public double Area
    {
        get
        {
            // Recomputed only when marked stale, by summing the lengths of segments 0 to lastIndex
            // - 1. An empty or single-point curve has no segments and yields 0.
            if (area < 0d)
            {
                area = 0d;
                for (int i = 0; i < lastIndex; i++)
                {
                    area += this.SegmentLength(i);
                }
            }
            return area;
        }
    }
    public Interval Domain
    {
        get
        {
            // Point i sits at parameter i, so a curve with 4 points spans [0, 3]; an empty curve
            // collapses to [0, 0].
            return Interval.FromRange(0d, (double)MathUtil.Max(0, PointCount - 1));
        }
    }
    public int Revision
    {
        get
        {
            return revision;
        }
    }
    /// <summary>
    /// Maps a continuity kind to a concrete curve with no points.
    /// </summary>
    [Factory]
    public static IVectorLike Create(Kind kind = Kind.CatmullRom)
    {
        if (kind == Kind.Linear)
        {
            return new LinearCurve();
        }
        if (kind == Kind.CatmullRom)
        {
            return new CatmullRomCurve();
        }
        if (kind == Kind.UniformBSpline)
        {
            return new UniformBSplineCurve();
        }
        // Any other kind is reported as an unknown item and null is returned.
        TinmanException.ReportUnknownItem("Curve.New", "Continuity", (int)kind);
        return null;
    }
    /// <summary>
    /// Builds a HermiteCurve, unlike Create, whose default kind builds a Catmull-Rom curve.
    /// </summary>
    [Factory]
    public static IVectorLike CreateDefault()
    {
        return new HermiteCurve();
    }
    public IVectorLike AddPoint(double value)
    {
        // A curve that stores tangents routes the plain value through the tangent overload with a
        // zero tangent, so both families grow the same arrays.
        if (hasTangents)
        {
            return AddPointWithTangents(value, 0d);
        }
        long length = pointCount + 1L;
        if (keyValues != null)
        {
            // Only arrays that already exist are grown to pointCount + 1 before the new slot is
            // written; a null array stays null until SetValue has a nonzero value for it.
            keyValues = ArrayUtil2<double>.Resize(keyValues, MathUtil.Min(keyValues.Length, pointCount), length);
        }
        // Adding the values 0, 0 and then 5 leaves keyValues null for the first two points and
        // then allocates [0, 0, 5].
        keyValues = this.SetValue(keyValues, value, pointCount, true);
        // Records the slot just written as the newest index and only then counts the point.
        lastIndex = pointCount++;
        return this;
    }
    public IVectorLike AddPoint(double value, double weight)
    {
        // Same steps as the one-value overload, extended to the weight array.
        if (hasTangents)
        {
            return AddPointWithTangents(value, 0d, weight, 0d);
        }
        long length = pointCount + 1L;
        if (keyValues != null)
        {
            keyValues = ArrayUtil2<double>.Resize(keyValues, MathUtil.Min(keyValues.Length, pointCount), length);
        }
        if (keyWeights != null)
        {
            keyWeights = ArrayUtil2<double>.Resize(keyWeights, MathUtil.Min(keyWeights.Length, pointCount), length);
        }
        keyValues = this.SetValue(keyValues, value, pointCount, true);
        keyWeights = this.SetValue(keyWeights, weight, pointCount, true);
        lastIndex = pointCount++;
        return this;
    }
    public IVectorLike AddPoint(double value, double weight, double bias)
    {
        // Adds the bias array to the same grow-then-write steps.
        if (hasTangents)
        {
            return AddPointWithTangents(value, 0d, weight, 0d, bias, 0d);
        }
        long length = pointCount + 1L;
        if (keyValues != null)
        {
            keyValues = ArrayUtil2<double>.Resize(keyValues, MathUtil.Min(keyValues.Length, pointCount), length);
        }
        if (keyWeights != null)
        {
            keyWeights = ArrayUtil2<double>.Resize(keyWeights, MathUtil.Min(keyWeights.Length, pointCount), length);
        }
        if (keyBiases != null)
        {
            keyBiases = ArrayUtil2<double>.Resize(keyBiases, MathUtil.Min(keyBiases.Length, pointCount), length);
        }
        keyValues = this.SetValue(keyValues, value, pointCount, true);
        keyWeights = this.SetValue(keyWeights, weight, pointCount, true);
        keyBiases = this.SetValue(keyBiases, bias, pointCount, true);
        lastIndex = pointCount++;
        return this;
    }
    public IVectorLike AddPoint(double value, double weight, double bias, double term)
    {
        // The widest plain overload; all four key arrays follow the same grow-then-write steps.
        if (hasTangents)
        {
            return AddPointWithTangents(value, 0d, weight, 0d, bias, 0d, term, 0d);
        }
        long length = pointCount + 1L;
        if (keyValues != null)
        {
            keyValues = ArrayUtil2<double>.Resize(keyValues, MathUtil.Min(keyValues.Length, pointCount), length);
        }
        if (keyWeights != null)
        {
            keyWeights = ArrayUtil2<double>.Resize(keyWeights, MathUtil.Min(keyWeights.Length, pointCount), length);
        }
        if (keyBiases != null)
        {
            keyBiases = ArrayUtil2<double>.Resize(keyBiases, MathUtil.Min(keyBiases.Length, pointCount), length);
        }
        if (keyTerms != null)
        {
            keyTerms = ArrayUtil2<double>.Resize(keyTerms, MathUtil.Min(keyTerms.Length, pointCount), length);
        }
        keyValues = this.SetValue(keyValues, value, pointCount, true);
        keyWeights = this.SetValue(keyWeights, weight, pointCount, true);
        keyBiases = this.SetValue(keyBiases, bias, pointCount, true);
        keyTerms = this.SetValue(keyTerms, term, pointCount, true);
        lastIndex = pointCount++;
        return this;
    }
    public IVectorLike AddPointWithTangents(double value, double valueTangent)
    {
        // Curves without tangents drop the tangent and store only the plain value.
        if (!hasTangents)
        {
            return AddPoint(value);
        }
        long length = pointCount + 1L;
        if (keyValues != null)
        {
            keyValues = ArrayUtil2<double>.Resize(keyValues, MathUtil.Min(keyValues.Length, pointCount), length);
        }
        if (inTangents != null)
        {
            inTangents = ArrayUtil2<double>.Resize(inTangents, MathUtil.Min(inTangents.Length, pointCount), length);
        }
        keyValues = this.SetValue(keyValues, value, pointCount, true);
        // A zero tangent may stay null only while keyValues is also null. Once the key array
        // exists, the tangent array is allocated as well, even for zero.
        inTangents = this.SetValue(inTangents, valueTangent, pointCount, keyValues == null);
        lastIndex = pointCount++;
        return this;
    }
    public IVectorLike AddPointWithTangents(double value, double valueTangent, double weight, double weightTangent)
    {
        if (!hasTangents)
        {
            return AddPoint(value, weight);
        }
        long length = pointCount + 1L;
        if (keyValues != null)
        {
            keyValues = ArrayUtil2<double>.Resize(keyValues, MathUtil.Min(keyValues.Length, pointCount), length);
        }
        if (inTangents != null)
        {
            inTangents = ArrayUtil2<double>.Resize(inTangents, MathUtil.Min(inTangents.Length, pointCount), length);
        }
        if (keyWeights != null)
        {
            keyWeights = ArrayUtil2<double>.Resize(keyWeights, MathUtil.Min(keyWeights.Length, pointCount), length);
        }
        if (outTangents != null)
        {
            outTangents = ArrayUtil2<double>.Resize(outTangents, MathUtil.Min(outTangents.Length, pointCount), length);
        }
        keyValues = this.SetValue(keyValues, value, pointCount, true);
        inTangents = this.SetValue(inTangents, valueTangent, pointCount, keyValues == null);
        keyWeights = this.SetValue(keyWeights, weight, pointCount, true);
        // Each tangent array is paired with a key array, here outTangents with keyWeights, and
        // zero tangents stay unallocated only while that partner is null.
        outTangents = this.SetValue(outTangents, weightTangent, pointCount, keyWeights == null);
        lastIndex = pointCount++;
        return this;
    }
    public IVectorLike AddPointWithTangents(double value, double valueTangent, double weight, double weightTangent, double bias, double biasTangent)
    {
        if (!hasTangents)
        {
            return AddPoint(value, weight, bias);
        }
        long length = pointCount + 1L;
        if (keyValues != null)
        {
            keyValues = ArrayUtil2<double>.Resize(keyValues, MathUtil.Min(keyValues.Length, pointCount), length);
        }
        if (inTangents != null)
        {
            inTangents = ArrayUtil2<double>.Resize(inTangents, MathUtil.Min(inTangents.Length, pointCount), length);
        }
        if (keyWeights != null)
        {
            keyWeights = ArrayUtil2<double>.Resize(keyWeights, MathUtil.Min(keyWeights.Length, pointCount), length);
        }
        if (outTangents != null)
        {
            outTangents = ArrayUtil2<double>.Resize(outTangents, MathUtil.Min(outTangents.Length, pointCount), length);
        }
        if (keyBiases != null)
        {
            keyBiases = ArrayUtil2<double>.Resize(keyBiases, MathUtil.Min(keyBiases.Length, pointCount), length);
        }
        if (inWeights != null)
        {
            inWeights = ArrayUtil2<double>.Resize(inWeights, MathUtil.Min(inWeights.Length, pointCount), length);
        }
        keyValues = this.SetValue(keyValues, value, pointCount, true);
        inTangents = this.SetValue(inTangents, valueTangent, pointCount, keyValues == null);
        keyWeights = this.SetValue(keyWeights, weight, pointCount, true);
        outTangents = this.SetValue(outTangents, weightTangent, pointCount, keyWeights == null);
        keyBiases = this.SetValue(keyBiases, bias, pointCount, true);
        // inWeights is paired with keyBiases under the same allocation rule.
        inWeights = this.SetValue(inWeights, biasTangent, pointCount, keyBiases == null);
        lastIndex = pointCount++;
        return this;
    }
    public IVectorLike AddPointWithTangents(double value, double valueTangent, double weight, double weightTangent, double bias, double biasTangent, double term, double termTangent)
    {
        if (!hasTangents)
        {
            return AddPoint(value, weight, bias, term);
        }
        long length = pointCount + 1L;
        if (keyValues != null)
        {
            keyValues = ArrayUtil2<double>.Resize(keyValues, MathUtil.Min(keyValues.Length, pointCount), length);
        }
        if (inTangents != null)
        {
            inTangents = ArrayUtil2<double>.Resize(inTangents, MathUtil.Min(inTangents.Length, pointCount), length);
        }
        if (keyWeights != null)
        {
            keyWeights = ArrayUtil2<double>.Resize(keyWeights, MathUtil.Min(keyWeights.Length, pointCount), length);
        }
        if (outTangents != null)
        {
            outTangents = ArrayUtil2<double>.Resize(outTangents, MathUtil.Min(outTangents.Length, pointCount), length);
        }
        if (keyBiases != null)
        {
            keyBiases = ArrayUtil2<double>.Resize(keyBiases, MathUtil.Min(keyBiases.Length, pointCount), length);
        }
        if (inWeights != null)
        {
            inWeights = ArrayUtil2<double>.Resize(inWeights, MathUtil.Min(inWeights.Length, pointCount), length);
        }
        if (keyTerms != null)
        {
            keyTerms = ArrayUtil2<double>.Resize(keyTerms, MathUtil.Min(keyTerms.Length, pointCount), length);
        }
        if (outWeights != null)
        {
            outWeights = ArrayUtil2<double>.Resize(outWeights, MathUtil.Min(outWeights.Length, pointCount), length);
        }
        keyValues = this.SetValue(keyValues, value, pointCount, true);
        inTangents = this.SetValue(inTangents, valueTangent, pointCount, keyValues == null);
        keyWeights = this.SetValue(keyWeights, weight, pointCount, true);
        outTangents = this.SetValue(outTangents, weightTangent, pointCount, keyWeights == null);
        keyBiases = this.SetValue(keyBiases, bias, pointCount, true);
        inWeights = this.SetValue(inWeights, biasTangent, pointCount, keyBiases == null);
        keyTerms = this.SetValue(keyTerms, term, pointCount, true);
        // outWeights is paired with keyTerms, the last of the four key and tangent pairs.
        outWeights = this.SetValue(outWeights, termTangent, pointCount, keyTerms == null);
        lastIndex = pointCount++;
        return this;
    }
    /// <summary>
    /// Drops every point and array. Area becomes 0, which matches an empty curve, and the next
    /// SetValue marks it stale again.
    /// </summary>
    public IVectorLike Reset()
    {
        pointCount = 0;
        area = 0d;
        lastIndex = -1;
        keyValues = null;
        keyWeights = null;
        keyBiases = null;
        keyTerms = null;
        inTangents = null;
        outTangents = null;
        inWeights = null;
        outWeights = null;
        return this;
    }
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        pointCount = stream.ReadInt();
        lastIndex = pointCount - 1;
        // Marks the total length stale so Area recomputes it from the decoded points.
        area = -1d;
        // The read order mirrors Encode: the count, the four key arrays, then the four tangent
        // arrays only when this curve has tangents.
        keyValues = stream.ReadDoubleArray();
        keyWeights = stream.ReadDoubleArray();
        keyBiases = stream.ReadDoubleArray();
        keyTerms = stream.ReadDoubleArray();
        if (hasTangents)
        {
            inTangents = stream.ReadDoubleArray();
            outTangents = stream.ReadDoubleArray();
            inWeights = stream.ReadDoubleArray();
            outWeights = stream.ReadDoubleArray();
        }
        return this;
    }
    public virtual bool Equals(IVectorLike other)
    {
        // Accepts any CurveBase. Points are compared one by one through GetKeyTangents, so a null
        // array matches an array of zeros.
        CurveBase curve;
        if ((curve = other as CurveBase) == null)
        {
            return false;
        }
        if (pointCount != curve.pointCount)
        {
            return false;
        }
        for (int i = 0; i < pointCount; i++)
        {
            if (!GetKeyTangents(i, false).Equals(curve.GetKeyTangents(i, false)))
            {
                return false;
            }
            if (!GetKeyTangents(i, true).Equals(curve.GetKeyTangents(i, true)))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Packs one point into a vector. Tangent mode gives in tangent, out tangent, in weight and out
    /// weight; otherwise it gives value, weight, bias and term, with null arrays read as 0.
    /// </summary>
    public DoubleVector4 GetKeyTangents(int index, bool tangents = false)
    {
        if (tangents)
        {
            return new DoubleVector4(inTangents == null ? 0d : inTangents[index], outTangents == null ? 0d : outTangents[index], inWeights == null ? 0d : inWeights[index], outWeights == null ? 0d : outWeights[index]);
        }
        return new DoubleVector4(keyValues == null ? 0d : keyValues[index], keyWeights == null ? 0d : keyWeights[index], keyBiases == null ? 0d : keyBiases[index], keyTerms == null ? 0d : keyTerms[index]);
    }
    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteInt(pointCount);
        // Only the first pointCount entries of each array are written, whatever the array's
        // capacity.
        stream.WriteDoubleArray(keyValues, 0, pointCount);
        stream.WriteDoubleArray(keyWeights, 0, pointCount);
        stream.WriteDoubleArray(keyBiases, 0, pointCount);
        stream.WriteDoubleArray(keyTerms, 0, pointCount);
        if (hasTangents)
        {
            stream.WriteDoubleArray(inTangents, 0, pointCount);
            stream.WriteDoubleArray(outTangents, 0, pointCount);
            stream.WriteDoubleArray(inWeights, 0, pointCount);
            stream.WriteDoubleArray(outWeights, 0, pointCount);
        }
    }
    public double Integrate(double from, double to)
    {
        Interval domain = Domain;
        // Both ends are clamped into the domain, and reversed bounds give the negated length from
        // the swapped call.
        from = domain.Clamp(from);
        to = domain.Clamp(to);
        if (from > to)
        {
            return -Integrate(to, from);
        }
        int first = (int)MathUtil.Floor(from);
        int last = MathUtil.Ceiling(to);
        // Equal floor and ceiling means both ends sit on the same integer parameter, so the length
        // is zero.
        if (first == last)
        {
            return 0d;
        }
        double total = 0d;
        // When both ends are whole parameters, the cached segment lengths are summed directly.
        if (first == from && last == to)
        {
            for (int i = first; i < last; i++)
            {
                total += this.SegmentLength(i);
            }
        }
        else
        {
            Vector3 previous = SampleBasis(first);
            for (int i = first; i < last; i++)
            {
                Vector3 next;
                int end = i + 1;
                next = SampleBasis(end);
                // A segment only partly inside the range is measured by subdividing it; whole
                // segments use the cache. From 0.5 to 2, segment 0 is measured over [0.5, 1] and
                // segment 1 comes from the cache.
                if (from > i || to < end)
                {
                    total += this.ArcLength(8, (double)i, (double)end, previous, next, MathUtil.Max(from, (double)i), MathUtil.Min(to, (double)end));
                }
                else
                {
                    total += this.SegmentLength(i);
                }
                previous = next;
            }
        }
        return total;
    }
    /// <summary>
    /// Returns the parameter reached by moving an arc length of distance from position, forward for
    /// positive values and backward for negative ones. The result is clamped to the domain.
    /// </summary>
    public double Advance(double position, double distance)
    {
        Interval domain = Domain;
        position = domain.Clamp(position);
        if (distance == 0d)
        {
            return position;
        }
        int start = (int)MathUtil.Floor(position);
        int end = MathUtil.Ceiling(position);
        if (start == end)
        {
            // On a whole parameter, the bracket is widened to the neighbouring point in the
            // direction of travel.
            if (distance < 0d)
            {
                start = MathUtil.Max(0, start - 1);
            }
            else
            {
                end = MathUtil.Min(PointCount - 1, end + 1);
            }
            if (start == end)
            {
                // If there is no neighbour, as at either end of the curve or with one point, the
                // position cannot move and is returned.
                return start;
            }
        }
        if (distance < 0d)
        {
            distance = -distance;
            // Exchanges start and end with three XORs, so start is always the side being left and
            // end the side being approached.
            start ^= end;
            end ^= start;
            start ^= end;
        }
        Vector3 from = SampleBasis(start);
        while (true)
        {
            Vector3 to = SampleBasis(end);
            double length;
            Point2 step;
            // Starting exactly on a point with enough distance to cross the whole segment uses the
            // cached length instead of subdividing it.
            if (start == position && distance >= (length = this.SegmentLength(MathUtil.Min(start, end))))
            {
                step = new Point2(end, distance - length);
            }
            else
            {
                step = AdvanceSegment(8, (double)start, (double)end, from, to, position, distance);
            }
            position = step.X;
            distance = step.Y;
            // Zero leftover distance means the target lies inside this segment.
            if (distance == 0d)
            {
                break;
            }
            if (start < end)
            {
                // Moves the bracket one segment further in the direction of travel. Running off
                // either end returns that end of the domain and drops the leftover distance.
                if ((end = end + 1) >= PointCount)
                {
                    return domain.Max;
                }
                start++;
            }
            else
            {
                if ((end = end - 1) < 0)
                {
                    return domain.Min;
                }
                start--;
            }
            from = to;
        }
        return domain.Clamp(position);
    }
    protected CurveBase(ReadContext descriptor, bool tangents) : base(descriptor)
    {
        hasTangents = tangents;
        // An empty curve starts with lastIndex -1, as Reset also sets.
        lastIndex = -1;
    }
    /// <summary>
    /// Largest squared distance between the samples at the thirds of a segment and the matching
    /// points on its straight chord; small values mean the segment is nearly straight.
    /// </summary>
    [HotPath]
    private static double Flatness(Vector3 start, Vector3 end, Vector3 firstThird, Vector3 secondThird)
    {
        Vector3 offset = GeometryUtil.Lerp(start, end, 0.3333333333333333);
        offset = offset.Subtract(firstThird);
        double first = offset.LengthSquared;
        offset = GeometryUtil.Lerp(start, end, 0.6666666666666666);
        offset = offset.Subtract(secondThird);
        return MathUtil.Max(first, offset.LengthSquared);
    }
    private double[] SetValue(double[] values, double value, int index, bool dropZero = true)
    {
        // Every write marks the total length stale, drops the segment cache and raises the
        // revision, even when the value is not stored.
        area = -1d;
        segmentLengths = null;
        revision++;
        double[] result = values;
        if (result == null)
        {
            // A zero written to a missing array with dropZero set leaves it null, since null
            // already reads as zero.
            if (value == 0d & dropZero)
            {
                return null;
            }
            // A new array is only index + 1 long; earlier slots are zero, which matches the null
            // state it replaces.
            result = new double[index + 1];
        }
        result[index] = value;
        return result;
    }
    private double SegmentLength(int index)
    {
        if (pointCount == 0)
        {
            return 0d;
        }
        if (segmentLengths == null)
        {
            // Holds one entry per segment, lastIndex in all, and is built on first use after each
            // invalidation.
            segmentLengths = new double[lastIndex];
        }
        double length;
        // Zero marks an entry not yet computed, so a segment of true zero length is measured again
        // on every call.
        if ((length = segmentLengths[index]) == 0d)
        {
            length = segmentLengths[index] = this.ArcLength(8, (double)index, (double)(index + 1), SampleBasis(index), SampleBasis(index + 1), (double)index, (double)(index + 1));
        }
        return length;
    }
    private double ArcLength(int depth, double start, double end, Vector3 startPoint, Vector3 endPoint, double from, double to)
    {
        // The span is split at its thirds, giving the two interior samples the flatness test
        // needs.
        double firstThird = start * 2d / 3d + end * 1d / 3d;
        double secondThird = start * 1d / 3d + end * 2d / 3d;
        Vector3 firstPoint = SampleBasis(firstThird);
        Vector3 secondPoint = SampleBasis(secondThird);
        // Depth counts down by one per split. At depth 0 flatness counts as zero, so the ratio
        // test passes for any chord of nonzero length.
        double flatness = depth == 0 ? 0d : Flatness(startPoint, endPoint, firstPoint, secondPoint);
        double chord = endPoint.Subtract(startPoint).LengthSquared;
        if (flatness / chord < 1e-11)
        {
            // A flat enough piece is treated as its chord, and the share of [from, to] is taken in
            // proportion: span [0, 1], chord length 2 and [0.5, 1] give 1.
            return (to - from) / (end - start) * MathUtil.Sqrt(chord);
        }
        depth--;
        double total = 0d;
        // Only the thirds that overlap [from, to] are measured, with from moving forward past each
        // third that is done.
        if (from < firstThird)
        {
            total += this.ArcLength(depth, start, firstThird, startPoint, firstPoint, from, MathUtil.Min(firstThird, to));
            if (to <= firstThird)
            {
                return total;
            }
            from = firstThird;
        }
        if (from < secondThird)
        {
            total += this.ArcLength(depth, firstThird, secondThird, firstPoint, secondPoint, from, MathUtil.Min(secondThird, to));
            if (to <= secondThird)
            {
                return total;
            }
            from = secondThird;
        }
        total += this.ArcLength(depth, secondThird, end, secondPoint, endPoint, from, to);
        return total;
    }
    private Point2 AdvanceSegment(int depth, double start, double end, Vector3 startPoint, Vector3 endPoint, double position, double distance)
    {
        // The direction from start to end is compared below with the direction from position to
        // each third, so only thirds still ahead of position are walked.
        double direction = ArrayUtil.Direction(start, end);
        double firstThird = start * 2d / 3d + end * 1d / 3d;
        double secondThird = start * 1d / 3d + end * 2d / 3d;
        Vector3 firstPoint = SampleBasis(firstThird);
        Vector3 secondPoint = SampleBasis(secondThird);
        double flatness = depth == 0 ? 0d : Flatness(startPoint, endPoint, firstPoint, secondPoint);
        double chord = endPoint.Subtract(startPoint).LengthSquared;
        Point2 step;
        if (flatness / chord < 1e-11)
        {
            double length = MathUtil.Sqrt(chord);
            double span = end - start;
            // In a flat piece the chord length remaining ahead of position is in proportion to the
            // parameter left. With chord 4 on [0, 1] at position 0.5, the remaining length is 2: a
            // distance of 1 stops at 0.75 with nothing left, while a distance of 3 returns (1, 1).
            double remaining = length * (end - position) / span;
            if (distance <= remaining)
            {
                return new Point2(position + distance / length * span, 0d);
            }
            return new Point2(end, distance - remaining);
        }
        depth--;
        // The first third is entered only when it still lies ahead of position. A result with zero
        // leftover distance ends the walk, and otherwise the position and distance it returns
        // carry on into the next third.
        if (ArrayUtil.Direction(position, firstThird) == direction)
        {
            step = AdvanceSegment(depth, start, firstThird, startPoint, firstPoint, position, distance);
            if (step.Y == 0d)
            {
                return step;
            }
            position = step.X;
            distance = step.Y;
        }
        if (ArrayUtil.Direction(position, secondThird) == direction)
        {
            step = AdvanceSegment(depth, firstThird, secondThird, firstPoint, secondPoint, position, distance);
            if (step.Y == 0d)
            {
                return step;
            }
            position = step.X;
            distance = step.Y;
        }
        // The last third always runs and returns any leftover distance to Advance for the next
        // segment.
        return AdvanceSegment(depth, secondThird, end, secondPoint, endPoint, position, distance);
    }
}
