/// <summary>
/// Encodes each char as two bytes, high byte first, and decodes each pair back to a value from 0 to
/// 0xFFFF.
/// </summary>
internal sealed class Utf16BeCharset : TextEncoding
{
	public override int CharSize => 2;

	public override string WebName => "UTF-16BE";

	public override int ReadChar(ByteBuffer buffer)
	{
		if (buffer.Remaining < 2)
		{
			return -1;
		}
		int value = buffer.ReadShort(ByteOrder.BigEndian);
		// Masking drops sign extension from the short, e.g. 0xFFFE stays 65534.
		return value & 0xFFFF;
	}

	public override int ReadCharFromStream(BinaryStream stream)
	{
		int high = stream.ReadByte();
		if (high == -1)
		{
			return -1;
		}
		int low = stream.ReadByte();
		if (low == -1)
		{
			return -1;
		}
		// Bytes 0x00 0x41 give 0x0041.
		return (high << 8) | low;
	}

	public override int GetCharByteCount(char value)
	{
		return 2;
	}

	public override int WriteChar(char value, ByteBuffer buffer)
	{
		if (buffer.Remaining < 2)
		{
			// Returns the negative of the two bytes needed, writing nothing.
			return -2;
		}
		buffer.WriteShort((short)value, ByteOrder.BigEndian);
		return 2;
	}

	public override int WriteCharToStream(char value, BinaryStream stream)
	{
		stream.WriteByte((sbyte)(value >> 8));
		stream.WriteByte((sbyte)value);
		return 2;
	}
}
