/// <summary>
/// Treats a long as a color with four 16-bit channels: alpha in bits 48–63, red in 32–47, green in
/// 16–31 and blue in 0–15. The methods cover per-channel arithmetic, compositing, HSV conversion
/// and packing to and from narrower integer formats. Importers widen each narrow field to 0..0xFFFF
/// and, when convert is true, pass red, green and blue through Color.GammaToLinear. The 8-bit
/// getters and most exporters pass them through Color.LinearToGamma, so stored color channels are
/// handled as linear while alpha is never converted. ToHsv produces a second packed layout (hue
/// from bit 32 up, saturation in 16–31, value in 0–15) that FromHsvPacked, AdjustChannels and
/// ColorDifference consume, and named colors and color operations are exposed as binders held in
/// singleton fields.
/// </summary>
internal static class PackedColor
{
    /// <summary>
    /// Returns the binder held by ColorConverter.Instance rather than one built in this class.
    /// </summary>
    public static IBinder<long> BaseColors
    {
        get
        {
            return ColorConverter.Instance.GetInstance();
        }
    }

    /// <summary>
    /// Reads the name-to-color binder that CreateNamedColors produces, through the
    /// namedColorsInstance singleton.
    /// </summary>
    public static IBinder<long> NamedColors
    {
        get
        {
            return namedColorsInstance.GetInstance();
        }
    }

    /// <summary>
    /// Reads the name-to-operation binder that CreateColorOperations produces, through the
    /// colorOperationsInstance singleton.
    /// </summary>
    public static IBinder<ColorOperation> ColorOperations
    {
        get
        {
            return colorOperationsInstance.GetInstance();
        }
    }

    /// <summary>
    /// Adds each of the four 16-bit channels on its own and clamps every sum at 0xFFFF, so a carry
    /// never spills into the neighbouring channel; for example 0xC000 + 0x8000 = 0x14000 becomes
    /// 0xFFFF. Alpha is summed like the color channels.
    /// </summary>
    [HotPath]
    public static long AddChannels(long first, long second)
    {
        long channel;
        long result;
        if ((result = (((first >> 48) & 0xFFFFL) + ((second >> 48) & 0xFFFFL))) > 0xFFFFL)
        {
            result = 0xFFFFL;
        }
        result = result << 48;
        if ((channel = (((first >> 32) & 0xFFFFL) + ((second >> 32) & 0xFFFFL))) > 0xFFFFL)
        {
            channel = 0xFFFFL;
        }
        result |= channel << 32;
        if ((channel = (((first >> 16) & 0xFFFFL) + ((second >> 16) & 0xFFFFL))) > 0xFFFFL)
        {
            channel = 0xFFFFL;
        }
        result |= channel << 16;
        if ((channel = ((first & 0xFFFFL) + (second & 0xFFFFL))) > 0xFFFFL)
        {
            channel = 0xFFFFL;
        }
        return result | channel;
    }

