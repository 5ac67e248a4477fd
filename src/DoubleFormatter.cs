using System;

internal static class DoubleFormatter
{
    /// <summary>
    /// Parses a number string of radix 10, and returns the value of the string as an approximate <see cref="T:System.Double"/>.
    /// </summary>
    /// <param name="text">The string to parse.</param>
    /// <param name="start">Specifies the index at which to start the parsing.</param>
    /// <param name="end">Specifies the index at which parsing should end.</param>
    /// <returns><b>NaN</b> if the number was invalid; otherwise, the value of the string.</returns>
    public static double ParseDouble(string text, int start = 0, int end = -1)
    {
        // A negative end, the default -1, means the text is parsed up to its last character.
        if (end < 0)
        {
            end = text.Length;
        }

        int n = start;
        // An empty range has no digits and gives NaN.
        if (n >= end)
        {
            return MathUtil.NaN;
        }

        // Read a sign
        bool useNegativeSign;
        // At most one leading sign is read; only the magnitude is accumulated, and the sign is
        // applied to the final double.
        switch (text[n])
        {
            case '-':
                ++n;
                useNegativeSign = true;
                break;

            case '+':
                ++n;
                useNegativeSign = false;
                break;

            default:
                useNegativeSign = false;
                break;
        }

        // Read an integer value
        long integerProduct = 0;
        // exponent holds the explicit e-part, and decimalExponent holds the shifts caused by
        // fraction digits and dropped integer digits; the result is integerProduct times ten to
        // the power of their sum.
        int exponent = 0;
        int decimalExponent = 0;
        while (n < end)
        {
            char c = text[n++];
            switch (c)
            {
                case char digit when digit >= '0' && digit <= '9':
                    {
                        int digitValue = digit - '0';
                        // A digit is taken only if integerProduct times 10 plus the digit still
                        // fits in a long. Otherwise the digit is dropped but decimalExponent is
                        // incremented, so the magnitude stays right and the dropped digit counts
                        // as zero.
                        if (integerProduct <= long.MaxValue / 10 - digitValue)
                        {
                            integerProduct *= 10;
                            integerProduct += digitValue;
                        }
                        else
                        {
                            ++decimalExponent;
                        }
                    }
                    break;

                // The whole run of fraction digits is read here, and each stored digit lowers
                // decimalExponent by one. Fraction digits that no longer fit are skipped without
                // touching the exponent, because they lie below the precision being kept.
                case '.':
                    while (n < end)
                    {
                        c = text[n];
                        if (c < '0' || c > '9')
                        {
                            break;
                        }

                        ++n;
                        int digitValue = c - '0';
                        if (integerProduct <= long.MaxValue / 10 - digitValue)
                        {
                            integerProduct *= 10;
                            integerProduct += digitValue;
                            --decimalExponent;
                        }
                    }

                    break;

                case 'E':
                case 'e':
                    {
                        // An e with nothing after it is rejected.
                        if (n >= end)
                        {
                            return MathUtil.NaN;
                        }

                        // Read an integer value for the exponent
                        bool useNegativeExponent = false;
                        switch (text[n])
                        {
                            case '-':
                                ++n;
                                useNegativeExponent = true;
                                break;

                            case '+':
                                ++n;
                                break;

                            default:
                                break;
                        }

                        // Every remaining character must be a digit, so the exponent part has to
                        // end the text.
                        while (n < end)
                        {
                            // Any character after the exponent digits that is not a digit makes
                            // the result NaN.
                            c = text[n++];
                            if (c < '0' || c > '9')
                            {
                                return MathUtil.NaN;
                            }

                            int digitValue = c - '0';
                            // Once another digit would overflow an int, later exponent digits are
                            // skipped instead of being added.
                            if (exponent <= int.MaxValue / 10 - digitValue)
                            {
                                exponent *= 10;
                                exponent += digitValue;
                            }
                        }

                        if (useNegativeExponent)
                        {
                            exponent = -exponent;
                        }
                    }

                    break;

                // Any character that is not a sign, digit, point or e makes the whole string
                // invalid.
                default:
                    return MathUtil.NaN;
            }
        }

        if (n != end)
        {
            return MathUtil.NaN;
        }

        // For example, "-12.5e1" gives integerProduct 125, decimalExponent -1 and exponent 1, so
        // Pow10Scale(125, 0) yields 125 and the sign makes it -125.
        double result = ToDouble(Pow10Scale(integerProduct, exponent + decimalExponent));
        return useNegativeSign ? -result : result;
    }


