/// <summary>
/// Turns base-85 text read from a borrowed Base85Encoding into bytes, as a forward-only stream.
/// Reads take bytes from the decoded buffer. When that buffer runs dry, Fill decodes whole digit
/// groups into it until fewer than eight bytes of room remain or the text ends. DecodeGroup gathers
/// up to ten digits into a long and writes up to eight big-endian bytes; a shorter final group
/// gives fewer bytes. NextDigit skips every character that has no digit value, so line breaks in
/// the text are ignored.
/// </summary>
internal sealed class Base85DecodeStream
    : ReadonlyDataStreamBase
{
    /// <summary>
    /// Holds decoded bytes not yet handed out. Its position and limit bound the unread part, and
    /// Fill rewrites it only after it is empty.
    /// </summary>
    [Borrowed]
    private ByteBuffer decoded;
    /// <summary>
    /// Set once NextDigit reaches the end of the text at a point where a group may end. After that
    /// Fill decodes nothing more, so the stream reports end once the buffer drains.
    /// </summary>
    private bool endOfInput;
    /// <summary>
    /// Counts the bytes handed out and is kept only for Position.
    /// </summary>
    private long position;
    [Borrowed]
    private Base85Encoding source;

    public override bool CanSeek =>
        false;
    /// <summary>
    /// Zero, because the decoded size is not known before reading.
    /// </summary>
    public override long Length =>
        0L;
    public override FilePath Name =>
        source.Name;

    public override long Position
    {
        get => position;
        // The stream cannot seek: setting the current value is accepted and any other value
        // throws.
        set
        {
            if (position != value)
                throw ArchiveIoException.ForAccessDenied(
                    "DataStream_Base85_Decode.Position",
                    Name);
        }
    }

    /// <summary>
    /// Copies decoded bytes into the buffer's remaining space, refilling from the text as needed,
    /// and returns the count. It returns fewer bytes than requested, or zero, only when the text is
    /// exhausted.
    /// </summary>
    public override int ReadInto(
        ByteBuffer buffer)
    {
        int requested;
        int total = 0;
        while ((requested = buffer.Remaining) > 0)
        {
            int available;
            if ((available = Available()) == 0)
                break;
            requested = MathUtil.Min(
                requested,
                available);
            decoded.PutBuffer(
                buffer,
                requested);
            total += requested;
        }
        position += total;
        return total;
    }

    public override int ReadByte()
    {
        // Returns -1 at end of input; otherwise returns the next byte as 0 to 255.
        if (Available() == 0)
            return -1;
        position++;
        return decoded.ReadByte() & 0xFF;
    }

    protected override void ReleaseResources()
    {
        source?.Dispose();
        source = null;
        decoded?.Dispose();
        decoded = null;
        base.ReleaseResources();
    }

    internal Base85DecodeStream(
        [Borrowed] Base85Encoding source)
    {
        this.source = source;
        decoded = ByteBuffer.Allocate(
            807);
        // A zero limit makes the buffer look empty, so the first read goes through Fill.
        decoded.Limit = 0;
    }

    /// <summary>
    /// Maps a character to its digit from 0 to 84, or to -1 for a character outside the alphabet;
    /// it is the inverse of Base85EncodeStream.EncodeDigit. The ranges skip a few punctuation
    /// marks: for example '#' gives 1, '(' gives 4, '0' gives 11 and 'a' gives 55.
    /// </summary>
    internal static int Base85Digit(
        char c) =>
        c is > '"' and < '&'  ?
            c   - '"'       :
        c is > '\'' and < '/' ?
            c   - '$'       :
        c is > '/' and < '<'  ?
            c   - '%'       :
        c is > '>' and < '\\' ?
            c   - '\''      :
        c is > '`' and < '\u007f' ?
            c   - '*'       :
        c is '!'  ? 0  :
        c is '='  ? 23 :
        c is '^'  ? 53 :
        c is '_'  ? 54 :
                    -1;

    private ArchiveIoException CreateFormatError(
        string message) =>
        ArchiveIoException.ForInvalidFile(
            message,
            source.Name,
            "B85",
            null);

    /// <summary>
    /// Decodes into the emptied buffer. Keeping eight bytes of room before each group means a full
    /// ten-digit group always fits. Returns the number of bytes now readable, which is zero once
    /// the text is used up.
    /// </summary>
    private int Fill()
    {
        decoded.Rewind();
        while (!endOfInput &&
            decoded.Remaining >= 8)
            DecodeGroup();
        decoded.Flip();
        return decoded.Remaining;
    }

    private int Available()
    {
        int available;
        if ((available = decoded.Remaining) > 0)
            return available;
        return
            Fill();
    }

    /// <summary>
    /// Returns the next digit, skipping characters that are not in the alphabet. At end of text it
    /// returns -1 and marks end of input when a group may stop there; when a digit is still
    /// required, it throws a format error instead.
    /// </summary>
    private int NextDigit(
        bool allowEnd)
    {
        int c;
        while ((c = source.ReadChar()) >= 0)
        {
            int digit;
            if ((digit = Base85Digit(
                     (char)c)) >= 0)
                return digit;
        }
        if (allowEnd)
        {
            endOfInput = true;
            return -1;
        }
        throw CreateFormatError("DataStream_Base85_Decode.Digit85");
    }

    /// <summary>
    /// A full group is ten digits holding eight bytes, since 85^10 exceeds 2^64. A shorter final
    /// group gives a fixed byte count: 2 digits give 1 byte, 3 give 2, 4 give 3, 5 give 4, 7 give
    /// 5, 8 give 6 and 9 give 7. One or six digits is malformed, so the second and sixth digits are
    /// read with allowEnd false, and an end before the first digit writes nothing.
    /// </summary>
    private void DecodeGroup()
    {
        long value;
        if ((value = NextDigit(
                 true)) < 0)
            return;
        value = value * 85L + NextDigit(
                  false);
        int digit;
        if ((digit = NextDigit(
                 true)) < 0)
        {
            // Example: the digits 1 and 2 give 1*85+2 = 87, written as the single byte 87.
            decoded.PutByte(
                (sbyte)value);
            return;
        }
        value = value * 85L + digit;
        if ((digit = NextDigit(
                 true)) < 0)
        {
            decoded.WriteShort(
                (short)value,
                ByteOrder.BigEndian);
            return;
        }
        value = value * 85L + digit;
        if ((digit = NextDigit(
                 true)) < 0)
        {
            // Four digits carry three bytes: first the byte from bits 16 to 23, then a big-endian
            // short for the rest.
            decoded.PutByte(
                (sbyte)(value >> 16));
            decoded.WriteShort(
                (short)value,
                ByteOrder.BigEndian);
            return;
        }
        value = value * 85L + digit;
        if ((digit = NextDigit(
                 true)) < 0)
        {
            // Five digits carry four bytes as a big-endian int, because 85^5 is just above 2^32.
            decoded.WriteInt(
                (int)value,
                ByteOrder.BigEndian);
            return;
        }
        value = value * 85L + digit;
        value = value * 85L + NextDigit(
                  false);
        if ((digit = NextDigit(
                 true)) < 0)
        {
            decoded.PutByte(
                (sbyte)(value >> 32));
            decoded.WriteInt(
                (int)value,
                ByteOrder.BigEndian);
            return;
        }
        value = value * 85L + digit;
        if ((digit = NextDigit(
                 true)) < 0)
        {
            decoded.WriteShort(
                (short)(value >> 32),
                ByteOrder.BigEndian);
            decoded.WriteInt(
                (int)value,
                ByteOrder.BigEndian);
            return;
        }
        value = value * 85L + digit;
        if ((digit = NextDigit(
                 true)) < 0)
        {
            decoded.PutByte(
                (sbyte)(value >> 48));
            decoded.WriteShort(
                (short)(value >> 32),
                ByteOrder.BigEndian);
            decoded.WriteInt(
                (int)value,
                ByteOrder.BigEndian);
            return;
        }
        value = value * 85L + digit;
        decoded.WriteLong(
            value,
            ByteOrder.BigEndian);
    }
}
