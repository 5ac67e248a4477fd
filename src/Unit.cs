/// <summary>
/// Models a measurement unit as a display symbol, one character for the numerator quantity, one for
/// the denominator quantity, and a factor relative to the base unit of that quantity. Conversion
/// multiplies by the source factor and divides by the target factor. Divide builds a derived unit
/// by cancelling matching quantity characters, with '1' standing for no quantity and '?' marking
/// the unknown unit.
/// </summary>
[TestHook]
[Flag]
[Inline]
internal struct Unit
{
    public static readonly Unit Bit = new Unit("b", 'b', '1', 1.0);

    public static readonly Unit Hertz = new Unit("Hz", '1', 's', 1.0);

    public static readonly Unit Kilobit = new Unit("Kb", 'b', '1', 1024.0);

    public static readonly Unit Log10 = new Unit("log10", 'L', '1', 1.0);

    public static readonly Unit Megabit = new Unit("Mb", 'b', '1', 1048576.0);

    public static readonly Unit Microsecond = new Unit("µs", 's', '1', 1E-06);

    public static readonly Unit Millisecond = new Unit("ms", 's', '1', 0.001);

    public static readonly Unit Nanosecond = new Unit("ns", 's', '1', 1E-09);

    public static readonly Unit Percent = new Unit("%", '1', '1', 0.01);

    public static readonly Unit Second = new Unit("s", 's', '1', 1.0);

    public static readonly Unit Unitless = new Unit("1", '1', '1', 1.0);

    public static readonly Unit Unknown;

    private readonly char denominator;

    private readonly char numerator;

    private readonly string symbol;

    /// <summary>
    /// Multiplier to the base unit: 0.001 for Millisecond, 1048576 for Megabit.
    /// </summary>
    internal readonly double factor;

    public bool IsDimensionless
    {
        get
        {
            if (numerator == '1' && denominator == '1')
            {
                // Percent is '1' over '1' too, but its factor of 0.01 keeps it from counting as
                // dimensionless.
                return MathUtil.ApproximatelyEquals(factor, 1.0);
            }

            return false;
        }
    }

    public bool IsUnknown
    {
        get
        {
            if (numerator != '?')
            {
                return denominator == '?';
            }

            return true;
        }
    }

    static Unit()
    {
        Unknown = new Unit("?", '?', '?', 1.0);
    }

    public Unit(string symbol, char numerator, char denominator, double scale)
    {
        // A null symbol throws here.
        this.symbol = symbol.Trim();
        this.numerator = numerator;
        this.denominator = denominator;
        factor = scale;
    }

    public bool IsCompatibleWith(Unit other)
    {
        // Only numerator characters are compared: Hertz and Unitless both have '1' and count as
        // compatible.
        return other.numerator == numerator;
    }

    [HotPath]
    public double ConvertTo(double value, Unit target)
    {
        if (!IsCompatibleWith(target))
        {
            return MathUtil.NaN;
        }

        // Example: 250 Millisecond to Second is 250 * 0.001 / 1 = 0.25; an incompatible target
        // gives NaN.
        return value * factor / target.factor;
    }

    [HotPath]
    public Unit Divide(Unit other)
    {
        var top = numerator;
        var bottom = denominator;
        var otherBottom = other.denominator;
        var otherTop = other.numerator;
        // Each step cancels a quantity found on both sides of a fraction by replacing both
        // characters with '1'.
        if (top == bottom)
        {
            bottom = '1';
            top = '1';
        }

        if (top == otherTop)
        {
            otherTop = '1';
            top = '1';
        }

        if (otherBottom == bottom)
        {
            bottom = '1';
            otherBottom = '1';
        }

        if (otherBottom == otherTop)
        {
            otherTop = '1';
            otherBottom = '1';
        }

        // A quantity left in both this numerator and the divisor's denominator, or in both this
        // denominator and the divisor's numerator, cannot fit in one character pair, so Unknown is
        // returned.
        if ((top != '1' && otherBottom != '1') || (bottom != '1' && otherTop != '1'))
        {
            return Unknown;
        }

        // Millisecond / Second: the 's' numerators cancel, as do the '1' denominators, giving a
        // unitless result with factor 0.001.
        if (top == '1' && bottom == '1' && otherBottom == '1' && otherTop == '1')
        {
            return new Unit("1", '1', '1', factor / other.factor);
        }

        // Kilobit / Second: only the '1' denominators cancel, so the result is "Kb/s" with 'b'
        // over 's' and factor 1024.
        return new Unit(TextBuilder.ConcatThree(symbol, "/", other.symbol), (top == '1') ? otherBottom : top, (bottom == '1') ? otherTop : bottom, factor / other.factor);
    }

    public override string ToString()
    {
        return symbol;
    }
}