    /// <summary>
    /// Appends the shortest string representation of a value that still reproduces it to the specified destination buffer.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="destination">The destination buffer.</param>
    /// <param name="maxDigitCount">The maximum number of significant decimal digits to keep.</param>
    /// <param name="singlePrecision">If <b>true</b>, specifies that the argument is considered to be single-precision.</param>
    public static void FormatDouble(double value, CharArrayBuilder destination, int maxDigitCount = 17, bool singlePrecision = false)
    {
        // The value is narrowed first so that it and every candidate below are compared at single
        // precision.
        if (singlePrecision)
        {
            value = (float)value;
        }

        // Decompose into a significand and exponent
        Pair<long, int> decomposed = Decompose(value);

        // Check for infinites and NaNs.
        if (decomposed.First == -1L)
        {
            // Decompose marks infinity with significand -1 and NaN with -2; a finite value never
            // produces a negative significand, so these markers cannot clash.
            destination.Append(value < 0d ? "-inf" : "+inf");
            return;
        }

        if (decomposed.First == -2L)
        {
            destination.Append("nan");
            return;
        }

        // Treat the value as an unsigned value
        bool negative = value < 0d;
        // Decompose ignores the sign bit, so only the sign needs to be remembered here.
        value = MathUtil.Abs(value);

        // Convert into a decimal significand and exponent
        decomposed = Normalize(decomposed.First, decomposed.Second);
        // Normalize gives a decimal pair whose value is significand times ten to the power of
        // decimalExponent.
        int decimalExponent = decomposed.Second;
        long significand = decomposed.First;

        // Round to the fewest digits that still reproduce the value, within the requested precision
        int digitCount = MathUtil.DecimalDigitCount(significand);
        // Digits beyond maxDigitCount are rounded away without any round-trip test.
        int digitsToDrop = MathUtil.Max(0, digitCount - maxDigitCount);
        long lastTried = significand;
        long rounded = significand;
        long best = rounded;
        long multiplier = 1L;
        // Each pass rounds the full significand to the next power of ten (10, 100, ...). While
        // digitsToDrop is positive, the rounding is accepted outright. After that, a rounding is
        // kept only if it converts back to exactly value. The loop continues past rejected
        // candidates, so best ends as the coarsest rounding that was accepted.
        do
        {
            multiplier *= 10L;
            // Stopping once the multiplier reaches the significand keeps the value from being
            // rounded to zero or to a single higher power of ten.
            if (multiplier >= significand)
            {
                break;
            }

            rounded = RoundToMultiple(significand, multiplier);
            if (digitsToDrop == 0)
            {
                // A repeat of the last rounding needs no second conversion test.
                if (rounded == lastTried)
                {
                    continue;
                }

                lastTried = rounded;
                double candidate = ToDouble(Pow10Scale(rounded, decimalExponent));
                if (singlePrecision)
                {
                    candidate = (float)candidate;
                }

                if (value != candidate)
                {
                    continue;
                }
            }
            else
            {
                digitsToDrop--;
            }

            best = rounded;
        }
        while (multiplier <= long.MaxValue / 10);

        // If no rounding was accepted, best still holds the full significand from Normalize.
        significand = best;

        // Zero is skipped, because zero modulo ten is always zero and the stripping loop would
        // never end.
        if (significand > 0)
        {
            // Strip trailing zeroes
            if (significand % 1000000000L == 0)
            {
                // Removing 10^9, 10^5 and 10^2 in bulk before single tens cuts down the divisions;
                // for example, 1200000 with exponent -6 becomes 12 with exponent -1.
                significand /= 1000000000L;
                decimalExponent += 9;
            }

            if (significand % 100000L == 0)
            {
                significand /= 100000L;
                decimalExponent += 5;
            }

            if (significand % 100L == 0)
            {
                significand /= 100L;
                decimalExponent += 2;
            }

            while (significand % 10 == 0)
            {
                significand /= 10;
                decimalExponent += 1;
            }
        }

        // Determine the value of the trailing exponent.
        int curTrailingZeroCount = MathUtil.DecimalDigitCount(significand) - 1;
        // The variable named curTrailingZeroCount is the digit count minus one, so decimalExponent
        // plus it is the power of ten of the leading digit.
        int decimalExponentCurrentDigitCount = MathUtil.DecimalDigitCount(decimalExponent + curTrailingZeroCount);
        int actualDigitCount = decimalExponent >= 0
            ? decimalExponent
            : MathUtil.Max(1, 1 - decimalExponent - curTrailingZeroCount);
        int exponentOrFractionDigitCount = 3 + decimalExponentCurrentDigitCount;
        // When this flag is set, the number is written positionally with no exponent; when it is
        // clear, the else branch writes digits followed by E and an exponent. The positional form
        // is used when the leading digit's power lies within -4 to 8, or when actualDigitCount is
        // under 3 plus the exponent's length. So 0.001 stays positional, while 1e20 (power 20)
        // becomes "1E+20".
        bool useExponentNotation =
            actualDigitCount < exponentOrFractionDigitCount |
            (decimalExponent >= 0 && !(curTrailingZeroCount + decimalExponent > 8)) |
            (decimalExponent < 0 && !(curTrailingZeroCount + decimalExponent < -4));

        // Convert the part to a string.
        if (useExponentNotation)
        {
            if (negative)
            {
                destination.Append('-', 1);
            }

            // All digits lie below the units place: "0.", then the zeros in between, then the
            // digits; significand 1 with exponent -3 gives "0." plus two zeros plus "1", which is
            // "0.001".
            if (decimalExponent < -curTrailingZeroCount)
            {
                destination.Append('0', 1);
                destination.Append('.', 1);
                destination.Append('0', -curTrailingZeroCount - 1 - decimalExponent);
                destination.Append(significand, NumberStyle.Default);
            }
            else if (decimalExponent >= 0)
            {
                // A whole number is written as its digits followed by decimalExponent zeros, so 12
                // with exponent 3 gives "12000".
                destination.Append(significand, NumberStyle.Default);
                destination.Append('0', decimalExponent);
            }
            else
            {
                // The integer part is split off with a power of ten; for significand 12 and
                // exponent -1 this gives "1", then the remainder 2 after the point, so "1.2".
                long reciprocal = MathUtil.Pow10(-decimalExponent);
                long nextCharDigits = significand / reciprocal;
                significand -= nextCharDigits * reciprocal;
                destination.Append(nextCharDigits, NumberStyle.Default);

                // With no fractional remainder, no decimal point is written.
                if (significand == 0)
                {
                    return;
                }

                destination.Append('.', 1);
                // One digit is written per pass, including zeros inside the fraction, until the
                // remainder reaches zero or the last place has been written.
                do
                {
                    reciprocal /= 10;
                    nextCharDigits = significand / reciprocal;
                    significand -= nextCharDigits * reciprocal;
                    destination.Append(nextCharDigits, NumberStyle.Default);
                }
                while (significand > 0 && reciprocal >= 10);
            }
        }
        else
        {
            if (negative)
            {
                destination.Append('-', 1);
            }

            // In exponent form, the exponent becomes the power of the leading digit, and the
            // remaining digits follow a single leading digit.
            decimalExponent += curTrailingZeroCount;
            long reciprocal = MathUtil.Pow10(curTrailingZeroCount);
            long char0Digits = significand / reciprocal;
            significand -= char0Digits * reciprocal;
            destination.Append(char0Digits, NumberStyle.Default);

            // A point is written only when digits remain after the leading one.
            if (significand > 0 && reciprocal > 1)
            {
                destination.Append('.', 1);
                while (significand > 0 && reciprocal > 1)
                {
                    reciprocal /= 10;
                    long nextCharDigits = (int)(significand / reciprocal);
                    significand -= nextCharDigits * reciprocal;
                    destination.Append(nextCharDigits, NumberStyle.Default);
                }
            }

            destination.Append('E', 1);
            // A plus sign is written by hand for a non-negative exponent; a negative exponent
            // already carries its minus sign.
            if (decimalExponent >= 0)
            {
                destination.Append('+', 1);
            }

            destination.Append(decimalExponent, NumberStyle.Default);
        }
    }