    /// <summary>
    /// Moves saturation and value in HSV space by shifts given in thousandths. A negative shift k
    /// scales the channel by (1000 + k) / 1000 toward zero, while a positive one moves it the
    /// fraction k / 1000 of the way toward 0xFFFF; the result is rounded and clamped. For example,
    /// value 0x8000 with valueShift 500 gives (32768*500 + 65535*500 + 500) / 1000 = 49152, halfway
    /// to full. Hue is passed back unchanged.
    /// </summary>
    [HotPath]
    public static long AdjustChannels(long color, int valueShift, int saturationShift = 0)
    {
        long hsv = ToHsv(color);
        var saturation = (int)((hsv >> 16) & 0xFFFFL);
        var value = (int)(hsv & 0xFFFFL);
        // Saturation is left alone for greys, whose saturation is 0 and whose hue from ToHsv is
        // just 0, so a positive shift cannot tint a colorless pixel.
        if ((saturationShift != 0) && (saturation > 0))
        {
            // Shifts at or beyond ±1000 jump straight to the extremes. The value branch below uses
            // strict comparisons instead, but its formula at exactly ±1000 also yields 0 or
            // 0xFFFF.
            if (saturationShift <= -1000)
            {
                saturation = 0;
            }
            else if (saturationShift >= 1000)
            {
                saturation = 0xFFFF;
            }
            else
            {
                if (saturationShift < 0)
                {
                    // Intermediates stay well inside int range: at most 0xFFFF times 1998 before
                    // the division.
                    saturation *= 1000 + saturationShift;
                }
                else
                {
                    saturation = (saturation * (1000 - saturationShift)) + (0xFFFF * saturationShift);
                }
                // Adding half the divisor makes the division round to nearest; the clamps that
                // follow keep the result within 0..0xFFFF.
                saturation = (saturation + 500) / 1000;
                if (saturation < 0)
                {
                    saturation = 0;
                }
                else if (saturation > 0xFFFF)
                {
                    saturation = 0xFFFF;
                }
            }
        }
        // Value uses the same scheme as saturation but applies to greys and black as well.
        if (valueShift != 0)
        {
            if (valueShift < -1000)
            {
                value = 0;
            }
            else if (valueShift > 1000)
            {
                value = 0xFFFF;
            }
            else
            {
                if (valueShift < 0)
                {
                    value *= 1000 + valueShift;
                }
                else
                {
                    value = (value * (1000 - valueShift)) + (0xFFFF * valueShift);
                }
                value = (value + 500) / 1000;
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 0xFFFF)
                {
                    value = 0xFFFF;
                }
            }
        }
        // FromHsv always returns alpha 0xFFFF, so ANDing it with the input whose low 48 bits are
        // forced to ones restores the original alpha while keeping the new red, green and blue.
        return FromHsv((int)(hsv >> 32), saturation, value) & (color | 0xFFFFFFFFFFFFL);
    }

    /// <summary>
    /// Replaces the top 16 bits with alpha and keeps the color channels; with the default color
    /// (all bits set) the result is white with the given alpha. Alpha is shifted without masking or
    /// clamping, so it is expected within 0..0xFFFF.
    /// </summary>
    [HotPath]
    public static long SetAlphaBits(int alpha, long color = unchecked((long)(0xFFFFFFFFFFFFFFFFUL)))
    {
        return (color & 0xFFFFFFFFFFFFL) | (((long)alpha) << 48);
    }

    /// <summary>
    /// Maps alpha 0..0xFFFF to 0..1 by multiplying with the reciprocal of 0xFFFF, with no gamma
    /// step, unlike the color getters below.
    /// </summary>
    [HotPath]
    public static float GetAlphaFloat(long color) => ((color >> 48) & 0xFFFFL) * (1f / 0xFFFF);

    [HotPath]
    public static int GetAlpha16(long color) => (int)((color >> 48) & 0xFFFFL);

    /// <summary>
    /// Rounds the 16-bit alpha to 8 bits: dividing by 257 maps 0xFFFF to 255 and the +128 rounds,
    /// so 0x8080 (32896) gives (32896 + 128) / 257 = 128.
    /// </summary>
    [HotPath]
    public static int GetAlpha8(long color) => (PackedColor.GetAlpha16(color) + 128) / 257;

    /// <summary>
    /// Composites foreground over background with straight, not premultiplied, alpha. The
    /// shortcuts: a fully transparent foreground returns background, and a transparent background
    /// or an opaque foreground returns foreground unchanged.
    /// </summary>
    [HotPath]
    public static long Blend(long background, long foreground)
    {
        long backWeight;
        long frontWeight;
        if ((frontWeight = ((foreground >> 48) & 0xFFFFL)) == 0L)
        {
            return background;
        }
        if ((backWeight = ((background >> 48) & 0xFFFFL)) == 0L)
        {
            return foreground;
        }
        if (frontWeight == 0xFFFFL)
        {
            return foreground;
        }
        long result;
        // Over an opaque background the result stays opaque, and the weights are simply 0xFFFF
        // minus foreground alpha and foreground alpha, which already sum to 0xFFFF.
        if (backWeight == 0xFFFFL)
        {
            backWeight = 0xFFFF - frontWeight;
            result = unchecked((long)(0xFFFF000000000000uL));
        }
        else
        {
            // Otherwise both weights are scaled by 0xFFFF, their sum is the output alpha times
            // 0xFFFF, and each weight is renormalized so the pair again sums to about 0xFFFF. With
            // both alphas 0x8000, back is 32768*32767 and front is 32768*65535; the output alpha
            // rounds to 49152 (about 0.75) and the foreground gets about two thirds of the weight.
            // Products reach about 2^48, hence long arithmetic.
            backWeight *= 0xFFFF - frontWeight;
            frontWeight *= 0xFFFFL;
            result = backWeight + frontWeight;
            backWeight = (backWeight * 0xFFFFL) / result;
            frontWeight = (frontWeight * 0xFFFFL) / result;
            result = ((result + (0xFFFFL / 2)) / 0xFFFFL) << 48;
        }
        // Each color channel is the weighted sum of both inputs divided by 0xFFFF, with 0x7FFF
        // added to round to nearest. The renormalized weights are floored, so they sum to at most
        // 0xFFFF and the channel stays within 16 bits.
        long channel = ((((((background >> 32) & 0xFFFFL) * backWeight) + (((foreground >> 32) & 0xFFFFL) * frontWeight)) + (0x7FFFL)) / 0xFFFFL);
        result |= channel << 32;
        channel = ((((((background >> 16) & 0xFFFFL) * backWeight) + (((foreground >> 16) & 0xFFFFL) * frontWeight)) + (0x7FFFL)) / 0xFFFFL);
        result |= channel << 16;
        channel = ((((((background & 0xFFFFL) * backWeight) + ((foreground & 0xFFFFL) * frontWeight)) + (0x7FFFL)) / 0xFFFFL));
        return result | channel;
    }

    /// <summary>
    /// Returns raw linear blue scaled to 0..1, with no gamma step.
    /// </summary>
    [HotPath]
    public static float GetBlueFloat(long color) => ((color) & 0xFFFFL) * (1f / 0xFFFF);

    [HotPath]
    public static int GetBlue16(long color) => (int)((color) & 0xFFFFL);

    /// <summary>
    /// Converts the stored blue with Color.LinearToGamma before rounding to 8 bits the same way
    /// GetAlpha8 does; the red and green 8-bit getters follow the same pattern.
    /// </summary>
    [HotPath]
    public static int GetBlue8(long color) => (Color.LinearToGamma(PackedColor.GetBlue16(color)) + 128) / 257;

    /// <summary>
    /// Adding 1 and comparing as unsigned catches exactly two inputs, 0 and -1 (all 64 bits set,
    /// opaque white), which are returned as they are.
    /// </summary>
    [HotPath]
    public static long ToLinear(long color, bool convert = true)
    {
        if (unchecked((ulong)(color + 1L)) <= 1UL)
        {
            return color;
        }
        var low = (int)((color) & 0xFFFFL);
        var middle = (int)((color >> 16) & 0xFFFFL);
        var high = (int)((color >> 32) & 0xFFFFL);
        if (convert)
        {
            low = Color.GammaToLinear(low);
            middle = Color.GammaToLinear(middle);
            high = Color.GammaToLinear(high);
        }
        // Alpha, the top 16 bits, is kept from the input through the ~0xFFFFFFFFFFFF mask.
        return (color & ~0xFFFFFFFFFFFFL) | (((long)low) << 32) | (((long)middle) << 16) | ((long)high);
    }

    /// <summary>
    /// Returns 0 and -1 unchanged, and returns every color unchanged when convert is false;
    /// otherwise alpha is kept and each color channel is converted in place.
    /// </summary>
    [HotPath]
    public static long ToGamma(long color, bool convert = true)
    {
        if (unchecked((ulong)(color + 1L)) <= 1UL)
        {
            return color;
        }
        if (!convert)
        {
            return color;
        }
        var red = Color.GammaToLinear((int)((color >> 32) & 0xFFFFL));
        var green = Color.GammaToLinear((int)((color >> 16) & 0xFFFFL));
        var blue = Color.GammaToLinear((int)((color) & 0xFFFFL));
        return (color & ~0xFFFFFFFFFFFFL) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
    }

    /// <summary>
    /// Reads a 16-bit value with a 1-bit alpha in bit 15 and three 5-bit fields: red in bits 0–4,
    /// green in 5–9 and blue in 10–14. Each field v is widened with (v * 0xFFFF + 15) / 31, so 16
    /// becomes 33825 and 31 becomes exactly 0xFFFF.
    /// </summary>
    [HotPath]
    public static long FromRgb565(int packed, bool convert = true)
    {
        // The all-zero and all-ones 16-bit inputs skip the arithmetic and map to transparent black
        // (0) and opaque white (all 64 bits set). Bits above the low 16 are ignored in every case.
        switch (packed & 0xFFFF)
        {
        case 0:
            return 0L;
        case 0xFFFF:
            return unchecked((long)(0xFFFFFFFFFFFFFFFFUL));
        default:
            // The single alpha bit becomes either 0 or 0xFFFF.
            var alpha = ((packed >> 15) & 1) * 0xFFFF;
            var red = (((packed) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            var green = (((packed >> 5) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            var blue = (((packed >> 10) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            // With convert true the widened fields are treated as gamma-encoded and turned to
            // linear; alpha is never converted.
            if (convert)
            {
                red = Color.GammaToLinear(red);
                green = Color.GammaToLinear(green);
                blue = Color.GammaToLinear(blue);
            }
            return (((long)alpha) << 48) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
        }
    }

    /// <summary>
    /// Same layout and rounding as FromRgb565, but red comes from bits 10–14 and blue from bits
    /// 0–4.
    /// </summary>
    [HotPath]
    public static long FromBgr565(int packed, bool convert = true)
    {
        switch (packed & 0xFFFF)
        {
        case 0:
            return 0L;
        case 0xFFFF:
            return unchecked((long)(0xFFFFFFFFFFFFFFFFUL));
        default:
            var alpha = ((packed >> 15) & 1) * 0xFFFF;
            var red = (((packed >> 10) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            var green = (((packed >> 5) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            var blue = (((packed) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            if (convert)
            {
                red = Color.GammaToLinear(red);
                green = Color.GammaToLinear(green);
                blue = Color.GammaToLinear(blue);
            }
            return (((long)alpha) << 48) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
        }
    }

    /// <summary>
    /// Unpacks a 2-bit alpha in bits 30–31 and 10-bit red, green and blue in bits 0–9, 10–19 and
    /// 20–29. The early return handles only 0 and -1; the int -1 widens to a long with all bits
    /// set, which is opaque white.
    /// </summary>
    [HotPath]
    public static long FromRgb2101010(int packed, bool convert = true)
    {
        if (unchecked((uint)(packed + 1)) <= 1u)
        {
            return packed;
        }
        // Multiplying the 2-bit alpha by 0x5555 spreads 0..3 evenly over 0, 0x5555, 0xAAAA and
        // 0xFFFF.
        var alpha = ((packed >> 30) & 3) * 0x5555;
        // A 10-bit field v becomes (v * 0xFFFF + 511) / 1023, rounding to nearest, so 512 gives
        // 32800 and 1023 gives 0xFFFF. The product stays near 67 million at most, within int.
        var red = (((packed) & 0x3FF) * 0xFFFF + (0x3FF / 2)) / 0x3FF;
        var green = (((packed >> 10) & 0x3FF) * 0xFFFF + (0x3FF / 2)) / 0x3FF;
        var blue = (((packed >> 20) & 0x3FF) * 0xFFFF + (0x3FF / 2)) / 0x3FF;
        if (convert)
        {
            red = Color.GammaToLinear(red);
            green = Color.GammaToLinear(green);
            blue = Color.GammaToLinear(blue);
        }
        return (((long)alpha) << 48) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
    }

    /// <summary>
    /// Same as FromRgb2101010 except red comes from bits 20–29 and blue from bits 0–9.
    /// </summary>
    [HotPath]
    public static long FromBgr2101010(int packed, bool convert = true)
    {
        if (unchecked((uint)(packed + 1)) <= 1u)
        {
            return packed;
        }
        var alpha = ((packed >> 30) & 3) * 0x5555;
        var red = (((packed >> 20) & 0x3FF) * 0xFFFF + (0x3FF / 2)) / 0x3FF;
        var green = (((packed >> 10) & 0x3FF) * 0xFFFF + (0x3FF / 2)) / 0x3FF;
        var blue = (((packed) & 0x3FF) * 0xFFFF + (0x3FF / 2)) / 0x3FF;
        if (convert)
        {
            red = Color.GammaToLinear(red);
            green = Color.GammaToLinear(green);
            blue = Color.GammaToLinear(blue);
        }
        return (((long)alpha) << 48) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
    }

    /// <summary>
    /// Reads alpha from the top nibble, blue from bits 8–11, green from 4–7 and red from 0–3.
    /// Multiplying a nibble by 0x1111 repeats it in all four nibbles, so 0xF gives exactly 0xFFFF
    /// and 0x8 gives 0x8888. As with the 5-bit readers, 0 and 0xFFFF map to transparent black and
    /// opaque white.
    /// </summary>
    [HotPath]
    public static long FromAbgr4444(int packed, bool convert = true)
    {
        switch (packed & 0xFFFF)
        {
        case 0:
            return 0L;
        case 0xFFFF:
            return unchecked((long)(0xFFFFFFFFFFFFFFFFUL));
        default:
            var alpha = ((packed >> 12) & 0xF) * 0x1111;
            var red = ((packed) & 0xF) * 0x1111;
            var green = ((packed >> 4) & 0xF) * 0x1111;
            var blue = ((packed >> 8) & 0xF) * 0x1111;
            if (convert)
            {
                red = Color.GammaToLinear(red);
                green = Color.GammaToLinear(green);
                blue = Color.GammaToLinear(blue);
            }
            return (((long)alpha) << 48) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
        }
    }

    /// <summary>
    /// Same as FromAbgr4444 except red comes from bits 8–11 and blue from bits 0–3.
    /// </summary>
    [HotPath]
    public static long FromArgb4444(int packed, bool convert = true)
    {
        switch (packed & 0xFFFF)
        {
        case 0:
            return 0L;
        case 0xFFFF:
            return unchecked((long)(0xFFFFFFFFFFFFFFFFUL));
        default:
            var alpha = ((packed >> 12) & 0xF) * 0x1111;
            var red = ((packed >> 8) & 0xF) * 0x1111;
            var green = ((packed >> 4) & 0xF) * 0x1111;
            var blue = ((packed) & 0xF) * 0x1111;
            if (convert)
            {
                red = Color.GammaToLinear(red);
                green = Color.GammaToLinear(green);
                blue = Color.GammaToLinear(blue);
            }
            return (((long)alpha) << 48) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
        }
    }

    /// <summary>
    /// Reads bytes as alpha 24–31, blue 16–23, green 8–15 and red 0–7. Multiplying by 257 copies
    /// the byte into both halves of the 16-bit channel, so 0xFF becomes 0xFFFF and 0x80 becomes
    /// 0x8080. The early return passes 0 and -1 through; -1 widens to all 64 bits set, which is
    /// opaque white.
    /// </summary>
    [HotPath]
    public static long FromAbgr8888(int packed, bool convert = true)
    {
        if (unchecked((uint)(packed + 1)) <= 1u)
        {
            return packed;
        }
        var alpha = ((packed >> 24) & 0xFF) * 257;
        var red = ((packed) & 0xFF) * 257;
        var green = ((packed >> 8) & 0xFF) * 257;
        var blue = ((packed >> 16) & 0xFF) * 257;
        if (convert)
        {
            red = Color.GammaToLinear(red);
            green = Color.GammaToLinear(green);
            blue = Color.GammaToLinear(blue);
        }
        return (((long)alpha) << 48) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
    }

    /// <summary>
    /// Same as FromAbgr8888 except red comes from bits 16–23 and blue from bits 0–7.
    /// </summary>
    [HotPath]
    public static long FromArgb8888(int packed, bool convert = true)
    {
        if (unchecked((uint)(packed + 1)) <= 1u)
        {
            return packed;
        }
        var alpha = ((packed >> 24) & 0xFF) * 257;
        var red = ((packed >> 16) & 0xFF) * 257;
        var green = ((packed >> 8) & 0xFF) * 257;
        var blue = ((packed) & 0xFF) * 257;
        if (convert)
        {
            red = Color.GammaToLinear(red);
            green = Color.GammaToLinear(green);
            blue = Color.GammaToLinear(blue);
        }
        return (((long)alpha) << 48) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
    }

    /// <summary>
    /// Reads a 5-6-5 value with red in bits 0–4, green in 5–10 and blue in 11–15, and always
    /// produces alpha 0xFFFF. Unlike the readers with an alpha field, 0 maps to opaque black rather
    /// than to transparent. Green has 63 steps, so 32 widens to (32 * 65535 + 31) / 63 = 33288.
    /// </summary>
    [HotPath]
    public static long FromBgr565Opaque(int packed, bool convert = true)
    {
        switch (packed & 0xFFFF)
        {
        case 0:
            return unchecked((long)(0xFFFF000000000000UL));
        case 0xFFFF:
            return unchecked((long)(0xFFFFFFFFFFFFFFFFUL));
        default:
            var red = (((packed) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            var green = (((packed >> 5) & 0x3F) * 0xFFFF + (0x3F / 2)) / 0x3F;
            var blue = (((packed >> 11) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            if (convert)
            {
                red = Color.GammaToLinear(red);
                green = Color.GammaToLinear(green);
                blue = Color.GammaToLinear(blue);
            }
            return unchecked((long)(0xFFFF000000000000uL)) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
        }
    }

    /// <summary>
    /// Same as FromBgr565Opaque except red comes from bits 11–15 and blue from bits 0–4.
    /// </summary>
    [HotPath]
    public static long FromRgb565Opaque(int packed, bool convert = true)
    {
        switch (packed & 0xFFFF)
        {
        case 0:
            return unchecked((long)(0xFFFF000000000000uL));
        case 0xFFFF:
            return unchecked((long)(0xFFFFFFFFFFFFFFFFUL));
        default:
            var red = (((packed >> 11) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            var green = (((packed >> 5) & 0x3F) * 0xFFFF + (0x3F / 2)) / 0x3F;
            var blue = (((packed) & 0x1F) * 0xFFFF + (0x1F / 2)) / 0x1F;
            if (convert)
            {
                red = Color.GammaToLinear(red);
                green = Color.GammaToLinear(green);
                blue = Color.GammaToLinear(blue);
            }
            return unchecked((long)(0xFFFF000000000000uL)) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
        }
    }

    /// <summary>
    /// Reads red from bits 16–23, green from 8–15 and blue from 0–7. The top byte of packed is
    /// ignored and the result is always opaque, with 0 giving opaque black and 0xFFFFFF opaque
    /// white.
    /// </summary>
    [HotPath]
    public static long FromRgb24(int packed, bool convert = true)
    {
        switch (packed & 0xFFFFFF)
        {
        case 0:
            return unchecked((long)(0xFFFF000000000000uL));
        case 0xFFFFFF:
            return unchecked((long)(0xFFFFFFFFFFFFFFFFUL));
        default:
            var red = ((packed >> 16) & 0xFF) * 257;
            var green = ((packed >> 8) & 0xFF) * 257;
            var blue = ((packed) & 0xFF) * 257;
            if (convert)
            {
                red = Color.GammaToLinear(red);
                green = Color.GammaToLinear(green);
                blue = Color.GammaToLinear(blue);
            }
            return unchecked((long)(0xFFFF000000000000uL)) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
        }
    }

    /// <summary>
    /// Compares two values already in the ToHsv layout and returns a distance where 1 is the cap;
    /// value sits in the low 16 bits and saturation in the next 16.
    /// </summary>
    [HotPath]
    public static double ColorDifference(long first, long second)
    {
        var firstValue = (int)((first) & 0xFFFFL);
        var secondValue = (int)((second) & 0xFFFFL);
        var firstSaturation = (int)((first >> 16) & 0xFFFFL);
        var secondSaturation = (int)((second >> 16) & 0xFFFFL);
        int firstHue;
        int secondHue;
        long deltaX;
        long deltaY;
        // The first measure is the larger of the value gap and the saturation gap. A full gap of
        // 0xFFFF is already the maximum, so 1 is returned at once.
        var distance = MathUtil.Max(MathUtil.Abs(firstValue - secondValue), MathUtil.Abs(firstSaturation - secondSaturation));
        if (distance == 0xFFFF)
        {
            return 1d;
        }
        // Chroma here is value times saturation. When it is zero for both colors they are greys or
        // black, hue has no effect, and the value/saturation gap alone decides.
        var firstChroma = firstValue * (long)firstSaturation;
        var secondChroma = secondValue * (long)secondSaturation;
        if ((firstChroma == 0L) && (secondChroma == 0L))
        {
            return distance * (1.0 / 0xFFFF);
        }
        // Hue sits from bit 32 up, so shifting the whole long right by 40 divides it by 256, and
        // adding 2^39 first rounds; ToHsv hues 0..393216 become indices 0..1536.
        firstHue = (int)(((first + (0x10000000000L / 2)) >> 40));
        secondHue = (int)(((second + (0x10000000000L / 2)) >> 40));
        // Each color becomes a point with its hue as angle and its chroma as radius. SineTable is
        // read at the index and 384 steps later, a quarter of the 1536-step circle, to give the
        // two coordinates, and deltaX and deltaY hold the coordinate differences.
        deltaX = (Color.SineTable[firstHue + 384] * firstChroma) - (Color.SineTable[secondHue + 384] * secondChroma);
        deltaY = (Color.SineTable[firstHue] * firstChroma) - (Color.SineTable[secondHue] * secondChroma);
        // Both differences are divided by a fixed constant before they are squared and summed.
        deltaX /= 458730L;
        deltaY /= 458730L;
        deltaX *= deltaX;
        deltaX += deltaY * deltaY;
        // A squared distance at or above the fixed limit returns 1. Below it, the result is the
        // larger of the value/saturation gap and the scaled Euclidean hue/chroma distance, divided
        // by 0xFFFF.
        if (deltaX >= 94107424896342225L)
        {
            return 1d;
        }
        return MathUtil.Max((double)distance, MathUtil.Sqrt(deltaX * 4.563759161118999e-08)) * (1.0 / 0xFFFF);
    }

    /// <summary>
    /// Only the second argument is converted here; the first must already be in ToHsv layout, which
    /// saves a conversion when one color is compared against many.
    /// </summary>
    [HotPath]
    public static double HsvColorDifference(long hsv, long color) => PackedColor.ColorDifference(hsv, PackedColor.ToHsv(color));

    /// <summary>
    /// Identical red, green and blue short-circuit to 0 whatever the alphas. Otherwise both colors
    /// go through ToHsv, which drops alpha, so alpha never affects the result.
    /// </summary>
    [HotPath]
    public static double PerceptualDistance(long first, long second)
    {
        if (((first ^ second) & 0xFFFFFFFFFFFFL) == 0L)
        {
            return 0d;
        }
        return PackedColor.ColorDifference(PackedColor.ToHsv(first), PackedColor.ToHsv(second));
    }

    /// <summary>
    /// Builds a color from index by reading it as a mixed-radix number over the palette. Each step
    /// picks the entry at index modulo the entries left, removes it so it cannot be picked twice,
    /// and divides index by that count. The picked colors are averaged channel by channel as linear
    /// floats and returned opaque.
    /// </summary>
    [HotPath]
    public static long FromPaletteIndex(int index)
    {
        // The list is rebuilt on every call because picking removes entries from it; FromRgb24
        // makes each entry opaque and linear.
        IIndexedList<long> palette = new ArrayList<long>(PackedColor.paletteColors.Length);
        foreach (var entry in PackedColor.paletteColors)
        {
            palette.Add(PackedColor.FromRgb24(entry));
        }
        float red;
        float green;
        float blue;
        float zero = 0f;
        blue = zero;
        green = zero;
        red = zero;
        var count = 0;
        int remaining;
        // Index 0 picks entry 0 and stops, since the body runs before the test. Index 21 picks
        // entry 1 (21 % 20), then index becomes 1 and picks position 1 of the 19 left, which is
        // entry 2, so the result averages entries 1 and 2.
        do
        {
            remaining = palette.Length;
            var picked = palette.RemoveAt(index % remaining);
            red += PackedColor.GetRedFloat(picked);
            green += PackedColor.GetGreenFloat(picked);
            blue += PackedColor.GetBlueFloat(picked);
            count++;
            index /= remaining;
        } while ((index > 0) && (remaining > 0));
        // Count is at least 1 because the loop body always runs once, so the divisions are
        // defined.
        return PackedColor.FromFloats(red / count, green / count, blue / count, 1f);
    }

    /// <summary>
    /// Returns 0 and -1 unchanged. Otherwise the red field is written to the blue position and the
    /// blue field to the red position, green stays and alpha is kept; with convert true each
    /// channel first goes through Color.LinearToGamma.
    /// </summary>
    [HotPath]
    public static long SwapRedBlue(long color, bool convert = true)
    {
        if (unchecked((ulong)(color + 1L)) <= 1UL)
        {
            return color;
        }
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        return (color & ~0xFFFFFFFFFFFFL) | (((long)blue) << 32) | (((long)green) << 16) | red;
    }

    /// <summary>
    /// Returns 0 and -1 unchanged, and returns any color unchanged when convert is false. Otherwise
    /// each color channel is passed through Color.LinearToGamma and written back to its own
    /// position, with alpha kept.
    /// </summary>
    [HotPath]
    public static long SwapRedBlueConverted(long color, bool convert = true)
    {
        if (unchecked((ulong)(color + 1L)) <= 1UL)
        {
            return color;
        }
        if (!convert)
        {
            return color;
        }
        var red = Color.LinearToGamma((int)((color >> 32) & 0xFFFFL));
        var green = Color.LinearToGamma((int)((color >> 16) & 0xFFFFL));
        var blue = Color.LinearToGamma((int)((color) & 0xFFFFL));
        return (color & ~0xFFFFFFFFFFFFL) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
    }

    /// <summary>
    /// Packs into 16 bits with a 1-bit alpha in bit 15, blue in 10–14, green in 5–9 and red in 0–4.
    /// Only the exact values -1 and 0 take the shortcuts; every other color goes through the
    /// arithmetic below.
    /// </summary>
    [HotPath]
    public static int ToAbgr1555(long color, bool convert = true)
    {
        switch (color)
        {
        case unchecked((long)(0xFFFFFFFFFFFFFFFFUL)):
            return ushort.MaxValue;
        case 0L:
            return 0;
        }
        var alpha = (int)((color >> 48) & 0xFFFFL);
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        // Alpha of 0x8000 or more rounds to 1 via (alpha + 32767) / 65535. Each color channel
        // becomes (c * 31 + 32767) / 65535, rounding to nearest, so 0xFFFF gives 31 and 0x8000
        // gives 16.
        var alphaBit = (alpha + 0xFFFF / 2) / 0xFFFF;
        red = ((red * 0x1F) + (0xFFFF / 2)) / 0xFFFF;
        green = ((green * 0x1F) + (0xFFFF / 2)) / 0xFFFF;
        blue = ((blue * 0x1F) + (0xFFFF / 2)) / 0xFFFF;
        return (alphaBit << 15) | (blue << 10) | (green << 5) | red;
    }

    /// <summary>
    /// Same as ToAbgr1555 except red goes to bits 10–14 and blue to bits 0–4.
    /// </summary>
    [HotPath]
    public static int ToArgb1555(long color, bool convert = true)
    {
        switch (color)
        {
        case unchecked((long)(0xFFFFFFFFFFFFFFFFUL)):
            return ushort.MaxValue;
        case 0L:
            return 0;
        }
        var alpha = (int)((color >> 48) & 0xFFFFL);
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        var alphaBit = (alpha + 0xFFFF / 2) / 0xFFFF;
        red = ((red * 0x1F) + (0xFFFF / 2)) / 0xFFFF;
        green = ((green * 0x1F) + (0xFFFF / 2)) / 0xFFFF;
        blue = ((blue * 0x1F) + (0xFFFF / 2)) / 0xFFFF;
        return (alphaBit << 15) | (red << 10) | (green << 5) | blue;
    }

    /// <summary>
    /// Returns 0 for 0 and -1 for an all-ones color, which as an int has every field at its
    /// maximum. Otherwise it packs a 2-bit alpha in bits 30–31, blue in 20–29, green in 10–19 and
    /// red in 0–9.
    /// </summary>
    [HotPath]
    public static int ToArgb2101010(long color, bool convert = true)
    {
        if (unchecked((ulong)(color + 1L)) <= 1UL)
        {
            return (int)(color);
        }
        var alpha = (int)((color >> 48) & 0xFFFFL);
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        // Alpha rounds to 0..3 with (alpha + 0x2AAA) / 0x5555, and channels become (c * 1023 +
        // 32767) / 65535, so 0xFFFF gives 1023. An alpha of 2 or 3 shifted by 30 sets the sign
        // bit, so such results are negative ints.
        var alphaBits = (alpha + 0x5555 / 2) / 0x5555;
        red = ((red * 0x3FF) + (0xFFFF / 2)) / 0xFFFF;
        green = ((green * 0x3FF) + (0xFFFF / 2)) / 0xFFFF;
        blue = ((blue * 0x3FF) + (0xFFFF / 2)) / 0xFFFF;
        return (alphaBits << 30) | (blue << 20) | (green << 10) | red;
    }

    /// <summary>
    /// Same as ToArgb2101010 except red goes to bits 20–29 and blue to bits 0–9.
    /// </summary>
    [HotPath]
    public static int ToRgb2101010(long color, bool convert = true)
    {
        if (unchecked((ulong)(color + 1L)) <= 1UL)
        {
            return (int)(color);
        }
        var alpha = (int)((color >> 48) & 0xFFFFL);
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        var alphaBits = (alpha + 0x5555 / 2) / 0x5555;
        red = ((red * 0x3FF) + (0xFFFF / 2)) / 0xFFFF;
        green = ((green * 0x3FF) + (0xFFFF / 2)) / 0xFFFF;
        blue = ((blue * 0x3FF) + (0xFFFF / 2)) / 0xFFFF;
        return (alphaBits << 30) | (red << 20) | (green << 10) | blue;
    }

    /// <summary>
    /// Packs alpha into bits 12–15, blue into 8–11, green into 4–7 and red into 0–3. Each 16-bit
    /// value rounds to a nibble with (v + 0x888) / 0x1111, so 0x8888 gives 8 and 0xFFFF gives 15.
    /// </summary>
    [HotPath]
    public static int ToArgb4444(long color, bool convert = true)
    {
        switch (color)
        {
        case unchecked((long)(0xFFFFFFFFFFFFFFFFUL)):
            return ushort.MaxValue;
        case 0L:
            return 0;
        }
        var alpha = (int)((color >> 48) & 0xFFFFL);
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        var alphaBits = (alpha + 0x1111 / 2) / 0x1111;
        red = (red + 0x1111 / 2) / 0x1111;
        green = (green + 0x1111 / 2) / 0x1111;
        blue = (blue + 0x1111 / 2) / 0x1111;
        return (alphaBits << 12) | (blue << 8) | (green << 4) | red;
    }

    /// <summary>
    /// Same as ToArgb4444 except red goes to bits 8–11 and blue to bits 0–3.
    /// </summary>
    [HotPath]
    public static int ToAbgr4444(long color, bool convert = true)
    {
        switch (color)
        {
        case unchecked((long)(0xFFFFFFFFFFFFFFFFUL)):
            return ushort.MaxValue;
        case 0L:
            return 0;
        }
        var alpha = (int)((color >> 48) & 0xFFFFL);
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        var alphaBits = (alpha + 0x1111 / 2) / 0x1111;
        red = (red + 0x1111 / 2) / 0x1111;
        green = (green + 0x1111 / 2) / 0x1111;
        blue = (blue + 0x1111 / 2) / 0x1111;
        return (alphaBits << 12) | (red << 8) | (green << 4) | blue;
    }

    /// <summary>
    /// Packs alpha into bits 24–31, blue into 16–23, green into 8–15 and red into 0–7. Each channel
    /// rounds with (v + 128) / 257, so 0x8080 gives 128 and 0xFFFF gives 255. An alpha of 0x8000 or
    /// more sets bit 31, so the int is negative.
    /// </summary>
    [HotPath]
    public static int ToAbgr8888(long color, bool convert = true)
    {
        if (unchecked((ulong)(color + 1L)) <= 1UL)
        {
            return (int)(color);
        }
        var alpha = (int)((color >> 48) & 0xFFFFL);
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        var alphaBits = (alpha + 257 / 2) / 257;
        red = (red + 257 / 2) / 257;
        green = (green + 257 / 2) / 257;
        blue = (blue + 257 / 2) / 257;
        return (alphaBits << 24) | (blue << 16) | (green << 8) | red;
    }

    /// <summary>
    /// Same as ToAbgr8888 except red goes to bits 16–23 and blue to bits 0–7.
    /// </summary>
    [HotPath]
    public static int ToArgb8888(long color, bool convert = true)
    {
        if (unchecked((ulong)(color + 1L)) <= 1UL)
        {
            return (int)(color);
        }
        var alpha = (int)((color >> 48) & 0xFFFFL);
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        var alphaBits = (alpha + 257 / 2) / 257;
        red = (red + 257 / 2) / 257;
        green = (green + 257 / 2) / 257;
        blue = (blue + 257 / 2) / 257;
        return (alphaBits << 24) | (red << 16) | (green << 8) | blue;
    }

    /// <summary>
    /// Alpha is dropped: the shortcuts test only the 48 color bits, so black of any alpha gives 0
    /// and white of any alpha gives 0xFFFF. The fields are blue in bits 11–15, a 6-bit green in
    /// 5–10 and red in 0–4.
    /// </summary>
    [HotPath]
    public static int ToBgr565(long color, bool convert = true)
    {
        long rgb;
        if ((rgb = (color & 0xFFFFFFFFFFFFL)) == 0L)
        {
            return 0;
        }
        if (rgb == 0xFFFFFFFFFFFFL)
        {
            return ushort.MaxValue;
        }
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        red = ((red * 0x1F) + 0xFFFF / 2) / 0xFFFF;
        // Green uses 63 steps, so 0xFFFF gives 63 and 0x8000 gives (32768 * 63 + 32767) / 65535 =
        // 32.
        green = ((green * 0x3F) + 0xFFFF / 2) / 0xFFFF;
        blue = ((blue * 0x1F) + 0xFFFF / 2) / 0xFFFF;
        return (blue << 11) | (green << 5) | red;
    }

    /// <summary>
    /// Same as ToBgr565 except red goes to bits 11–15 and blue to bits 0–4.
    /// </summary>
    [HotPath]
    public static int ToRgb565(long color, bool convert = true)
    {
        long rgb;
        if ((rgb = (color & 0xFFFFFFFFFFFFL)) == 0L)
        {
            return 0;
        }
        if (rgb == 0xFFFFFFFFFFFFL)
        {
            return ushort.MaxValue;
        }
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        red = ((red * 0x1F) + 0xFFFF / 2) / 0xFFFF;
        green = ((green * 0x3F) + 0xFFFF / 2) / 0xFFFF;
        blue = ((blue * 0x1F) + 0xFFFF / 2) / 0xFFFF;
        return (red << 11) | (green << 5) | blue;
    }

    /// <summary>
    /// Produces a 24-bit value without alpha: red in bits 16–23, green in 8–15 and blue in 0–7.
    /// Color bits that are all zeros or all ones take the shortcuts whatever the alpha.
    /// </summary>
    [HotPath]
    public static int ToRgb24(long color, bool convert = true)
    {
        long rgb;
        if ((rgb = (color & 0xFFFFFFFFFFFFL)) == 0L)
        {
            return 0;
        }
        if (rgb == 0xFFFFFFFFFFFFL)
        {
            return 0xFFFFFF;
        }
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        if (convert)
        {
            red = Color.LinearToGamma(red);
            green = Color.LinearToGamma(green);
            blue = Color.LinearToGamma(blue);
        }
        red = (red + 257 / 2) / 257;
        green = (green + 257 / 2) / 257;
        blue = (blue + 257 / 2) / 257;
        return (red << 16) | (green << 8) | blue;
    }

    /// <summary>
    /// Splits a ToHsv-layout value into hue (bits 32 up), saturation and value, and rebuilds an
    /// opaque color.
    /// </summary>
    [HotPath]
    public static long FromHsvPacked(long hsv) => PackedColor.FromHsv(
        (int)(hsv >> 32),
        (int)((hsv >> 16) & 0xFFFFL),
        (int)((hsv) & 0xFFFFL));

    /// <summary>
    /// Hue runs over 0..393216 in six sectors of 65536 each; saturation and value are 0..0xFFFF.
    /// Every path returns alpha 0xFFFF.
    /// </summary>
    [HotPath]
    public static long FromHsv(int hue, int saturation, int value)
    {
        // Value 0 is black whatever the hue and saturation.
        if (value == 0)
        {
            return unchecked((long)(0xFFFF000000000000uL));
        }
        // Saturation is replaced in place by chroma, saturation * value / 0xFFFF; zero chroma
        // yields a grey with every channel equal to value.
        if ((saturation == 0) || ((saturation = (int)(((long)saturation * value) / 0xFFFFL)) == 0))
        {
            return PackedColor.FromChannels(value, value, value, 0xFFFF);
        }
        // Hue is wrapped into 0..393215. The second test is not an else because a negative
        // multiple of 393216, such as -393216, becomes exactly 393216 after the first step and
        // must still wrap to 0.
        if (hue < 0)
        {
            hue = (hue % 393216) + 393216;
        }
        if (hue >= 393216)
        {
            hue %= 393216;
        }
        // Scaling hue by chroma / 65536 makes each sector chroma units wide, so the quotient picks
        // the sector (0 to 5) and the remainder is the ramp within it. For hue 32768 with
        // saturation and value 0xFFFF, chroma is 65535 and hue becomes 32767; sector 0 then gives
        // red 65535, blue 0 and green 32767.
        hue = (int)(((long)hue * saturation) >> 16);
        var remainder = hue % saturation;
        int red;
        int green;
        int blue;
        // In each sector one channel sits at value, one at value minus chroma, and the third rises
        // or falls by the remainder between them. The default branch covers sector 5.
        switch (hue / saturation)
        {
        case 0:
            green = (blue = (red = value) - saturation) + remainder;
            break;
        case 1:
            red = (blue = (green = value) - saturation) + saturation - remainder;
            break;
        case 2:
            blue = (red = (green = value) - saturation) + remainder;
            break;
        case 3:
            green = (red = (blue = value) - saturation) + saturation - remainder;
            break;
        case 4:
            red = (green = (blue = value) - saturation) + remainder;
            break;
        default:
            blue = (green = (red = value) - saturation) + saturation - remainder;
            break;
        }
        return unchecked((long)(0xFFFF000000000000uL)) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
    }

    /// <summary>
    /// 1092.267 is 393216 / 360, so hue is taken in degrees, while saturation and value are 0..1
    /// floats scaled to 0xFFFF with rounding. FromHsv wraps hues outside one turn.
    /// </summary>
    [HotPath]
    public static long FromHsvFloats(float hue, float saturation, float value) => PackedColor.FromHsv(
        (int)((hue * 1092.267f) + 0.5f),
        (int)((saturation * 0xFFFF) + 0.5f),
        (int)((value * 0xFFFF) + 0.5f));

    /// <summary>
    /// Clamps each argument to 0..0xFFFF before packing, so out-of-range inputs saturate instead of
    /// spilling into the neighbouring channel. Values are stored as given, with no gamma
    /// conversion.
    /// </summary>
    [HotPath]
    public static long FromChannels(int red, int green, int blue, int alpha = 0xFFFF)
    {
        if (alpha < 0)
        {
            alpha = 0;
        }
        else if (alpha > 0xFFFF)
        {
            alpha = 0xFFFF;
        }
        if (red < 0)
        {
            red = 0;
        }
        else if (red > 0xFFFF)
        {
            red = 0xFFFF;
        }
        if (green < 0)
        {
            green = 0;
        }
        else if (green > 0xFFFF)
        {
            green = 0xFFFF;
        }
        if (blue < 0)
        {
            blue = 0;
        }
        else if (blue > 0xFFFF)
        {
            blue = 0xFFFF;
        }
        return (((long)alpha) << 48) | (((long)red) << 32) | (((long)green) << 16) | ((long)blue);
    }

    /// <summary>
    /// Treats 8-bit red, green and blue as gamma-encoded: each is widened by 257 and converted to
    /// linear. Alpha is only widened, so 255 gives 0xFFFF.
    /// </summary>
    [HotPath]
    public static long FromBytes(int red, int green, int blue, int alpha = 255) => PackedColor.FromChannels(
        Color.GammaToLinear(red * 257),
        Color.GammaToLinear(green * 257),
        Color.GammaToLinear(blue * 257),
        alpha * 257);

    /// <summary>
    /// Scales channels from 0..1 to 0..0xFFFF, rounding by adding 0.5 before truncation;
    /// FromChannels clamps anything outside, so 1.5 gives 0xFFFF. No gamma conversion is applied.
    /// </summary>
    [HotPath]
    public static long FromFloats(float red, float green, float blue, float alpha = 1.0f) => PackedColor.FromChannels(
        (int)((red * 0xFFFF) + 0.5f),
        (int)((green * 0xFFFF) + 0.5f),
        (int)((blue * 0xFFFF) + 0.5f),
        (int)((alpha * 0xFFFF) + 0.5f));

    /// <summary>
    /// Takes a weighted sum of the linear channels with weights 2126, 7152 and 722 out of 10000,
    /// rounded. Because the weights sum to 10000, white gives 0xFFFF, and the largest intermediate,
    /// about 655 million, fits in int.
    /// </summary>
    [HotPath]
    public static int ToLuma(long color) => ((PackedColor.GetRed16(color) * 2126) + (PackedColor.GetGreen16(color) * 7152) + (PackedColor.GetBlue16(color) * 722) + 5000) / 10000;

    /// <summary>
    /// Converts the linear luma from ToLuma to gamma and rounds it to 8 bits the same way the
    /// channel getters do.
    /// </summary>
    [HotPath]
    public static int ToLuma8(long color) => (Color.LinearToGamma(PackedColor.ToLuma(color)) + 128) / 257;

    [HotPath]
    public static float GetGreenFloat(long color) => ((color >> 16) & 0xFFFFL) * (1f / 0xFFFF);

    [HotPath]
    public static int GetGreen16(long color) => (int)((color >> 16) & 0xFFFFL);

    [HotPath]
    public static int GetGreen8(long color) => (Color.LinearToGamma(PackedColor.GetGreen16(color)) + 128) / 257;

    /// <summary>
    /// Only alpha is tested; a color with zero alpha counts as transparent whatever its red, green
    /// and blue.
    /// </summary>
    public static bool IsTransparent(long color) => (color & unchecked((long)(0xFFFF000000000000uL))) == 0L;

    /// <summary>
    /// Computes a rounded mean per channel, with ties rounding up via the +1. Each channel's sum is
    /// at most 0x1FFFE, so after the shift it stays within 16 bits and never touches its neighbour;
    /// 1 and 2 average to 2.
    /// </summary>
    [HotPath]
    public static long Average(long first, long second) => ((((first >> 48) & 0xFFFFL) + ((second >> 48) & 0xFFFFL) + 1L) >> 1) << 48
        | (((((first >> 32) & 0xFFFFL) + ((second >> 32) & 0xFFFFL) + 1L) >> 1) << 32)
        | (((((first >> 16) & 0xFFFFL) + ((second >> 16) & 0xFFFFL) + 1L) >> 1) << 16)
        | ((((first) & 0xFFFFL) + ((second) & 0xFFFFL) + 1L) >> 1);

    /// <summary>
    /// Computes a rounded mean of four colors per channel: adding 2 before shifting right by 2
    /// rounds to nearest, so 1, 2, 2 and 2 give (7 + 2) &gt;&gt; 2 = 2. Blue is taken first, and
    /// every parameter is then shifted right by 16 so the same mask reads the next channel up.
    /// </summary>
    [HotPath]
    public static long Average4(long first, long second, long third, long fourth)
    {
        var blue = (((first) & 0xFFFFL) + ((second) & 0xFFFFL) + ((third) & 0xFFFFL) + ((fourth) & 0xFFFFL) + 2L) >> 2;
        // Right shifts on long are arithmetic, but the 0xFFFF mask discards the copied sign bits,
        // so inputs with alpha of 0x8000 or more still read correctly.
        first >>= 16;
        second >>= 16;
        third >>= 16;
        fourth >>= 16;
        var withGreen = blue
            | ((((first) & 0xFFFFL) + ((second) & 0xFFFFL) + ((third) & 0xFFFFL) + ((fourth) & 0xFFFFL) + 2L) >> 2) << 16;
        first >>= 16;
        second >>= 16;
        third >>= 16;
        fourth >>= 16;
        var withRed = withGreen
            | ((((first) & 0xFFFFL) + ((second) & 0xFFFFL) + ((third) & 0xFFFFL) + ((fourth) & 0xFFFFL) + 2L) >> 2) << 32;
        first >>= 16;
        second >>= 16;
        third >>= 16;
        fourth >>= 16;
        return withRed
            | ((((first) & 0xFFFFL) + ((second) & 0xFFFFL) + ((third) & 0xFFFFL) + ((fourth) & 0xFFFFL) + 2L) >> 2) << 48;
    }

    /// <summary>
    /// Interpolates linearly per channel with weight on a 0..0xFFFF scale: 0 returns from and
    /// 0xFFFF returns to. Each channel is (from * (0xFFFF - weight) + to * weight + 0x7FFF) /
    /// 0xFFFF, so weight 0x8000 from 0 to 0xFFFF gives 32768. The clamps matter when weight lies
    /// outside 0..0xFFFF, which would otherwise push a channel negative or past 16 bits.
    /// </summary>
    [HotPath]
    public static long Lerp(long from, long to, int weight)
    {
        var inverse = 0xFFFF - weight;
        var result = (((from >> 48) & 0xFFFFL) * inverse + ((to >> 48) & 0xFFFFL) * weight + (0x7FFFL)) / 0xFFFFL;
        if (result < 0L)
        {
            result = 0L;
        }
        else if (result > 0xFFFFL)
        {
            result = 0xFFFFL;
        }
        result <<= 48;
        var channel = (((from >> 32) & 0xFFFFL) * inverse + ((to >> 32) & 0xFFFFL) * weight + (0x7FFFL)) / 0xFFFFL;
        if (channel < 0L)
        {
            channel = 0L;
        }
        else if (channel > 0xFFFFL)
        {
            channel = 0xFFFFL;
        }
        result |= channel << 32;
        channel = (((from >> 16) & 0xFFFFL) * inverse + ((to >> 16) & 0xFFFFL) * weight + (0x7FFFL)) / 0xFFFFL;
        if (channel < 0L)
        {
            channel = 0L;
        }
        else if (channel > 0xFFFFL)
        {
            channel = 0xFFFFL;
        }
        result |= channel << 16;
        channel = (((from) & 0xFFFFL) * inverse + ((to) & 0xFFFFL) * weight + (0x7FFFL)) / 0xFFFFL;
        if (channel < 0L)
        {
            channel = 0L;
        }
        else if (channel > 0xFFFFL)
        {
            channel = 0xFFFFL;
        }
        return result | channel;
    }

    /// <summary>
    /// Works like Lerp but takes weight as a double from 0 to 1. Adding 0.5 before the cast rounds
    /// non-negative results, and the clamps cover weights outside 0..1.
    /// </summary>
    [HotPath]
    public static long LerpPrecise(long from, long to, double weight)
    {
        var inverse = 1d - weight;
        var result = (long)(((from >> 48) & 0xFFFFL) * inverse + ((to >> 48) & 0xFFFFL) * weight + 0.5);
        if (result < 0L)
        {
            result = 0L;
        }
        else if (result > 0xFFFFL)
        {
            result = 0xFFFFL;
        }
        result <<= 48;
        var channel = (long)(((from >> 32) & 0xFFFFL) * inverse + ((to >> 32) & 0xFFFFL) * weight + 0.5);
        if (channel < 0L)
        {
            channel = 0L;
        }
        else if (channel > 0xFFFFL)
        {
            channel = 0xFFFFL;
        }
        result |= channel << 32;
        channel = (long)(((from >> 16) & 0xFFFFL) * inverse + ((to >> 16) & 0xFFFFL) * weight + 0.5);
        if (channel < 0L)
        {
            channel = 0L;
        }
        else if (channel > 0xFFFFL)
        {
            channel = 0xFFFFL;
        }
        result |= channel << 16;
        channel = (long)(((from) & 0xFFFFL) * inverse + ((to) & 0xFFFFL) * weight + 0.5);
        if (channel < 0L)
        {
            channel = 0L;
        }
        else if (channel > 0xFFFFL)
        {
            channel = 0xFFFFL;
        }
        return result | channel;
    }

    /// <summary>
    /// Multiplies every channel, alpha included, by factor and clamps to 0..0xFFFF. The cast
    /// truncates rather than rounds, so 0xFFFF times 0.5 gives 32767.
    /// </summary>
    [HotPath]
    public static long Scale(long color, double factor) => PackedColor.FromChannels(
        (int)MathUtil.Clamp(((color >> 32) & 0xFFFFL) * factor, 0d, 0xFFFFL),
        (int)MathUtil.Clamp(((color >> 16) & 0xFFFFL) * factor, 0d, 0xFFFFL),
        (int)MathUtil.Clamp((color & 0xFFFFL) * factor, 0d, 0xFFFFL),
        (int)MathUtil.Clamp(((color >> 48) & 0xFFFFL) * factor, 0d, 0xFFFFL));

    /// <summary>
    /// Multiplies channels pairwise and normalizes by 0xFFFF with rounding, so 0xFFFF acts as
    /// identity and 0x8000 times 0x8000 gives 16384. Products reach about 2^32, which needs long
    /// arithmetic, but the results stay within 16 bits.
    /// </summary>
    [HotPath]
    public static long Multiply(long first, long second) => ((((first >> 48) & 0xFFFFL) * ((second >> 48) & 0xFFFFL) + (0xFFFF / 2)) / 0xFFFF) << 48
        | ((((((first >> 32) & 0xFFFFL) * ((second >> 32) & 0xFFFFL)) + (0xFFFF / 2)) / 0xFFFF) << 32)
        | ((((((first >> 16) & 0xFFFFL) * ((second >> 16) & 0xFFFFL)) + (0xFFFF / 2)) / 0xFFFF) << 16)
        | ((((first & 0xFFFFL) * (second & 0xFFFFL)) + (0xFFFF / 2)) / 0xFFFF);

    [HotPath]
    public static float GetRedFloat(long color) => ((color >> 32) & 0xFFFFL) * (1f / 0xFFFF);

    [HotPath]
    public static int GetRed16(long color) => (int)((color >> 32) & 0xFFFFL);

    [HotPath]
    public static int GetRed8(long color) => (Color.LinearToGamma(PackedColor.GetRed16(color)) + 128) / 257;

    /// <summary>
    /// Subtracts each channel of second from first and floors the difference at zero, so 0x4000
    /// minus 0x6000 gives 0 rather than borrowing from the neighbouring channel. Alpha is
    /// subtracted too.
    /// </summary>
    [HotPath]
    public static long SubtractSaturated(long first, long second)
    {
        long channel;
        long result;
        if ((result = (((first >> 48) & 0xFFFFL) - ((second >> 48) & 0xFFFFL))) < 0)
        {
            result = 0;
        }
        result = result << 48;
        if ((channel = (((first >> 32) & 0xFFFFL) - ((second >> 32) & 0xFFFFL))) < 0)
        {
            channel = 0;
        }
        result |= channel << 32;
        if ((channel = (((first >> 16) & 0xFFFFL) - ((second >> 16) & 0xFFFFL))) < 0)
        {
            channel = 0;
        }
        result |= channel << 16;
        if ((channel = ((first & 0xFFFFL) - (second & 0xFFFFL))) < 0)
        {
            channel = 0;
        }
        return result | channel;
    }

    /// <summary>
    /// Produces red, green, blue, alpha in that order, each 0..1, straight from the stored values
    /// with no gamma step.
    /// </summary>
    [HotPath]
    public static FloatVector4 ToFloatColor(long color) => new FloatVector4(PackedColor.GetRedFloat(color), PackedColor.GetGreenFloat(color), PackedColor.GetBlueFloat(color), PackedColor.GetAlphaFloat(color));

    /// <summary>
    /// Converts to integer HSV packed as hue from bit 32 up (0..393216, 65536 per sector),
    /// saturation in bits 16–31 and value in bits 0–15. Alpha is ignored.
    /// </summary>
    [HotPath]
    public static long ToHsv(long color)
    {
        var red = (int)((color >> 32) & 0xFFFFL);
        var green = (int)((color >> 16) & 0xFFFFL);
        var blue = (int)((color) & 0xFFFFL);
        int value;
        int saturation;
        int hue;
        // Each branch takes the largest channel as value and its distance to the smallest as
        // chroma, held in saturation for now. Hue is built as a sector offset times chroma plus
        // the signed difference of the other two channels: green-led colors centre on 2, blue-led
        // on 4 and red-led on 0.
        if (red <= green)
        {
            if (blue <= green)
            {
                value = green;
                saturation = (red <= blue) ? (green - red) : (green - blue);
                hue = (saturation << 1) + (blue - red);
            }
            else
            {
                value = blue;
                saturation = (blue - red);
                hue = (saturation << 2) + (red - green);
            }
        }
        else if (blue <= red)
        {
            value = red;
            hue = green - blue;
            // For a red-led color with blue above green the difference is negative, so six sectors
            // of chroma are added to land it in the last sector instead of below zero.
            if (green < blue)
            {
                saturation = (red - green);
                hue += saturation * 6;
            }
            else
            {
                saturation = (red - blue);
            }
        }
        else
        {
            value = blue;
            saturation = (blue - green);
            hue = (saturation << 2) + (red - green);
        }
        // Greys have chroma 0 and keep hue 0 and saturation 0, which also avoids dividing by zero.
        if (saturation > 0)
        {
            // Hue is shifted left 16, divided by chroma and rounded up, so pure green (0, 0xFFFF,
            // 0) gives 131070 * 65536 / 65535 = 131072, the start of sector 2. Saturation becomes
            // chroma relative to value, also rounded up, so a channel at zero with value 0xFFFF
            // gives saturation 0xFFFF.
            hue = (int)((((long)hue << 16) + saturation - 1L) / saturation);
            saturation = (int)(((saturation * (long)0xFFFF) + value - 1L) / value);
        }
        return ((long)hue) << 32 | (((long)saturation) << 16) | ((long)value);
    }

    /// <summary>
    /// Registers each color name with a packed 64-bit value in the alpha, red, green, blue layout
    /// and builds the binder, comparing values with ArrayUtil.LongEquality. Some names share a
    /// value, such as Aqua and Cyan.
    /// </summary>
    private static IBinder<long> CreateNamedColors()
    {
        IBuilder<long> colors = EnumFactory<long>.Create("Tinman.Colors", (TinmanModule)DiagnosticsModule.Instance, ArrayUtil.LongEquality, (ItemAction<long>)null, false);
        colors.Add("AliceBlue", -36206837628929L, null);
        colors.Add("AntiqueWhite", -12391707464202L, null);
        colors.Add("Aqua", -281470681743361L, null);
        colors.Add("Aquamarine", -221731981645685L, null);
        colors.Add("Azure", -36206574305281L, null);
        colors.Add("Beige", -24460211996873L, null);
        colors.Add("Bisque", -962818736L, null);
        colors.Add("Black", -281474976710656L, null);
        colors.Add("BlanchedAlmond", -726819767L, null);
        colors.Add("Blue", -281474976645121L, null);
        colors.Add("BlueViolet", -209937897635151L, null);
        colors.Add("Brown", -175569573706259L, null);
        colors.Add("BurlyWood", -75868538651130L, null);
        colors.Add("CadetBlue", -249261253502466L, null);
        colors.Add("Chartreuse", -221731981688832L, null);
        colors.Add("Chocolate", -100072131263661L, null);
        colors.Add("Coral", -3383421815L, null);
        colors.Add("CornflowerBlue", -245602119001908L, null);
        colors.Add("Cornsilk", -263342281L, null);
        colors.Add("Crimson", -80028095607919L, null);
        colors.Add("Cyan", -281470681743361L, null);
        colors.Add("DarkBlue", -281474976693736L, null);
        colors.Add("DarkCyan", -281473867824616L, null);
        colors.Add("DarkGoldenrod", -146560440139557L, null);
        colors.Add("DarkGray", -169799828019823L, null);
        colors.Add("DarkGreen", -281474429353984L, null);
        colors.Add("DarkKhaki", -138235783600733L, null);
        colors.Add("DarkMagenta", -208804130045416L, null);
        colors.Add("DarkOliveGreen", -255906404956345L, null);
        colors.Add("DarkOrange", -3168600064L, null);
        colors.Add("DarkOrchid", -191813102429548L, null);
        colors.Add("DarkRed", -208804130062336L, null);
        colors.Add("DarkSalmon", -52118118256174L, null);
        colors.Add("DarkSeaGreen", -204159110528488L, null);
        colors.Add("DarkSlateBlue", -263234050178536L, null);
        colors.Add("DarkSlateGray", -273473116826620L, null);
        colors.Add("DarkTurquoise", -281472325803207L, null);
        colors.Add("DarkViolet", -198122546354494L, null);
        colors.Add("DeepPink", -4264932687L, null);
        colors.Add("DeepSkyBlue", -281472739049473L, null);
        colors.Add("DimGray", -241711562742742L, null);
        colors.Add("DodgerBlue", -277818761674753L, null);
        colors.Add("Firebrick", -156164942199784L, null);
        colors.Add("FloralWhite", -189079791L, null);
        colors.Add("ForestGreen", -276972742114280L, null);
        colors.Add("Gainsboro", -80025051744457L, null);
        colors.Add("GhostWhite", -17257441918977L, null);
        colors.Add("Gold", -1376387072L, null);
        colors.Add("Goldenrod", -84132498373709L, null);
        colors.Add("Gray", -220717442255038L, null);
        colors.Add("Green", -281474049638400L, null);
        colors.Add("GreenYellow", -163848707438777L, null);
        colors.Add("Honeydew", -36206574313711L, null);
        colors.Add("HotPink", -3688205097L, null);
        colors.Add("IndianRed", -109637170488474L, null);
        colors.Add("Indigo", -261670882494171L, null);
        colors.Add("Ivory", -8431L, null);
        colors.Add("Khaki", -36207470689501L, null);
        colors.Add("Lavender", -58743164046150L, null);
        colors.Add("LavenderBlush", -552474176L, null);
        colors.Add("LawnGreen", -224738572828672L, null);
        colors.Add("LemonChiffon", -189096887L, null);
        colors.Add("LightBlue", -163850053039470L, null);
        colors.Add("LightCoral", -36209942186174L, null);
        colors.Add("LightCyan", -71661529333761L, null);
        colors.Add("LightGoldenrodYellow", -12391169743620L, null);
        colors.Add("LightGray", -98120025069886L, null);
        colors.Add("LightGreen", -202972187310235L, null);
        colors.Add("LightPink", -2285860732L, null);
        colors.Add("LightSalmon", -2785136174L, null);
        colors.Add("LightSeaGreen", -277405730576664L, null);
        colors.Add("LightSkyBlue", -213276835056454L, null);
        colors.Add("LightSlateGray", -229547764657780L, null);
        colors.Add("LightSteelBlue", -159272196326657L, null);
        colors.Add("LightYellow", -16686L, null);
        colors.Add("Lime", -281470681808896L, null);
        colors.Add("LimeGreen", -272495873030102L, null);
        colors.Add("Linen", -12391533131118L, null);
        colors.Add("Magenta", -4294901761L, null);
        colors.Add("Maroon", -220718369341440L, null);
        colors.Add("MediumAquamarine", -244071779440920L, null);
        colors.Add("MediumBlue", -281474976670647L, null);
        colors.Add("MediumOrchid", -143266833914174L, null);
        colors.Add("MediumPurple", -199350211070633L, null);
        colors.Add("MediumSeaGreen", -268755642471866L, null);
        colors.Add("MediumSlateBlue", -225725706609952L, null);
        colors.Add("MediumSpringGreen", -281470870859079L, null);
        colors.Add("MediumTurquoise", -263231512143212L, null);
        colors.Add("MediumVioletRed", -120718613595125L, null);
        colors.Add("MidnightBlue", -278739040786053L, null);
        colors.Add("MintCream", -24459838753606L, null);
        colors.Add("MistyRose", -962805568L, null);
        colors.Add("Moccasin", -962824630L, null);
        colors.Add("NavajoWhite", -1157666054L, null);
        colors.Add("Navy", -281474976696510L, null);
        colors.Add("OldLace", -4995420206446L, null);
        colors.Add("Olive", -220717442269184L, null);
        colors.Add("OliveDrab", -240091805055923L, null);
        colors.Add("Opaque0", 281474976710655L, null);
        colors.Add("Opaque05", 940689372167012351L, null);
        colors.Add("Opaque10", 1881097269357314047L, null);
        colors.Add("Opaque15", 2749166097532977151L, null);
        colors.Add("Opaque20", 3689573994723278847L, null);
        colors.Add("Opaque25", 4629981891913580543L, null);
        colors.Add("Opaque30", 5570389789103882239L, null);
        colors.Add("Opaque35", 6438458617279545343L, null);
        colors.Add("Opaque40", 7378866514469847039L, null);
        colors.Add("Opaque45", 8319274411660148735L, null);
        colors.Add("Opaque50", -9187061764859101185L, null);
        colors.Add("Opaque55", -8318992936683438081L, null);
        colors.Add("Opaque60", -7378585039493136385L, null);
        colors.Add("Opaque65", -6438177142302834689L, null);
        colors.Add("Opaque70", -5497769245112532993L, null);
        colors.Add("Opaque75", -4629700416936869889L, null);
        colors.Add("Opaque80", -3689292519746568193L, null);
        colors.Add("Opaque85", -2748884622556266497L, null);
        colors.Add("Opaque90", -1808476725365964801L, null);
        colors.Add("Opaque95", -940407897190301697L, null);
        colors.Add("Orange", -2678980608L, null);
        colors.Add("OrangeRed", -4039376896L, null);
        colors.Add("Orchid", -84133418390491L, null);
        colors.Add("PaleGoldenrod", -40815903349016L, null);
        colors.Add("PaleGreen", -193093291388831L, null);
        colors.Add("PaleTurquoise", -160808493327648L, null);
        colors.Add("PaleVioletRed", -82089013982543L, null);
        colors.Add("PapayaWhip", -587748778L, null);
        colors.Add("PeachPuff", -1283752910L, null);
        colors.Add("Peru", -109636622807878L, null);
        colors.Add("Pink", -2031052574L, null);
        colors.Add("Plum", -77956441523943L, null);
        colors.Add("PowderBlue", -159271365719406L, null);
        colors.Add("Purple", -220718369327294L, null);
        colors.Add("Red", -4294967296L, null);
        colors.Add("RosyBrown", -139924559804847L, null);
        colors.Add("RoyalBlue", -266596603215680L, null);
        colors.Add("SaddleBrown", -208803874471509L, null);
        colors.Add("Salmon", -12394348532972L, null);
        colors.Add("SandyBrown", -26837656199694L, null);
        colors.Add("SeaGreen", -273785876375450L, null);
        colors.Add("SeaShell", -373237024L, null);
        colors.Add("Sienna", -182527157729608L, null);
        colors.Add("Silver", -133107362527504L, null);
        colors.Add("SkyBlue", -213276835064659L, null);
        colors.Add("SlateBlue", -240908571468727L, null);
        colors.Add("SlateGray", -235865791903899L, null);
        colors.Add("Snow", -189074246L, null);
        colors.Add("SoylentGreen", -216525190460984L, null);
        colors.Add("SpringGreen", -281470681794987L, null);
        colors.Add("SteelBlue", -264234019228457L, null);
        colors.Add("Tan", -100070777732317L, null);
        colors.Add("Teal", -281474049624254L, null);
        colors.Add("Thistle", -88190620815414L, null);
        colors.Add("Tomato", -3759075295L, null);
        colors.Add("Turquoise", -267040685121159L, null);
        colors.Add("Violet", -40818410399008L, null);
        colors.Add("Wheat", -24460996414618L, null);
        colors.Add("White", -1L, null);
        colors.Add("WhiteSmoke", -24460211983936L, null);
        colors.Add("Yellow", -65536L, null);
        colors.Add("YellowGreen", -190517832251350L, null);
        colors.Add("Zero", 0L, null);
        return colors.Build(false, false);
    }

    /// <summary>
    /// Maps the short names Blend, Mul, Add and Sub to ColorOperation values; no equality comparer
    /// is passed, unlike the named-color binder.
    /// </summary>
    private static IBinder<ColorOperation> CreateColorOperations()
    {
        IBuilder<ColorOperation> operations = EnumFactory<ColorOperation>.Create("Tinman.ColorOp", (TinmanModule)DiagnosticsModule.Instance, (Equality<ColorOperation>)null, (ItemAction<ColorOperation>)null, false);
        operations.Add("Blend", ColorOperation.Blend, null);
        operations.Add("Mul", ColorOperation.Multiply, null);
        operations.Add("Add", ColorOperation.Add, null);
        operations.Add("Sub", ColorOperation.Subtract, null);
        return operations.Build(false, false);
    }

    /// <summary>
    /// Holds the named-color binder made by CreateNamedColors; the NamedColors property reads it
    /// through GetInstance.
    /// </summary>
    private static readonly SingletonBase<IBinder<long>> namedColorsInstance = new FactorySingleton<IBinder<long>>(new FactoryMethod<IBinder<long>>(PackedColor.CreateNamedColors));

    /// <summary>
    /// Holds the operation binder made by CreateColorOperations; the ColorOperations property reads
    /// it through GetInstance.
    /// </summary>
    private static readonly SingletonBase<IBinder<ColorOperation>> colorOperationsInstance = new FactorySingleton<IBinder<ColorOperation>>(new FactoryMethod<IBinder<ColorOperation>>(PackedColor.CreateColorOperations));

    /// <summary>
    /// Holds 24-bit RGB entries that FromPaletteIndex reads through FromRgb24. There are 20, so the
    /// first pick in FromPaletteIndex uses index modulo 20.
    /// </summary>
    private static readonly int[] paletteColors =
    {
            16757504,
            8404597,
            16738304,
            10927575,
            12648480,
            13541986,
            8482918,
            32052,
            16152206,
            21386,
            16743004,
            5453690,
            16748032,
            11741265,
            16041984,
            8329229,
            9677312,
            5845781,
            15809043,
            2305046
        };
}
