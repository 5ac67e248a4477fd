/// <summary>
/// Encodes each char as two bytes, low byte first, and decodes each pair back to a value from 0 to
/// 0xFFFF; a read with fewer than two bytes available returns -1.
/// </summary>
internal sealed class Utf16LeCharset : TextEncoding
{
	public override int CharSize => 2;

	public override string WebName => "UTF-16LE";

	public override int ReadChar(ByteBuffer buffer)
	{
		if (buffer.Remaining < 2)
		{
			return -1;
		}
		int value = buffer.ReadShort(ByteOrder.LittleEndian);
		return value & 0xFFFF;
	}

	public override int ReadCharFromStream(BinaryStream stream)
	{
		int low = stream.ReadByte();
		if (low == -1)
		{
			return -1;
		}
		int high = stream.ReadByte();
		if (high == -1)
		{
			return -1;
		}
		// Bytes 0x41 0x00 give 0x0041.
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
			// Returns -2, the negative of the bytes needed, when the buffer is short.
			return -2;
		}
		buffer.WriteShort((short)value, ByteOrder.LittleEndian);
		return 2;
	}

	public override int WriteCharToStream(char value, BinaryStream stream)
	{
		stream.WriteByte((sbyte)value);
		stream.WriteByte((sbyte)(value >> 8));
		return 2;
	}
}