    /// <summary>
    /// Rounds a value to the nearest multiple of another value, with ties going to an even multiple.
    /// Returns <see cref="F:System.Int64.MaxValue"/> if the result overflows.
    /// </summary>
    private static long RoundToMultiple(long value, long multiple)
    {
        // The remainder is doubled and compared with the multiple to decide rounding, with an
        // exact half going to the even quotient. For example, with multiple 10, 25 becomes 20 and
        // 35 becomes 40. If the scaled result overflows and turns negative, long.MaxValue is
        // returned.
        long doubleProductMod = value % multiple << 1;
        long isOdd = value / multiple;
        if (doubleProductMod > multiple || (doubleProductMod == multiple && (isOdd & 1) != 0))
        {
            isOdd++;
        }

        isOdd *= multiple;

        return isOdd >= 0 ? isOdd : long.MaxValue;
    }


    /// <summary>
    /// Shifts `integer` by `shcnt`, taking care to round according to round-to-even rules.
    /// </summary>
    private static long ShiftRound(long integer, int shcnt)
    {
        // A positive count shifts right and rounds to nearest, with ties to even: 11 shifted by 2
        // gives 3 (from 2.75), and 10 shifted by 2 gives 2 (a tie between 2 and 3). A count of
        // zero or less shifts left, which is exact.
        if (shcnt > 0)
        {
            long lower = integer;
            integer >>= shcnt;
            lower -= integer << shcnt;
            long half = 1L << (shcnt - 1);

            if (lower > half || (lower == half && (integer & 1) != 0))
            {
                integer++;
            }
        }
        else
        {
            integer <<= -shcnt;
        }

        return integer;
    }


    /// <summary>
    /// Converts a decimal significand and exponent into a binary significand and exponent.
    /// </summary>
    /// <param name="significand">The decimal significand.</param>
    /// <param name="decimalExponent">The power of ten applied to the significand.</param>
    internal static Pair<long, int> Pow10Scale(long significand, int decimalExponent)
    {
        // Zero maps straight to (0, 0), which BuildDouble turns into 0.
        if (significand == 0)
        {
            return Pair<long, int>.Create(0L, 0);
        }

        // Convert to binary float
        int exp = decimalExponent;
        // Since 10^n equals 2^n times 5^n, the binary exponent starts at decimalExponent. The code
        // keeps value equal to f times 2^exp times 5^normalizedExp, and loops until the power of
        // five is gone.
        int normalizedExp = decimalExponent;
        long f = significand;
        // To use up positive powers of five, f is multiplied by 5 while it fits; otherwise f is
        // halved and exp raised. The bit shifted out goes into curProductTail, a fraction counted
        // in units of 2^-60, and carries out of that 60-bit tail are added back into f.
        if (normalizedExp > 0)
        {
            long curProductTail = 0;
            while (normalizedExp > 0)
            {
                if (f <= long.MaxValue / 5)
                {
                    f *= 5;
                    curProductTail *= 5;
                    normalizedExp--;

                    // Scale down to prevent troubles
                    f += curProductTail >> 60;
                    curProductTail &= 0xfffffffffffffff;
                }
                else
                {
                    curProductTail += (f & 1) << 60;
                    curProductTail >>= 1;
                    f >>= 1;
                    exp++;
                }
            }

            // Remaining tail bits are shifted back into f while it has room, which keeps more
            // precision for BuildDouble.
            while (curProductTail > 0 && f <= long.MaxValue / 2)
            {
                f <<= 1;
                curProductTail <<= 1;
                exp--;

                // Scale down
                f += curProductTail >> 60;
                curProductTail &= 0xfffffffffffffff;
            }

            // Whatever is left in the tail rounds f up when it is at least half a unit of f. For
            // example, 3 with exponent 1 just becomes (15, 1), which is 30, with an empty tail.
            if ((curProductTail << 1) >= 0x1000000000000000)
            {
                f++;
            }
        }
        else if (normalizedExp < 0)
        {
            // Strip common trailing powers of 5
            while (f % 5 == 0)
            {
                // Dividing out factors of five exactly first keeps short inputs exact; 5 with
                // exponent -1 becomes (1, -1), which is 0.5.
                f /= 5;
                normalizedExp++;
                if (normalizedExp == 0)
                {
                    break;
                }
            }

            // Before each division by five, f is doubled as far as it fits, so the quotient keeps
            // as many bits as possible. The remainder of f divided by 5 is carried in fraction,
            // scaled by the fixed constant, and doubling moves its whole part back into f.
            long fraction = 0;
            while (normalizedExp < 0)
            {
                while (f <= long.MaxValue / 2)
                {
                    f <<= 1;
                    fraction <<= 1;
                    exp--;

                    // Scale down
                    f += fraction / 1490116119384765625L;
                    fraction %= 1490116119384765625L;
                }

                fraction += (f % 5) * 1490116119384765625L;
                fraction /= 5;
                f /= 5;
                normalizedExp++;
            }

            // After the last division, leftover fraction bits are shifted into f while it has
            // room.
            while (fraction > 0 && f <= long.MaxValue / 2)
            {
                f <<= 1;
                fraction <<= 1;
                exp--;

                // Scale down
                f += fraction / 1490116119384765625L;
                fraction %= 1490116119384765625L;
            }
        }

        // The pair is not normalized to 53 bits; BuildDouble does that and rounds.
        return Pair<long, int>.Create(f, exp);
    }


