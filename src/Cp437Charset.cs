/// <summary>
/// Single-byte IBM code page 437. Bytes 0 to 127 are ASCII; characters the page lacks are written
/// as '?'.
/// </summary>
internal sealed class Cp437Charset : SingleByteEncoding
{
	/// <summary>
	/// The characters of bytes 0x80 to 0xFF, in order: exactly 128 entries.
	/// </summary>
	private const string UpperHalf =
		"ÇüéâäàåçêëèïîìÄÅ" +
		"ÉæÆôöòûùÿÖÜ¢£¥₧ƒ" +
		"áíóúñÑªº¿⌐¬½¼¡«»" +
		"░▒▓│┤╡╢╖╕╣║╗╝╜╛┐" +
		"└┴┬├─┼╞╟╚╔╩╦╠═╬╧" +
		"╨╤╥╙╘╒╓╫╪┘┌█▄▌▐▀" +
		"αßΓπΣσµτΦΘΩδ∞φε∩" +
		"≡±≥≤⌠⌡÷≈°∙·√ⁿ²■\u00a0";

	public override string WebName => "IBM437";

	public override int ReadChar(ByteBuffer buffer)
	{
		if (!buffer.HasRemaining)
		{
			return -1;
		}
		return ToChar(buffer.ReadByte() & 0xFF);
	}

	public override int ReadCharFromStream(BinaryStream stream)
	{
		int value = stream.ReadByte();
		if (value == -1)
		{
			return -1;
		}
		return ToChar(value);
	}

	public override char ToChar(int code)
	{
		if (code < 0 || code >= 256)
		{
			return '?';
		}
		return code < 128 ? (char)code : UpperHalf[code - 128];
	}

	public override int WriteChar(char value, ByteBuffer buffer)
	{
		if (!buffer.HasRemaining)
		{
			return -1;
		}
		buffer.PutByte((sbyte)ToCode(value));
		return 1;
	}

	public override int WriteCharToStream(char value, BinaryStream stream)
	{
		stream.WriteByte((sbyte)ToCode(value));
		return 1;
	}

	public override int ToCode(char value)
	{
		if (value < 128)
		{
			return value;
		}
		int index = UpperHalf.IndexOf(value);
		return index < 0 ? '?' : 128 + index;
	}

	public override int GetCharByteCount(char value)
	{
		return 1;
	}
}
