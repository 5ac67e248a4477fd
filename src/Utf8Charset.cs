/// <summary>
/// Converts between chars and UTF-8 byte sequences of one to three bytes; a four-byte sequence is
/// read whole but decoded as the fixed value 65023. CharSize is 0, unlike the fixed 2 of the UTF-16
/// classes.
/// </summary>
internal sealed class Utf8Charset : TextEncoding
{
	public override int CharSize => 0;

	public override string WebName => "UTF-8";

	public override int ReadChar(ByteBuffer buffer)
	{
		if (!buffer.HasRemaining)
		{
			return -1;
		}
		int first = buffer.ReadByte();
		first &= 0xFF;
		// Lead bytes below 192 are returned unchanged as single-byte characters.
		if (first < 192)
		{
			return first;
		}
		// A truncated sequence returns -1 after the bytes already read are consumed.
		if (!buffer.HasRemaining)
		{
			return -1;
		}
		int second = buffer.ReadByte();
		second &= 0xFF;
		if (first < 224)
		{
			// E.g. 0xC3 0xA9: (3 << 6) | 0x29 = 0xE9.
			return ((first & 0x1F) << 6) | (second & 0x3F);
		}
		if (!buffer.HasRemaining)
		{
			return -1;
		}
		int third = buffer.ReadByte();
		third &= 0xFF;
		if (first < 240)
		{
			// E.g. 0xE2 0x82 0xAC: (2 << 12) | (2 << 6) | 0x2C = 0x20AC.
			return ((first & 0xF) << 12) | ((second & 0x3F) << 6) | (third & 0x3F);
		}
		if (!buffer.HasRemaining)
		{
			return -1;
		}
		buffer.ReadByte();
		return 65023;
	}

	public override int ReadCharFromStream(BinaryStream stream)
	{
		int first = stream.ReadByte();
		if (first < 0)
		{
			return -1;
		}
		if (first < 192)
		{
			return first;
		}
		int second = stream.ReadByte();
		if (second < 0)
		{
			return -1;
		}
		if (first < 224)
		{
			return ((first & 0x1F) << 6) | (second & 0x3F);
		}
		int third = stream.ReadByte();
		if (third < 0)
		{
			return -1;
		}
		if (first < 240)
		{
			return ((first & 0xF) << 12) | ((second & 0x3F) << 6) | (third & 0x3F);
		}
		if (stream.ReadByte() < 0)
		{
			return -1;
		}
		return 65023;
	}

	public override int GetCharByteCount(char value)
	{
		if (value <= '\u007f')
		{
			return 1;
		}
		if (value <= '\u07ff')
		{
			return 2;
		}
		// Every char above 0x7FF, surrogates included, counts as three bytes, matching WriteChar.
		return 3;
	}

	public override int WriteChar(char value, ByteBuffer buffer)
	{
		if (value <= '\u007f')
		{
			if (buffer.Remaining < 1)
			{
				return -1;
			}
			buffer.PutByte((sbyte)value);
			return 1;
		}
		if (value <= '\u07ff')
		{
			if (buffer.Remaining < 2)
			{
				// Nothing is written when space is short; the result is the negative of the bytes
				// needed.
				return -2;
			}
			buffer.PutByte((sbyte)(192 | (value >> 6)));
			buffer.PutByte((sbyte)(128 | (value & 0x3F)));
			return 2;
		}
		if (buffer.Remaining < 3)
		{
			return -3;
		}
		buffer.PutByte((sbyte)(0xE0 | (value >> 12)));
		buffer.PutByte((sbyte)(128 | ((value >> 6) & 0x3F)));
		buffer.PutByte((sbyte)(128 | (value & 0x3F)));
		return 3;
	}

	public override int WriteCharToStream(char value, BinaryStream stream)
	{
		if (value <= '\u007f')
		{
			stream.WriteByte((sbyte)value);
			return 1;
		}
		if (value <= '\u07ff')
		{
			stream.WriteByte((sbyte)(192 | (value >> 6)));
			stream.WriteByte((sbyte)(128 | (value & 0x3F)));
			return 2;
		}
		// Stream writes do no capacity check and always report the byte count.
		stream.WriteByte((sbyte)(224 | (value >> 12)));
		stream.WriteByte((sbyte)(128 | ((value >> 6) & 0x3F)));
		stream.WriteByte((sbyte)(128 | (value & 0x3F)));
		return 3;
	}
}