    /// <summary>
    /// Converts a binary significand and exponent into a decimal significand and exponent.
    /// </summary>
    /// <param name="significand">The binary significand.</param>
    /// <param name="binaryExponent">The power of two applied to the significand.</param>
    internal static Pair<long, int> Normalize(long significand, int binaryExponent)
    {
        // Zero maps straight to (0, 0).
        if (significand == 0)
        {
            return Pair<long, int>.Create(0L, 0);
        }

        // Converts to decimal float
        int exp = 0;
        // The code keeps value equal to f times 10^exp times 2^(binaryExponent - exp), where exp
        // is the decimal exponent being built; the loops end when the remaining power of two
        // reaches zero.
        long f = significand;
        if (exp < binaryExponent)
        {
            // Strip common trailing powers of 5
            while (f % 5 == 0)
            {
                // An exact division by five together with exp++ turns one factor of two into a
                // factor of ten with no loss, because f times 2 equals f/5 times 10.
                f /= 5;
                exp++;
                if (exp == binaryExponent)
                {
                    break;
                }
            }

            long curProductTail = 0;
            while (exp < binaryExponent)
            {
                // Doubling f uses up a factor of two directly; when f is too large to double, it
                // is divided by 5 instead, with the remainder kept in the tail scaled by the fixed
                // constant. For example, (3, 1) becomes (6, 0).
                if (f <= long.MaxValue / 2)
                {
                    f <<= 1;
                    curProductTail <<= 1;
                    binaryExponent--;

                    f += curProductTail / 1490116119384765625L;
                    curProductTail %= 1490116119384765625L;
                }
                else
                {
                    curProductTail += (f % 5) * 1490116119384765625L;
                    curProductTail /= 5;
                    f /= 5;
                    exp++;
                }
            }

            // Leftover tail is turned into extra decimal digits while multiplying f by 10 still
            // fits.
            while (curProductTail > 0 && f <= long.MaxValue / 10)
            {
                f *= 10;
                curProductTail *= 10;
                exp--;

                f += curProductTail / 1490116119384765625L;
                curProductTail %= 1490116119384765625L;
            }
        }
        else if (exp > binaryExponent)
        {
            // For a negative binary exponent, factors of two are first removed exactly by shifting
            // f right.
            while ((f & 1) == 0)
            {
                f >>= 1;
                binaryExponent++;
                if (exp == binaryExponent)
                {
                    break;
                }
            }

            long curProductTail = 0;
            while (exp > binaryExponent)
            {
                // Multiplying by 5 with exp-- turns a factor of one half into a tenth, because f/2
                // equals 5f/10. When f is full, it is halved into a 60-bit tail instead. For
                // example, (1, -1) becomes (5, -1), which is 0.5.
                if (f <= long.MaxValue / 5)
                {
                    f *= 5;
                    curProductTail *= 5;
                    exp--;
                    f += curProductTail >> 60;
                    curProductTail &= 0xfffffffffffffff;
                }
                else
                {
                    curProductTail += (f & 1) << 60;
                    curProductTail >>= 1;
                    f >>= 1;
                    binaryExponent++;
                }
            }

            // As above, leftover tail is turned into more decimal digits while they fit.
            while (curProductTail > 0 && f <= long.MaxValue / 10)
            {
                f *= 10;
                curProductTail *= 10;
                exp--;
                f += curProductTail >> 60;
                curProductTail &= 0xfffffffffffffff;
            }
        }

        return Pair<long, int>.Create(f, exp);
    }


