/// <summary>
/// Writes bytes as base-85 text to a borrowed Base85Encoding, as a forward-only stream. Bytes
/// collect in the pending buffer. When it fills, on flush, or at finish, EncodePending turns each
/// whole eight bytes into ten digits and moves any leftover bytes to the front. FinishWrite encodes
/// the final partial group with fewer digits, and EncodeGroup breaks the text into lines of
/// lineWidth characters when lineWidth is positive. The digit mapping is the inverse of
/// Base85DecodeStream.Base85Digit, which reads this output back.
/// </summary>
internal sealed class Base85EncodeStream
    : WriteonlyDataStreamBase
{
    [Borrowed]
    private ByteBuffer pending;
    /// <summary>
    /// Scratch space for one group, filled from the last digit backwards.
    /// </summary>
    private char[] digits;
    /// <summary>
    /// Number of characters already written on the current output line, used for wrapping.
    /// </summary>
    private int column;
    private readonly int lineWidth;
    private string lineSeparator;
    private long position;
    [Borrowed]
    private Base85Encoding target;

    public override bool CanSeek =>
        false;
    public override long Length =>
        0L;
    public override FilePath Name =>
        target.Name;

    public override long Position
    {
        get => position;
        set
        {
            if (position != value)
                throw ArchiveIoException.ForAccessDenied(
                    "DataStream_Base85_Encode.Position",
                    Name);
        }
    }

    public override void FlushOutput()
    {
        EncodePending();
        target.Flush();
    }

    /// <summary>
    /// Copies the whole buffer into pending and encodes pending each time it is full, to make room.
    /// </summary>
    public override void WriteBuffer(
        ByteBuffer buffer)
    {
        int count;
        while ((count = buffer.Remaining) > 0)
        {
            count = MathUtil.Min(
                count,
                FreeSpace());
            buffer.PutBuffer(
                pending,
                count);
            position += count;
        }
    }

    public override void WriteByte(
        sbyte value)
    {
        // A full buffer is encoded first, which leaves fewer than eight bytes at its front.
        if (!pending.HasRemaining)
            EncodePending();
        pending.PutByte(
            value);
        position++;
    }

    /// <summary>
    /// Errors from Finish are logged, not thrown, so the target and the buffer are still released.
    /// </summary>
    protected override void ReleaseResources()
    {
        try
        {
            Finish();
        }
        catch (ArchiveIoException ex)
        {
            if (Logger.IsEnabled(
                    DisposableBase.TypeTag))
            {
                Logger.Warn(
                    DisposableBase.TypeTag,
                    ex);
            }
        }
        target?.Dispose();
        target = null;
        pending?.Dispose();
        pending = null;
        digits = null;
        lineSeparator = null;
        base.ReleaseResources();
    }

    protected override void FinishWrite()
    {
        EncodePending();
        // After EncodePending at most seven bytes remain. None means the data ended on a group
        // boundary, so no short group is written.
        if (pending.Position == 0)
            return;
        pending.Flip();
        int count = pending.Remaining;
        long value = 0L;
        // Packs the leftover bytes big-endian into the low end of value; for example, the bytes 1
        // and 2 give 258.
        for (int i = 0; i < count; i++)
            value = (value << 8) | (pending.ReadByte() & 0xFF);
        // Up to four bytes, n bytes need n+1 digits. Above that they need n+2, because 85^6 is
        // below 2^40. So 3 bytes give 4 digits and 5 bytes give 7, matching the lengths the
        // decoder accepts.
        if (count > 4) EncodeGroup(
            value,
            count + 2);
        else EncodeGroup(
            value,
            count + 1);
    }

    internal Base85EncodeStream(
        [Borrowed] Base85Encoding target,
        int lineWidth,
        FormatOptions options)
    {
        this.target = target;
        this.lineWidth = lineWidth;
        pending = ByteBuffer.Allocate(
            1024);
        digits = new char[10];
        lineSeparator = CharCategories.GetLineSeparator(
            options);
    }

    /// <summary>
    /// Inverse of Base85Digit; a digit outside 0 to 84 gives '\0'.
    /// </summary>
    internal static char EncodeDigit(
        int digit) =>
        digit is > 0  and < 4  ? (char)(digit + '"') :
        digit is > 3  and < 11 ? (char)(digit + '$') :
        digit is > 10 and < 23 ? (char)(digit + '%') :
        digit is > 23 and < 53 ? (char)(digit + '\'') :
        digit is > 54 and < 85 ? (char)(digit + '*') :
        digit is 0 ? '!' :
        digit is 23 ? '=' :
        digit is 53 ? '^' :
        digit is 54 ? '_' :
        '\0';

    /// <summary>
    /// Encodes every whole eight-byte group in pending. It then copies the remaining zero to seven
    /// bytes to the start and sets the position after them, so later writes append to them.
    /// </summary>
    private void EncodePending()
    {
        if (pending.Position == 0)
            return;
        pending.Flip();
        while (pending.Remaining >= 8)
            EncodeGroup(
                pending.ReadLong(
                    ByteOrder.BigEndian),
                10);
        int offset = pending.Position;
        int left = pending.Remaining;
        pending.Rewind();
        if (left == 0)
            return;
        pending.CopyRange(
            offset,
            pending,
            0,
            left);
        pending.Position = left;
    }

    private int FreeSpace()
    {
        int space;
        if ((space = pending.Remaining) != 0)
            return space;
        EncodePending();
        return
            pending.Remaining;
    }

    /// <summary>
    /// Produces exactly digitCount digits, most significant first. It uses unsigned division so an
    /// eight-byte value with its top bit set still encodes correctly.
    /// </summary>
    private void EncodeGroup(
        long value,
        int digitCount)
    {
        int total = digitCount;
        while (digitCount-- > 0)
        {
            digits[digitCount] = EncodeDigit(
                (int)MathUtil.RemainderUnsigned(
                    value,
                    85L));
            value = MathUtil.DivideUnsigned(
                value,
                85L);
        }
        // Wrapping can split a group across lines. Example: with lineWidth 76 and column 70, a
        // ten-digit group writes 6 digits, the separator, then 4, and column becomes 4.
        if (lineWidth > 0 &&
            column + total > lineWidth)
        {
            digitCount = lineWidth - column;
            target.Write(
                digits,
                0,
                digitCount);
            target.Write(
                lineSeparator);
            column = total - digitCount;
            target.Write(
                digits,
                digitCount,
                column);
        }
        else
        {
            target.Write(
                digits,
                0,
                total);
            column += total;
        }
    }
}
