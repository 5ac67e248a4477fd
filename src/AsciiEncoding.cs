/// <summary>
/// Decodes and encodes 7-bit ASCII at one byte per character, to and from a ByteBuffer or a
/// BinaryStream. Any byte at or above 128 decodes to 63, which is '?'. Any character above 127
/// encodes as that same byte.
/// </summary>
internal sealed class AsciiEncoding : SingleByteEncoding {
    public override string WebName => "US-ASCII";

    public override int ReadChar(ByteBuffer buffer)
    {
        if (!buffer.HasRemaining)
        {
            return -1;
        }
        sbyte value;
        // ReadByte gives a signed byte, so the values 128 to 255 come back negative. For example,
        // 0x80 reads as -128 and becomes '?'.
        if ((value = buffer.ReadByte()) < 0)
        {
            return 63;
        }
        return value;
    }

    public override int ReadCharFromStream(BinaryStream stream)
    {
        int value = stream.ReadByte();
        // -1 marks the end of the stream and is passed through, so callers can tell it apart from
        // data.
        if (value == -1)
        {
            return -1;
        }
        if (value >= 128)
        {
            return 63;
        }
        return value;
    }

    public override char ToChar(int code)
    {
        if (code < 0 || code >= 128)
        {
            return '?';
        }
        return (char)code;
    }

    public override int WriteChar(char character, ByteBuffer buffer)
    {
        if (!buffer.HasRemaining)
        {
            return -1;
        }
        // Returns 1 as the count of bytes written; a full buffer returns -1 and writes nothing.
        buffer.PutByte(character <= 127 ? (sbyte)character : (sbyte)63);
        return 1;
    }

    public override int WriteCharToStream(char character, BinaryStream stream)
    {
        stream.WriteByte(character <= 127 ? (sbyte)character : (sbyte)63);
        return 1;
    }

    public override int ToCode(char character)
    {
        if (character > 127)
        {
            return 63;
        }
        return (sbyte)character;
    }

    public override int GetCharByteCount(char character)
    {
        return 1;
    }
}