    /// <summary>
    /// Converts a <see cref="T:System.Double"/> to a <see cref="T:System.Int64"/> significand and base-2 exponent.
    /// </summary>
    /// <param name="value">The <see cref="T:System.Double"/> to decompose.</param>
    /// <returns>A pair of the significand and exponent, respectively.</returns>
    internal static Pair<long, int> Decompose(double value)
    {
        // The 11-bit exponent field and the low 52 significand bits are extracted; the sign bit is
        // never read, so the result describes the magnitude.
        long bits = PlatformInfo.DoubleToBits(value);
        int exponent = (int)((bits >> 52) & 0x7FFL);
        long significand = bits & 0xFFFFFFFFFFFFFL;

        switch (exponent)
        {
            // Denormalized or zero
            case 0:
                // Both zeros give (0, 0). A subnormal has no implicit leading bit and uses the
                // fixed scale of the smallest normal exponent.
                if (significand == 0)
                {
                    // Zero
                    return Pair<long, int>.Create(0L, 0);
                }

                // Denormalized
                exponent = -1022;
                break;

            // Infinity or NaN
            case 0x7FF:
                // Significand -2 marks NaN and -1 marks infinity.
                return significand != 0
                    ? Pair<long, int>.Create(-2L, 0)
                    : Pair<long, int>.Create(-1L, 0);

            // Normalized
            default:
                // A normal number gets its implicit leading bit, and the exponent bias is removed.
                significand |= 0x10000000000000L;
                exponent -= 1023;
                break;
        }

        // Treat the significand as an integer.
        exponent -= 52;

        // Strip trailing zero bits from the significand.
        while ((significand & 0x1) == 0L)
        {
            // Shifting out trailing zero bits leaves an odd significand. The loop ends because the
            // significand is nonzero here. For example, 1.0 gives (1, 0), 0.5 gives (1, -1) and
            // 3.0 gives (3, 0).
            significand >>= 1;
            exponent += 1;
        }

        return Pair<long, int>.Create(significand, exponent);
    }


    /// <summary>
    /// Unpacks a pair produced by Pow10Scale into the significand and exponent arguments of
    /// BuildDouble.
    /// </summary>
    internal static double ToDouble(Pair<long, int> value) => BuildDouble(value.First, value.Second);

    /// <summary>
    /// Builds a <see cref="T:System.Double"/> from a binary significand and base-2 exponent.
    /// </summary>
    internal static double BuildDouble(long significand, int exponent)
    {
        // A zero significand gives positive zero whatever the exponent.
        if (significand == 0)
        {
            return 0d;
        }

        // Normalize the significand to 53 bits
        int shift = MathUtil.HighestBitIndex(significand);
        // The shift moves the highest set bit to bit 52. A positive shift drops low bits with
        // rounding, a negative shift widens the value, and the exponent is adjusted by the same
        // amount.
        shift -= 52;
        exponent += shift;

        // Below the normal range, the shift is increased so the exponent lands on the subnormal
        // scale, and the rounded significand is used as the bit pattern with a zero exponent
        // field.
        if (exponent <= -1075)
        {
            // Denormalized result
            shift -= exponent + 1074;
            return PlatformInfo.BitsToDouble(ShiftRound(significand, shift));
        }

        significand = ShiftRound(significand, shift);
        // Rounding can carry the significand past 53 bits; halving it and raising the exponent
        // brings it back.
        if (significand > 9007199254740991L)
        {
            significand >>= 1;
            exponent++;
        }

        // The biased exponent is exponent plus 1075, which is the usual bias of 1023 plus 52
        // because the significand is an integer. Anything above 2046 cannot be stored and becomes
        // infinity.
        if (exponent + 1075L > 2046L)
        {
            return double.PositiveInfinity;
        }

        // The mask removes the implicit leading bit before the biased exponent is placed above the
        // 52 stored bits.
        return PlatformInfo.BitsToDouble((significand & 4503599627370495L) | ((exponent + 1075L) << 52));
    }
}

/// <summary>
/// ChangeNotifier counts each listener by how many times it was added, so adding it twice needs two
/// removals. Notify delivers through Composite, a cached snapshot that is set to null whenever a
/// listener key is added or removed. All changes to the count maps happen between ThreadLock.Enter
/// and Exit.
/// </summary>
[ApiId("5B820D9D-3154-4ACA-BD39-0DC5E523D79F")]
internal class ChangeNotifier : DisposableBase, INotifySource, Disposable, IDisposableResource, IObserver
{
    #region Fields

    /// <summary>
    /// Each map is created lazily and set back to null when its last key is removed, so a null map
    /// means there are no listeners of that kind.
    /// </summary>
    internal ConfigHashMap<Callback2, int> HandlerCounts;
    internal CountSet<IObserver, int> ObserverCounts;
    /// <summary>
    /// Composite is null whenever it is stale; Notify rebuilds it before delivering.
    /// </summary>
    internal IObserver Composite;

    /// <summary>
    /// Changed keeps one adapter per delegate here, so the remove accessor can find the exact
    /// observer that was registered.
    /// </summary>
    private ConfigHashMap<System.EventHandler, HandlerAdapter> handlerAdapters;

    #endregion
    #region Properties

    /// <summary>
    /// Returns whether there's at least one listener.
    /// </summary>
    public bool HasObservers
    {
        // HasObservers goes through the virtual HasAnyObservers, so listeners held by subclasses
        // are counted too.
        get
        {
            ThreadLock.Enter();
            try
            {
                return HasAnyObservers();
            }
            finally
            {
                ThreadLock.Exit();
            }
        }
    }

    #endregion
    #region Events

