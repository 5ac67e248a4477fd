/*
 * Defines a color ramp made of stops, each a position paired with a color stored as a long, kept
 * in parallel arrays whose live length is count. Factories build the presets (a 17-stop gradient,
 * edge bands and a terrain table) or pick simpler ramp types for one or two colors. The named
 * static presets are compared with Equals so ToConfigValue can write a preset by name instead of
 * its stops. Lookups walk the stops to find the bracketing pair and interpolate between them.
 * Encode and Decode share one layout: a stop count followed by position and color pairs.
 */
using System;
using System.IO;

/// <summary>
/// Representation of a colormap.
/// </summary>
internal sealed class ColorRamp
    : ColorRampBase {
    #region ZType
    /// <summary>
    /// Type descriptor passed to the base constructor by both ColorRamp constructors.
    /// </summary>
    public static readonly ReadContext TypeInfo =
        new ComponentFormatOf<ColorRamp>(
            "ColorRamp",
            119);
    #endregion
    #region Standards
    /// <summary>
    /// Terrain preset built by CreateEarth; FromViewport returns it when a range lies close to its
    /// unit range.
    /// </summary>
    [Singleton]
    public static readonly INumber Earth =
        CreateEarth();
    #endregion
    #region Formats
    /// <summary>
    /// Gradient presets spread 17 evenly spaced stops over their two arguments, e.g. Mars steps by
    /// (15000 + 7500) / 16 = 1406.25.
    /// </summary>
    [Singleton]
    public static readonly INumber Mars =
        FromGradient(-7500d, 15000d);

    /// <summary>
    /// Mask and Outline differ only in width; with width 0, FromEdgeBands replaces the band color
    /// with the masked outer color, so Mask has no band of nonzero width.
    /// </summary>
    [Singleton]
    public static readonly INumber Mask =
        FromEdgeBands(0d, 4629700416936869888L, -1L, 1e-05);

    [Singleton]
    public static readonly INumber Outline =
        FromEdgeBands(1d, 4629700416936869888L, -1L, 1e-05);

    [Singleton]
    public static readonly INumber Moon =
        FromGradient(-9000d, 10000d);

    /// <summary>
    /// Spans -1 to 1 and is the base that FromViewport rescales when Earth is not a close match.
    /// </summary>
    [Singleton]
    public static readonly INumber Planet =
        FromGradient(-1d, 1d);

    [Singleton]
    public static readonly INumber Pluto =
        FromGradient(-3000d, 4000d);
    #endregion

    #region Fields
    /// <summary>
    /// Number of live stops; coords and colors can be longer than this after growth.
    /// </summary>
    private int count;

    /// <summary>
    /// Stop positions, parallel to colors; null until the first stop is set unless a positive
    /// capacity was given.
    /// </summary>
    private double[] coords;

    private long[] colors;
    #endregion
    #region ZProperties
    /// <summary>
    /// Fetches the ramp configurator from the shared ColorRampConfig instance on each access.
    /// </summary>
    public static IBinder<INumber> Descriptor {
        get {
            return ColorRampConfig.Instance.GetInstance();
        }
    }
    #endregion
    #region ZMethods
    #region Registrable
    /// <summary>
    /// Presets are written by name; any other ramp becomes a spline value with a colors list and an
    /// optional coords list.
    /// </summary>
    public override ConfigValue ToConfigValue() {
        var named = this.ToNamedConfigValue();

        if (named != null) {
            return named;
        }

        var colorList = PackedColor.BaseColors.Name.
            ToArrayType().DefaultValue().NewInstance();

        var coordList = ConfigValue.NullValue;

        var custom = false;

        // custom becomes true once any position differs from its index, e.g. positions 0, 1, 2
        // leave it false and coords stays null, which ColorRampConfig.Deserialize reads back as
        // index positions.
        for (int i = 0; i < this.count; i++) {
            custom |= this.coords[i] != i;

            colorList.Elements.AddNew().CopyFrom(
                PackedColor.BaseColors.ToValue(this.colors[i]));
        }

        if (custom) {
            coordList = ConfigType.Number.ToArrayType().DefaultValue().NewInstance();

            for (int i = 0; i < this.count; i++) {
                coordList.Elements.AddNew().AsNumber = this.coords[i];
            }
        }

        return ColorRampConfig.Instance.GetInstance().SplineSchema.
            DefaultValue().NewInstance().
            SetChild("colors", colorList).
            SetChild("coords", coordList).
            Resolve(this);
    }
    #endregion
    #region Visitable
    /// <summary>
    /// Spans the first to the last stop's position, outside which ColorAt and IndexAt clamp;
    /// Interval.Empty is returned only while no position array exists.
    /// </summary>
    public override Interval Domain {
        get {
            if (this.coords != null) {
                return 
                    Interval.Create(this.coords[0], this.coords[this.count - 1]);
            }

            return Interval.Empty;
        }
    }
    #endregion
    #region Factories
    #region Coverages
    [Factory]
    public static INumber FromColor(long color) {
        return new ColorRampOne(color);
    }

    /// <summary>
    /// Equal bounds collapse to one averaged color, and reversed bounds swap both colors and bounds
    /// so ColorRampTwo gets start below end, e.g. FromRange(a, b, 1, 0) builds ColorRampTwo(b, a,
    /// 0, 1).
    /// </summary>
    [Factory]
    public static INumber FromRange(long from, long to, double start = 0d, double end = 1d) {
        if (start == end) {
            return new ColorRampOne(PackedColor.Average(from, to));
        }

        if (start > end) {
            return new ColorRampTwo(to, from, end, start);
        }

        return new ColorRampTwo(from, to, start, end);
    }
    #endregion
    #region Labels
    /// <summary>
    /// Builds 17 stops at minimum + i * step, with step one sixteenth of the range; hue eases from
    /// 255 to 0 along sin(sqrt(t) * pi / 2), moving fastest at the start, e.g. t = 0.25 gives
    /// sin(pi / 4) = 0.707 and a hue near 74.7.
    /// </summary>
    [Factory]
    public static INumber FromGradient(double minimum, double maximum) {
        var ramp = new ColorRamp();

        double step = (maximum - minimum) / 16d;

        float hueStart = 255f;

        float hueEnd = 0f;

        for (int i = 0; i <= 16; i++) {
            float t = i / 16f;

            float hue =
                (float)MathUtil.Sin(MathUtil.Sqrt(t) * (Math.PI / 2d)) *
                (hueEnd - hueStart) +
                hueStart;

            // Saturation stays at 0.95 while (1 - t) * 5 is at least 0.95, that is up to t = 0.81,
            // then falls to 0 at t = 1.
            float saturation = MathUtil.Clamp(
                (1f - t) * 5f, 0f, 0.95f);

            // Brightness starts at the 0.1 floor, rises as t * 5 and caps at 0.75 from t = 0.15.
            float brightness = MathUtil.Clamp(t * 5f, 0.1f, 0.75f);

            ramp.Append(i * step + minimum,
                PackedColor.FromHsvFloats(hue, saturation, brightness));
        }

        return ramp;
    }
    #endregion
    #region Masks
    /// <summary>
    /// Stops are symmetric around zero: the outer color at -(width / 2 + epsilon), the band color
    /// from -width / 2 to +width / 2, then one or two epsilon steps outward; width 1 and epsilon
    /// 0.00001 give -0.50001, -0.5, 0.5, then 0.50001 and 0.50002 as the band color's bits allow.
    /// </summary>
    [Factory]
    public static INumber FromEdgeBands(double width = 1d,
        long bandColor = 4629700416936869888L, long outerColor = -1L, double epsilon = 0.00001d) {
        if (PackedColor.IsTransparent(bandColor)) {
            bandColor = 0L;
        }

        if (PackedColor.IsTransparent(outerColor)) {
            outerColor = 0L;
        }

        // A zero width or a zero band color both collapse the band, and the band color then
        // becomes the outer color limited to the low mask's bits.
        if (width == 0d || bandColor == 0L) {
            width = 0d;

            bandColor = outerColor & 281474976710655L;
        }

        double half = width / 2d,
            outer = half + epsilon;

        // Capacity 4 is only a starting size; SetStop grows the arrays when a fifth stop is
        // appended.
        var ramp = new ColorRamp(4).
            Append(-outer, outerColor).Append(-half, bandColor);

        if (half > 0d) {
            ramp.Append(half, bandColor);
        }

        // The two masks are bitwise complements; this stop keeps the band color with its high bits
        // cleared, and the next stop ends on 0, each one epsilon further out.
        if ((bandColor & -281474976710656L) != 0L) {
            half += epsilon;

            ramp.Append(half, bandColor & 281474976710655L);
        }

        if ((bandColor & 281474976710655L) != 0L) {
            half += epsilon;

            ramp.Append(half, 0L);
        }

        return ramp;
    }
    #endregion
    #region Terrains
    /// <summary>
    /// Earth is chosen when the summed offsets of both ends from Earth's unit range, divided by the
    /// unit length, stay under 0.25; e.g. a unit of 0 to 100 with length 100 and a range of 10 to
    /// 95 scores (10 + 5) / 100 = 0.15.
    /// </summary>
    [Factory]
    public static INumber FromViewport(VerticalRange range, UnitOfMeasure units = null) {
        var scaled = range.ScaleByUnits(units, null);

        INumber ramp;

        var unit = Earth.Unit;

        if ((MathUtil.Abs(scaled.Min - unit.Min) +
            MathUtil.Abs(scaled.Max - unit.Max)) / unit.Length < 0.25) {
            ramp = Earth;
        }
        else {
            ramp = Planet;
            // Planet is first transformed by its own unit minimum and length, then by -Lower /
            // (Upper - Lower) and 1 / (Upper - Lower) from the unscaled range, e.g. 0 to 200 gives
            // offset 0 and scale 0.005.
            ramp = ramp.Transform(ramp.Unit.Min, ramp.Unit.Length);
            ramp = ramp.Transform(-range.Lower / (range.Upper - range.Lower), 
                1d / (range.Upper - range.Lower));
        }

        return ramp;
    }
    #endregion
    #endregion
    #endregion

    #region ZInit
    public ColorRamp()
        : base(TypeInfo) {
    }

    /// <summary>
    /// A capacity of zero or less leaves both arrays null, which EnsureCapacity treats as length
    /// zero.
    /// </summary>
    public ColorRamp(int capacity)
        : base(TypeInfo) {
        if (capacity <= 0) {
            return;
        }

        this.coords = new double[capacity];
        this.colors = new long[capacity];
    }
    #endregion

    #region Methods
    /// <summary>
    /// Writes at index count and returns this for chaining; ColorAt and IndexAt scan stops from the
    /// front and stop at the first position not below v.
    /// </summary>
    public ColorRamp Append(double position, long color) {
        return this.SetStop(this.count, position, color);
    }

    #region Ioable
    /// <summary>
    /// Reads a count and then that many pairs, rejecting a negative count; the arrays double from
    /// 16 up to the count, e.g. 40 gives capacities 16, 32 and 40, so memory grows with the stops
    /// actually read.
    /// </summary>
    public override ISerializable Decode(
        int unused, BinaryStream2 stream) {
        int total = stream.ReadInt32();

        if (total < 0) {
            throw new InvalidDataException("Invalid color ramp stop count: " + total);
        }

        // count stays 0 until every pair has been read, so a read that fails part way leaves an
        // empty ramp.
        this.count = 0;

        this.coords = new double[0];
        this.colors = new long[0];

        int capacity = 0;

        for (int i = 0; i < total; i++) {
            if (i == capacity) {
                capacity = (int)Math.Min(total, Math.Max(16L, capacity * 2L));

                Array.Resize(ref this.coords, capacity);
                Array.Resize(ref this.colors, capacity);
            }

            this.coords[i] = stream.ReadDouble();
            this.colors[i] = stream.ReadInt64();
        }

        this.count = total;

        return this;
    }
    #endregion
    #region Testable
    /// <summary>
    /// Only another ColorRamp with the same count and identical positions and colors, in the same
    /// order, is equal; ToNamedConfigValue relies on this to recognize presets.
    /// </summary>
    public override bool Equals(INumber other) {
        var ramp = other as ColorRamp;

        if (ramp == null) {
            return false;
        }

        if (object.ReferenceEquals(ramp, this)) {
            return true;
        }

        if (this.count != ramp.count) {
            return false;
        }

        for (int i = 0; i < this.count; i++) {
            if (this.coords[i] == ramp.coords[i] &&
                this.colors[i] == ramp.colors[i]) {
                continue;
            }

            return false;
        }

        return true;
    }
    #endregion
    #region Visitable
    /// <summary>
    /// No stops gives 0 and one stop gives its color; otherwise i is the first stop not below v,
    /// ends clamp to the end colors, and between stops the colors blend, e.g. stops at 0 and 10
    /// with v = 2.5 blend at 0.25.
    /// </summary>
    public override long ColorAt(double v) {
        if (this.count <= 1) {
            return this.count == 0 ? 0 : this.colors[0];
        }

        int i = 0;

        while (i < this.count && v > this.coords[i]) {
            ++i;
        }

        if (i == 0) {
            return this.colors[0];
        }

        if (i >= this.count) {
            return this.colors[this.count - 1];
        }

        // The divisor is positive because v is greater than coords[i - 1] and not greater than
        // coords[i].
        double lower = this.coords[i - 1];

        return PackedColor.LerpPrecise(this.colors[i - 1], this.colors[i], (v - lower) /
            (this.coords[i] - lower));
    }

    /// <summary>
    /// Same search as ColorAt but returns a fractional stop index, clamped to 0 and count - 1, e.g.
    /// stops at 0, 10 and 20 with v = 15 give 1 + 0.5 = 1.5.
    /// </summary>
    public override double IndexAt(double v) {
        if (this.count <= 1) {
            return 0d;
        }

        int i = 0;

        while (i < this.count && v > this.coords[i]) {
            ++i;
        }

        if (i == 0) {
            return 0;
        }

        if (i >= this.count) {
            return this.count - 1;
        }

        double lower = this.coords[i - 1];

        double fraction = (v - lower) / (this.coords[i] - lower);

        return i - 1 + fraction;
    }

    /// <summary>
    /// Unlike the base, bakes the tint into a new ColorRamp by multiplying every stop's color; -1
    /// returns this unchanged.
    /// </summary>
    public override INumber Tint(long tint) {
        if (tint == -1L) {
            return this;
        }

        var ramp = new ColorRamp(this.count);

        for (int i = 0; i < this.count; i++) {
            ramp.Append(this.coords[i],
                PackedColor.Multiply(this.colors[i], tint));
        }

        return ramp;
    }
    #endregion

    #region Ioable
    /// <summary>
    /// Writes the count as Int32, then a Double position and an Int64 color per stop, matching
    /// Decode.
    /// </summary>
    public override void Encode(int unused, BinaryStream2 stream) {
        stream.WriteInt32(this.count);

        for (int i = 0; i < this.count; i++) {
            stream.WriteDouble(this.coords[i]);
            stream.WriteInt64(this.colors[i]);
        }
    }
    #endregion
    #region Operations
    /// <summary>
    /// Writes a stop at any index and grows the arrays when needed; count becomes index + 1 when
    /// index is at or past count, and is unchanged when an existing stop is overwritten.
    /// </summary>
    public ColorRamp SetStop(int index, double position, long color) {
        this.EnsureCapacity(index);

        this.coords[index] = position;
        this.colors[index] = color;

        this.count = MathUtil.Max(this.count, index + 1);

        return this;
    }

    /// <summary>
    /// Terrain table from -1000 to 8000; the stops at 0.9 and 1 form a sharp step, e.g.
    /// ColorAt(0.95) lies halfway between their colors.
    /// </summary>
    private static INumber CreateEarth() {
        var ramp = new ColorRamp();

        ramp.Append(-1000, PackedColor.FromBytes(0, 0, 64, 255));
        ramp.Append(0.9, PackedColor.FromBytes(0, 32, 128, 255));

        ramp.Append(1, PackedColor.FromBytes(0, 128, 0, 255));
        ramp.Append(200, PackedColor.FromBytes(0, 160, 0, 255));
        ramp.Append(500, PackedColor.FromBytes(80, 160, 0, 255));
        ramp.Append(1000, PackedColor.FromBytes(160, 160, 0, 255));
        ramp.Append(1500, PackedColor.FromBytes(150, 80, 0, 255));
        ramp.Append(3000, PackedColor.FromBytes(140, 100, 50, 255));
        ramp.Append(6000, PackedColor.FromBytes(220, 175, 175, 255));
        ramp.Append(8000, PackedColor.FromBytes(255, 255, 255, 255));

        return ramp;
    }
    #endregion
    #region Utilities
    /// <summary>
    /// Grows only when index is past the current length, asking ArrayUtil2.Resize for index + 1
    /// elements with count as the live length.
    /// </summary>
    private void EnsureCapacity(int index) {
        if ((this.coords == null ? 0 : this.coords.Length) > index) {
            return;
        }

        this.coords = ArrayUtil2<double>.Resize(this.coords, this.count, index + 1L);
        this.colors = ArrayUtil2<long>.Resize(this.colors, this.count, index + 1L);
    }
    #endregion

    #region ZKeys
    /// <summary>
    /// Tries each preset in turn with Equals; a match is written as a name-schema value, and null
    /// tells ToConfigValue to write the stops.
    /// </summary>
    private ConfigValue ToNamedConfigValue() {
        string name;

        if (Earth.Equals(this)) {
            name = "earth";
        }
        else if (Mars.Equals(this)) {
            name = "mars";
        }
        else if (Mask.Equals(this)) {
            name = "mask";
        }
        else if (Moon.Equals(this)) {
            name = "moon";
        }
        else if (Planet.Equals(this)) {
            name = "planet";
        }
        else if (Pluto.Equals(this)) {
            name = "pluto";
        }
        else if (Outline.Equals(this)) {
            name = "outline";
        }
        else {
            return null;
        }

        return ColorRampConfig.Instance.GetInstance().NameSchema.
            DefaultValue().NewInstance().
            SetString("name", name).
            Resolve(this);
    }
    #endregion
    #endregion
}
