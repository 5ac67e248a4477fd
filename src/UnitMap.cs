/// <summary>Maps a range of values linearly onto the unit interval</summary>
[Tag]
[Flag]
[Inline]
internal struct UnitMap : System.IEquatable<UnitMap>
{
    /// <summary>
    /// Maps values v to v * Scale + Offset and clamps the result into [0, 1].
    /// </summary>
    public static readonly IDeserializer<UnitMap> Serializer = new UnitMapSerializer();

    /// <summary>
    /// Impossible has zero slope and sends every value to 1.
    /// </summary>
    public static readonly UnitMap Impossible = new UnitMap(0.0, 1.0);
    /// <summary>
    /// Everything has zero slope and sends every value to 0.
    /// </summary>
    public static readonly UnitMap Everything = new UnitMap(0.0, 0.0);
    /// <summary>
    /// Identity leaves values in [0, 1] unchanged.
    /// </summary>
    public static readonly UnitMap Identity = new UnitMap(1.0, 0.0);

    internal readonly double Offset;
    internal readonly double Scale;

    /// <summary>Gets value indicating whether the mapping has a non-zero slope</summary>
    public bool HasSlope => this.Scale != 0.0;

    /// <summary>Creates a new mapping</summary>
    /// <param name="a">One boundary value</param>
    /// <param name="b">The other boundary value</param>
    [Factory]
    public static UnitMap Between(double a, double b)
    {
        // Equal or non-finite bounds cannot form a slope; two negative infinities give Impossible,
        // any other case gives Everything.
        if (a == b ||
        !MathUtil.IsFinite(a) ||
        !MathUtil.IsFinite(b))
        {
            if (a < 0.0 && b < 0.0)
            {
                return Impossible;
            }

            return Everything;
        }

        // a maps to 0 and b to 1, so Between(2, 6) has Scale 0.25 and Offset -0.5; a greater than
        // b gives a falling map.
        var c = b - a;
        return new UnitMap(1.0 / c, -a / c);
    }

    /// <summary>Converts a content point to the corresponding anchor-point</summary>
    /// <param name="value">The content point</param>
    [HotPath]
    public double Apply(double value)
    {
        // Results are always clamped to [0, 1], even for values far outside the range.
        return MathUtil.Clamp(value * this.Scale + this.Offset, 0.0, 1.0);
    }

    /// <summary>Converts an anchor point to the corresponding content-point</summary>
    /// <param name="value">The anchor point</param>
    [HotPath]
    public double Invert(double value)
    {
        // Not clamped; a zero Scale divides by zero and yields infinity or NaN.
        return (value - this.Offset) / this.Scale;
    }

    /// <summary>Indicates whether another mapping is equal to this one</summary>
    /// <param name="other">The other mapping</param>
    public bool Equals(UnitMap other)
    {
        // Exact floating-point comparison, so separately computed but equal maps may still differ.
        return this.Scale == other.Scale && this.Offset == other.Offset;
    }

    /// <summary>
    /// Reverses the direction, so values that mapped to 0 now map to 1.
    /// </summary>
    [HotPath]
    public UnitMap Flip()
    {
        return new UnitMap(-this.Scale, 1.0 - this.Offset);
    }

    /// <summary>Indicates whether this instance maps everything to the given constant value</summary>
    /// <param name="value">The constant value</param>
    [HotPath]
    public bool IsConstantAt(double value)
    {
        return this.Scale == 0.0 && this.Offset == value;
    }

    /// <summary>Converts this instance to single precision values</summary>
    [HotPath]
    public Vector2f ToSingles()
    {
        // Scale is packed first and Offset second, the same order the serializer writes.
        return new Vector2f((float)this.Scale, (float)this.Offset);
    }

    /// <summary>Returns string representation of this instance</summary>
    [HotPath]
    public override string ToString()
    {
        // The two constant maps have no finite bounds to print, so they get fixed text.
        if (this.Equals(Impossible))
        {
            return "(:1)";
        }

        if (this.Equals(Everything))
        {
            return "(0:)";
        }

        // Prints the values that map to 0 and to 1, using the unclamped inverse.
        return TextBuilder
        .CreateEncoder("(0:#|#:1)")
        .Format(this.Invert(0.0), NumberStyle.Default)
        .FormatLast(this.Invert(1.0), NumberStyle.Default);
    }

    /// <summary>Combines two mappings so they are compatible</summary>
    /// <param name="other">The other mapping</param>
    [HotPath]
    public UnitMap Combine(UnitMap other)
    {
        // Impossible absorbs the other map, and Everything leaves it unchanged.
        if (this.Equals(Impossible) || other.Equals(Impossible))
        {
            return Impossible;
        }

        if (this.Equals(Everything))
        {
            return other;
        }

        if (other.Equals(Everything))
        {
            return this;
        }

        // Maps of opposite direction cannot share a range, so they combine to Impossible.
        if (MathUtil.Sign(this.Scale) != MathUtil.Sign(other.Scale))
        {
            return Impossible;
        }

        // For rising maps the result keeps the overlap of both ranges; with ranges [0, 10] and [5,
        // 20] that is [5, 10].
        if (this.Scale > 0.0)
        {
            return Between(
            MathUtil.Max(this.Invert(0.0), other.Invert(0.0)),
            MathUtil.Min(this.Invert(1.0), other.Invert(1.0)));
        }

        // For falling maps the bounds are picked the other way round, so that the overlap is kept
        // in that direction too.
        return Between(
        MathUtil.Min(this.Invert(0.0), other.Invert(0.0)),
        MathUtil.Max(this.Invert(1.0), other.Invert(1.0)));
    }

    /// <summary>
    /// The first argument is Scale, the second Offset.
    /// </summary>
    internal UnitMap(double scale, double offset)
    {
        this.Scale = scale;
        this.Offset = offset;
    }
}

internal sealed class UnitMapSerializer : SerializerBase<UnitMap>
{
    /// <summary>
    /// Reads Scale then Offset, matching the order in Write.
    /// </summary>
    public override UnitMap Read(BinaryStream2 stream)
    {
        var scale = stream.ReadDouble();
        var offset = stream.ReadDouble();
        return new UnitMap(scale, offset);
    }

    public override void Write(BinaryStream2 stream, UnitMap value)
    {
        stream.WriteDouble(value.Scale);
        stream.WriteDouble(value.Offset);
    }

    public UnitMapSerializer()
    {
    }
}
