internal sealed class CharArrayBuilder : IBufferProvider<char[]>
{
private char[] buffer;

private int length;

private int free;

/// <summary>
/// Gets underlying character array.
/// </summary>
public char[] Buffer => buffer;

/// <summary>
/// Gets number of characters in the underlying array.
/// </summary>
public int Length => length;

/// <summary>
/// Constructs new builder.
/// </summary>
/// <param name="capacity">Inital buffer capacity.</param>
public CharArrayBuilder(int capacity=0x20)
{
    capacity = MathUtil.Max(0, capacity);
    if(capacity>0)
    {
        buffer = new char[capacity];
    }
    // free tracks the unused capacity after length. Every write must decrement it so that
    // EnsureCapacity stays accurate.
    free = capacity;
}

/// <summary>
/// Appends a character a number of times to the buffer.
/// </summary>
/// <param name="value">Character to append.</param>
/// <param name="count">Number of copies to add.</param>
/// <returns>this</returns>
public CharArrayBuilder Append(char value, int count = 1)
{
    if(count<=0)
    {
        return this;
    }
    EnsureCapacity(count);
    while(count-->0)
    {
        buffer[length++] = value;
        free--;
    }
    return this;
}

/// <summary>
/// Appends a string to the buffer.
/// </summary>
/// <param name="value">String to append.</param>
/// <returns>this</returns>
public CharArrayBuilder Append(string value)
{
    if(value == null)
        return this;
    var count = value.Length;
    if(count<=0)
        return this;
    EnsureCapacity(count);
    for(var i=0; i<count; i++)
    {
        buffer[length++] = value[i];
    }
    free -= count;
    return this;
}

/// <summary>
/// Appends part of string to the buffer.
/// </summary>
/// <param name="value">String to append.</param>
/// <param name="startIndex">Starting position inside the string.</param>
/// <param name="count">Number of characters to append.</param>
/// <returns>this</returns>
public CharArrayBuilder Append(string value, int startIndex, int count)
{
    if(value == null)
        return this;
    if(count==0)
        return this;
    EnsureCapacity(count);
    for(var i=0; i<count; i++)
    {
        buffer[length++] = value[startIndex+i];
    }
    free -= count;
    return this;
}

public CharArrayBuilder Append(bool value)
{
    return Append(TextBuilder.BoolToText(value, "true", "false"));
}

public CharArrayBuilder Append(object value)
{
    if(value == null)
    {
        Append("null");
    }
    else
    {
        Append(value.ToString());
    }
    return this;
}

public CharArrayBuilder Append(long value, NumberStyle format=0)
{
    // The low 6 bits hold the minimum digit count minus one. Bits 10 to 25 hold the scale exponent
    // biased by 0x8000; a raw 0 means no scaling.
    var lead = ((int)format&0x3F)+1;
    var zoom = ((int)format&0x3FFFC00)>>10;
    if(zoom != 0)
    {
        zoom -= 0x8000;
    }
    switch(format & NumberStyle.RadixMask)
    {
    case NumberStyle.Hex:
        // The capacity is reserved before the digit writers run, because they index the buffer
        // directly without checking its size.
        EnsureCapacity(16);
        AppendHex(value, lead);
        break;
    case NumberStyle.Oct:
        EnsureCapacity(22);
        AppendOctal(value, lead);
        break;
    default:
        if(zoom == 0)
        {
            EnsureCapacity(MathUtil.Max(20, lead+1));
            AppendDecimal(value, lead);
        }
        else
        {
            EnsureCapacity(MathUtil.Max(26, lead+2));
            AppendScaled(value, lead, zoom);
        }
        break;
    }
    return this;
}

public CharArrayBuilder Append(double value, NumberStyle format=0)
{
    if(MathUtil.IsNaN(value))
    {
        Append("NaN");
        return this;
    }
    if(MathUtil.IsPositiveInfinity(value))
    {
        Append("+Inf");
        return this;
    }
    if(MathUtil.IsNegativeInfinity(value))
    {
        Append("-Inf");
        return this;
    }
    format = format & NumberStyle.PrecisionMask;
    Append(StringUtil.kod(value, format==NumberStyle.Fixed || format==NumberStyle.PrecisionMask, format==NumberStyle.PrecisionMask || format==NumberStyle.Sci));
    return this;
}

public CharArrayBuilder Clear()
{
    length = 0;
    free = (buffer == null) ? 0 : buffer.Length;
    return this;
}

public CharArrayBuilder Append(int count=1)
{
    return AppendRepeated(0, count);
}

public CharArrayBuilder AppendRepeated(FormatOptions ch, int count=1)
{
    while(count-->0)
    {
        Append(CharCategories.GetLineSeparator(ch));
    }
    return this;
}

public SpanTemplate BeginSpan(string source)
{
    return new SpanTemplate(source, this);
}

public void Remove(int startIndex, int count)
{
    ArrayUtil.Copy(buffer, startIndex+count, buffer, startIndex, this.Length-startIndex-count);
    length -= count;
}

/// <summary>
/// Formats the buffer.
/// </summary>
/// <returns>Buffer contents.</returns>
public override string ToString()
{
    if(buffer == null)
        return "";
    return StringUtil.StringOf(buffer, 0, length);
}

private void AppendDecimal(long value, int size)
{
    unchecked
    {
        if(value<0)
        {
            buffer[length++] = '-';
            free--;
            // Negating long.MinValue overflows back to a negative number, so its digits are
            // written out literally. That is 19 digits, and with the sign already counted, free is
            // reduced by 20 in total.
            value = -value;
            if(value<0)
            {
                buffer[length++] = '9';
                buffer[length++] = '2';
                buffer[length++] = '2';
                buffer[length++] = '3';
                buffer[length++] = '3';
                buffer[length++] = '7';
                buffer[length++] = '2';
                buffer[length++] = '0';
                buffer[length++] = '3';
                buffer[length++] = '6';
                buffer[length++] = '8';
                buffer[length++] = '5';
                buffer[length++] = '4';
                buffer[length++] = '7';
                buffer[length++] = '7';
                buffer[length++] = '5';
                buffer[length++] = '8';
                buffer[length++] = '0';
                buffer[length++] = '8';
                free -= 20;
                return;
            }
        }
        else if(value == 0)
        {
            // The do/while writes at least one zero even when size is 0.
            do
            {
                buffer[length++] = '0';
                free--;
            }
            while(--size>0);
            return;
        }
        var digits = MathUtil.DecimalLength(value);
        var divisor = MathUtil.Pow10(digits-1);
        // Zero padding counts only the digits beyond the number's own length.
        size = MathUtil.Max(0, size-digits);
        free -= size;
        while(size-->0)
        {
            buffer[length++] = '0';
        }

        while(divisor>0)
        {
            var digit = (int)(value/divisor%10);
            divisor /= 10;
            buffer[length++] = (char)(0x30+digit);
            free--;
        }
    }
}

private void AppendScaled(long value, int size, int exponent)
{
    unchecked
    {
        long divisor;
        long digit;
        long magnitude;
        if((magnitude = value) < 0)
        {
            magnitude = -magnitude;
        }

        int zeros;
        var digits = MathUtil.DecimalLength(magnitude);

        // power is the decimal exponent of the leading digit. For example, 12345 with exponent -2
        // gives power 2, which prints as 123.45.
        var power = exponent + digits - 1;
        var powerDigits = MathUtil.DecimalLength((long) power);

        if((zeros = exponent) < 0)
        {
            zeros = MathUtil.Max(0, -power);
        }

        if(zeros+digits<=size)
        {
            zeros = 0;
        }
        else if(exponent<0)
        {
            zeros++;
        }

        // Plain notation is used unless more than 2+powerDigits padding zeros would be needed.
        // Otherwise the value is written as d.dddE±p.
        if(zeros < 3+powerDigits)
        {
            if(value<0)
            {
                buffer[length++] = '-';
                free--;
            }
            if(power<0)
            {
                buffer[length++] = '0';
                buffer[length++] = '.';
                // For example, value 5 with exponent -3 gives power -3 and prints as 0.005.
                var count = -power-1;
                free -= count+2;
                while(count-->0)
                {
                    buffer[length++] = '0';
                }
                AppendDecimal(magnitude, 0);
                return;
            }
            if(exponent>=0)
            {
                AppendDecimal(magnitude, 0);
                var count = exponent;
                free -= count;
                while(count-->0)
                {
                    buffer[length++] = '0';
                }
                return;
            }
            divisor = MathUtil.Pow10(-exponent);
            digit = magnitude/divisor;
            magnitude -= digit*divisor;
            AppendDecimal(digit, 0);
            if(magnitude==0)
            {
                return;
            }
            buffer[length++] = '.';
            free--;
            do
            {
                divisor /= 10;
                digit = magnitude/divisor;
                magnitude -= digit*divisor;
                buffer[length++] = (char)(0x30+digit);
                free--;
            }
            while(magnitude>0 && divisor>=10);
            return;
        }
        if(value<0)
        {
            buffer[length++] = '-';
            free--;
        }
        divisor = MathUtil.Pow10(digits-1);
        digit = magnitude/divisor;
        magnitude -= digit*divisor;
        AppendDecimal(digit, 0);
        buffer[length++] = '.';
        free--;
        while(magnitude>0 && divisor>1)
        {
            divisor /= 10;
            digit = (int) (magnitude/divisor);
            magnitude -= digit*divisor;
            buffer[length++] = (char)(0x30+digit);
            free--;
        }
        buffer[length++] = 'E';
        free--;
        if(power>=0)
        {
            buffer[length++] = '+';
            free--;
        }
        AppendDecimal(power, 0);
    }
}

private void AppendHex(long value, int size)
{
    unchecked
    {
        // size becomes the number of leading nibble positions that may be dropped. The remaining
        // positions are always printed, zeros included.
        size = 17-size;
        bool leading = true;
        int i = 16;
        while(i-->0)
        {
            var digit = (int) (value>>((i<<2)) & 0xFL);
            value &= ~(0xFL<<(i<<2));
            size--;
            if(digit==0 && leading && size>0)
            {
                continue;
            }
            if(digit<0xA)
            {
                buffer[length++] = (char)(0x30+digit);
                free--;
            }
            else
            {
                // 0x37 plus 10 gives 'A', so hex digits are uppercase.
                buffer[length++] = (char)(0x37+digit);
                free--;
            }
            leading = false;
        }
        if(leading)
        {
            buffer[length++] = '0';
            free--;
        }
    }
}

private void AppendOctal(long value, int size)
{
    unchecked
    {
        // 22 octal digits cover 64 bits; the top digit holds only the sign bit.
        size = 23-size;
        bool leading = true;
        int i = 22;
        while(i-->0)
        {
            var digit = (int) (value>>>(i*3) & 7L);
            value &= ~(7L<<(i*3));
            size--;
            if(digit==0 && leading && size>0)
            {
                continue;
            }
            buffer[length++] = (char)(0x30+digit);
            free--;
            leading = false;
        }
        if(leading)
        {
            buffer[length++] = '0';
            free--;
        }
    }
}

private void EnsureCapacity(int desiredSize)
{
    if(free>=desiredSize)
        return;
    // The new size covers at least length plus desiredSize. The long sum avoids int overflow
    // before the helper sees it.
    var newSize = ArrayUtil.Grow(length, length+(long)desiredSize, 5, 4);
    var newArray = new char[newSize];
    for(var i=0; i<length; i++)
    {
        newArray[i] = buffer[i];
    }
    buffer = newArray;
    free = newArray.Length - length;
}
}