    /// <summary>
    /// Defines an event that is fired when a change notification is sent.
    /// </summary>
    public event System.EventHandler Changed
    {
        add
        {
            ThreadLock.Enter();
            try
            {
                // Subscribing the same delegate again replaces its adapter and removes the old
                // one, so through Changed a delegate is registered at most once and a single
                // remove is enough to drop it.
                HandlerAdapter aggregateInner = new HandlerAdapter(this, value);
                if (handlerAdapters == null)
                    handlerAdapters = new ConfigHashMap<System.EventHandler, HandlerAdapter>(12);

                HandlerAdapter oldAggregateInner = handlerAdapters.SetValue(value, aggregateInner);
                if (oldAggregateInner != null)
                    RemoveObserver(oldAggregateInner);

                AddObserver(aggregateInner);
            }
            finally
            {
                ThreadLock.Exit();
            }
        }

        remove
        {
            ThreadLock.Enter();
            try
            {
                if (handlerAdapters == null)
                    return;

                // The adapter map is discarded once it is empty, matching the null-when-empty rule
                // of the count maps.
                HandlerAdapter aggregateInner = handlerAdapters.Remove(value, null);
                if (handlerAdapters.Count == 0)
                    handlerAdapters = null;

                if (aggregateInner != null)
                    RemoveObserver(aggregateInner);
            }
            finally
            {
                ThreadLock.Exit();
            }
        }
    }

    #endregion
    #region Constructors

    public ChangeNotifier() : base(false)
    {
    }

    #endregion
    #region Event Dispatchers

    /// <summary>
    /// Adapts a plain EventHandler to IObserver, so Changed subscribers go through the same counted
    /// observer path as other listeners.
    /// </summary>
    private sealed class HandlerAdapter : IObserver
    {
        #region Fields

        private readonly global::System.EventHandler handler;
        private readonly INotifySource source;

        #endregion
        #region Methods

        /// <summary>
        /// Fires the wrapped event.
        /// </summary>
        public void Notify(object value)
        {
            // The notifier is passed as the sender and is also wrapped with the value in the
            // ChangedArgs.
            handler(source, new ChangedArgs(source, value));
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes the consumer.
        /// </summary>
        internal HandlerAdapter(INotifySource source, global::System.EventHandler handler)
        {
            this.source = source;
            this.handler = handler;
        }

        #endregion
    }

    #endregion
    #region Methods

    /// <summary>
    /// Adds a change handler.
    /// </summary>
    public void AddHandler(Callback2 handler)
    {
        ThreadLock.Enter();
        try
        {
            if (HandlerCounts == null)
                HandlerCounts = new ConfigHashMap<Callback2, int>(new Equality<Callback2>(Comparers<Callback2>.Default), 12);

            // SetValue's result is treated as the previous count, where zero means the key was
            // new. Only then does the set of listeners change, so the cached Composite is
            // discarded; adding an existing handler again just raises its count.
            if (HandlerCounts.SetValue(handler, HandlerCounts.GetValueOrDefault(handler, 0) + 1) == 0)
                Composite = null;
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    /// <summary>
    /// Adds a change observer.
    /// </summary>
    public void AddObserver(IObserver observer)
    {
        ThreadLock.Enter();
        try
        {
            if (ObserverCounts == null)
                ObserverCounts = new CountSet<IObserver, int>(12);

            // Same counting rule as AddHandler, applied to observers.
            if (ObserverCounts.SetValue(observer, ObserverCounts.GetValueOrDefault(observer, 0) + 1) == 0)
                Composite = null;
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    /// <summary>
    /// Removes all references to the listeners.
    /// </summary>
    [Synchronized]
    public void Clear()
    {
        ThreadLock.Enter();
        try
        {
            // ClearCounts is virtual, so subclasses also empty their own maps before the snapshot
            // is discarded.
            ClearCounts();
            Composite = null;
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    /// <summary>
    /// Fires the event.
    /// </summary>
    [Synchronized]
    public void Notify(object value)
    {
        IObserver aggregate;
        // Composite is read first without the lock. If it is null, it is checked again under the
        // lock, because another thread may have built it in the meantime. Delivery then runs
        // outside the lock on that snapshot, so listeners added or removed during a callback do
        // not affect the delivery already under way.
        if ((aggregate = Composite) == null)
        {
            ThreadLock.Enter();
            try
            {
                if (Composite == null)
                    Composite = BuildComposite();

                aggregate = Composite;
            }
            finally
            {
                ThreadLock.Exit();
            }
        }

        aggregate.Notify(value);
    }

    /// <summary>
    /// Removes a change handler.
    /// </summary>
    public void RemoveHandler(Callback2 handler)
    {
        ThreadLock.Enter();
        try
        {
            if (HandlerCounts == null)
                return;

            int refCount;
            // A count that falls below 1 removes the key; this also covers a handler that was
            // never added, since its count minus one is -1. The snapshot is discarded only in that
            // case, because a lower positive count leaves the set of listeners unchanged.
            if ((refCount = HandlerCounts.GetValueOrDefault(handler, 0) - 1) < 1)
            {
                HandlerCounts.Remove(handler, 0);
                if (HandlerCounts.Count == 0)
                    HandlerCounts = null;

                Composite = null;
                return;
            }

            HandlerCounts.SetValue(handler, refCount);
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    /// <summary>
    /// Removes a change observer.
    /// </summary>
    public void RemoveObserver(IObserver observer)
    {
        ThreadLock.Enter();
        try
        {
            if (ObserverCounts == null)
                return;

            int refCount;
            // Same rule as RemoveHandler, applied to observers.
            if ((refCount = ObserverCounts.GetValueOrDefault(observer, 0) - 1) < 1)
            {
                ObserverCounts.Remove(observer, 0);
                if (ObserverCounts.Count == 0)
                    ObserverCounts = null;

                Composite = null;
                return;
            }

            ObserverCounts.SetValue(observer, refCount);
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    /// <summary>
    /// Implements Dispose for IDisposable.
    /// </summary>
    protected override void ReleaseResources()
    {
        // Disposal only drops the references; it does not clear the maps.
        HandlerCounts = null;
        ObserverCounts = null;
        Composite = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Releases all references to change listeners.
    /// </summary>
    protected virtual void ClearCounts()
    {
        // Each map is emptied and then set to null, so later adds start a new map.
        if (HandlerCounts != null)
        {
            HandlerCounts.Clear();
            HandlerCounts = null;
        }

        if (ObserverCounts != null)
        {
            ObserverCounts.Clear();
            ObserverCounts = null;
        }
    }

    /// <summary>
    /// Returns whether there's at least one listener.
    /// </summary>
    protected virtual bool HasAnyObservers()
    {
        return (HandlerCounts != null && HandlerCounts.Count > 0) || (ObserverCounts != null && ObserverCounts.Count > 0);
    }

    /// <summary>
    /// Combines change listeners into one object.
    /// </summary>
    protected virtual IObserver BuildComposite()
    {
        // The current keys are copied into a new composite, which is also stored in Composite so
        // later Notify calls reuse it.
        var handlers = HandlerCounts != null ? HandlerCounts.Keys : null;
        var observers = ObserverCounts != null ? ObserverCounts.Keys : null;
        return Composite = new CompositeObserver(handlers, observers);
    }

    #endregion
}

/// <summary>
/// Adds typed handler and observer maps that follow the same counting and invalidation rules as the
/// base. NotifyTyped goes through Notify, which uses the overridden BuildComposite.
/// </summary>
internal sealed class TypedChangeNotifier<T0> : ChangeNotifier, ITypedNotifier<T0>, INotifySource, Disposable, IDisposableResource, ITypedChangeHandler<T0> where T0 : class
{
    #region Fields

    private ConfigHashMap<TypedCallback<T0>, int> typedHandlerCounts;
    private CountSet<ITypedChangeHandler<T0>, int> typedObserverCounts;

    #endregion
    #region Methods

    /// <summary>
    /// Adds a typed change handler.
    /// </summary>
    public void AddTypedHandler(TypedCallback<T0> handler)
    {
        ThreadLock.Enter();
        try
        {
            if (typedHandlerCounts == null)
                typedHandlerCounts = new ConfigHashMap<TypedCallback<T0>, int>(new Equality<TypedCallback<T0>>(Comparers<TypedCallback<T0>>.Default), 12);

            // Same counting and invalidation rule as AddHandler, applied to typed handlers.
            if (typedHandlerCounts.SetValue(handler, typedHandlerCounts.GetValueOrDefault(handler, 0) + 1) == 0)
                Composite = null;
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    /// <summary>
    /// Adds a typed change observer.
    /// </summary>
    public void AddTypedObserver(ITypedChangeHandler<T0> observer)
    {
        ThreadLock.Enter();
        try
        {
            if (typedObserverCounts == null)
                typedObserverCounts = new CountSet<ITypedChangeHandler<T0>, int>(12);

            // Same counting and invalidation rule as AddObserver, applied to typed observers.
            if (typedObserverCounts.SetValue(observer, typedObserverCounts.GetValueOrDefault(observer, 0) + 1) == 0)
                Composite = null;
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    #endregion
    #region Event Dispatchers

    /// <summary>
    /// Fires the event.
    /// </summary>
    [Synchronized]
    public void NotifyTyped(T0 value)
    {
        // Typed delivery happens in TypedCompositeObserver by checking the value's runtime type,
        // so a plain Notify with a T0 value also reaches typed listeners.
        Notify(value);
    }

    #endregion
    #region Methods

    /// <summary>
    /// Removes a typed change handler.
    /// </summary>
    [Synchronized]
    public void RemoveTypedHandler(TypedCallback<T0> handler)
    {
        ThreadLock.Enter();
        try
        {
            if (typedHandlerCounts == null)
                return;

            int refCount;
            // Same removal rule as RemoveHandler, applied to typed handlers.
            if ((refCount = typedHandlerCounts.GetValueOrDefault(handler, 0) - 1) < 1)
            {
                typedHandlerCounts.Remove(handler, 0);
                if (typedHandlerCounts.Count == 0)
                    typedHandlerCounts = null;

                Composite = null;
                return;
            }

            typedHandlerCounts.SetValue(handler, refCount);
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    /// <summary>
    /// Removes a typed change observer.
    /// </summary>
    public void RemoveTypedObserver(ITypedChangeHandler<T0> observer)
    {
        ThreadLock.Enter();
        try
        {
            if (typedObserverCounts == null)
                return;

            int refCount;
            // Same removal rule as RemoveObserver, applied to typed observers.
            if ((refCount = typedObserverCounts.GetValueOrDefault(observer, 0) - 1) < 1)
            {
                typedObserverCounts.Remove(observer, 0);
                if (typedObserverCounts.Count == 0)
                    typedObserverCounts = null;

                Composite = null;
                return;
            }

            typedObserverCounts.SetValue(observer, refCount);
        }
        finally
        {
            ThreadLock.Exit();
        }
    }

    /// <summary>
    /// Implements Dispose for IDisposable.
    /// </summary>
    protected override void ReleaseResources()
    {
        // The typed maps are dropped here; the base call then drops the untyped maps and
        // Composite.
        typedHandlerCounts = null;
        typedObserverCounts = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Releases all references to change listeners.
    /// </summary>
    protected override void ClearCounts()
    {
        // The base maps are cleared first, then the typed ones.
        base.ClearCounts();
        if (typedHandlerCounts != null)
        {
            typedHandlerCounts.Clear();
            typedHandlerCounts = null;
        }

        if (typedObserverCounts != null)
        {
            typedObserverCounts.Clear();
            typedObserverCounts = null;
        }
    }

    /// <summary>
    /// Returns whether there's at least one listener.
    /// </summary>
    protected override bool HasAnyObservers()
    {
        // Listeners of any of the four kinds count.
        return base.HasAnyObservers()
            || (typedHandlerCounts != null && typedHandlerCounts.Count > 0)
            || (typedObserverCounts != null && typedObserverCounts.Count > 0);
    }

    /// <summary>
    /// Combines change listeners into one object.
    /// </summary>
    protected override IObserver BuildComposite()
    {
        // The snapshot includes the typed maps, so changing them must also set Composite to null,
        // which every typed add and remove does.
        var handlers = HandlerCounts != null ? HandlerCounts.Keys : null;
        var observers = ObserverCounts != null ? ObserverCounts.Keys : null;
        var typedHandlers = typedHandlerCounts != null ? typedHandlerCounts.Keys : null;
        var typedObservers = typedObserverCounts != null ? typedObserverCounts.Keys : null;
        return Composite = new TypedCompositeObserver<T0>(handlers, observers, typedHandlers, typedObservers);
    }

    #endregion
}

/// <summary>
/// Represents a composite change listener that also forwards typed notifications.
/// </summary>
/// <typeparam name="T0">The type of object to consume.</typeparam>
internal sealed class TypedCompositeObserver<T0> : CompositeObserver
    where T0 : class
{
    #region Fields

    private readonly TypedCallback<T0>[] typedHandlerArray;
    private readonly ITypedChangeHandler<T0>[] typedObserverArray;

    #endregion
    #region Methods

    /// <summary>
    /// Fires the event.
    /// </summary>
    public override void Notify(object value)
    {
        // Untyped listeners always run first. Typed listeners run only when the value is a T0, so
        // a null value never reaches them.
        base.Notify(value);
        if (!(value is T0))
            return;

        if (typedHandlerArray != null)
        {
            T0 typedValue = (T0)value;
            // Typed handlers are called unconditionally, while typed observers are filtered with
            // IsActive like untyped ones.
            foreach (TypedCallback<T0> handler in typedHandlerArray)
                handler(typedValue);
        }

        if (typedObserverArray != null)
        {
            T0 typedValue = (T0)value;
            foreach (ITypedChangeHandler<T0> observer in typedObserverArray)
                if (CompositeObserver.IsActive(observer))
                    observer.NotifyTyped(typedValue);
        }
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Creates an <see cref="T:System.Object" /> instance.
    /// </summary>
    internal TypedCompositeObserver(ISequence<Callback2> handlers, ISequence<IObserver> observers, ISequence<TypedCallback<T0>> typedHandlers, ISequence<ITypedChangeHandler<T0>> typedObservers)
        : base(handlers, observers)
    {
        // The keys are copied into arrays, so the snapshot does not change when the maps change
        // later.
        typedHandlerArray = typedHandlers == null ? null : typedHandlers.ToArray();
        typedObserverArray = typedObservers == null ? null : typedObservers.ToArray();
    }

    #endregion
}

/// <summary>
/// Represents a general-purpose change listener consumer.
/// </summary>
internal class CompositeObserver : IObserver
{
    #region Fields

    private readonly Callback2[] handlerArray;
    private readonly IObserver[] observerArray;

    #endregion
    #region Methods

    /// <summary>
    /// Fires the event.
    /// </summary>
    public virtual void Notify(object value)
    {
        // Handlers run first and are not filtered; observers run afterwards and are skipped when
        // IsActive says no.
        if (handlerArray != null)
            foreach (Callback2 handler in handlerArray)
                handler(value);

        if (observerArray == null)
            return;

        foreach (IObserver observer in observerArray)
            if (IsActive(observer))
                observer.Notify(value);
    }

    protected static bool IsActive(object listener)
    {
        // A null listener is skipped, a listener that is not an IDisposableResource always runs,
        // and a disposable one runs only while its State is Active.
        if (listener == null)
        {
            return false;
        }

        IDisposableResource resource;
        if ((resource = listener as IDisposableResource) == null)
        {
            return true;
        }

        return resource.State == DisposeState.Active;
    }

    #endregion
    #region Constructors

    /// <summary>
    /// Creates an <see cref="T:System.Object" /> instance.
    /// </summary>
    internal CompositeObserver(ISequence<Callback2> handlers, ISequence<IObserver> observers)
    {
        // A null sequence leaves its array null, and Notify skips that group.
        handlerArray = handlers == null ? null : handlers.ToArray();
        observerArray = observers == null ? null : observers.ToArray();
    }

    #endregion
}
