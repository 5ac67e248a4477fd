/// <summary>
/// Encodes and decodes text one byte per character, where byte values map straight to code points 0
/// to 255. Characters above that range are written by ToLatin1Byte as a similar ASCII character or
/// '?', so encoding can lose information while decoding never fails.
/// </summary>
internal sealed class Latin1Charset : SingleByteEncoding
{
	/// <summary>
	/// Holds one replacement character per code point from U+0100 to U+017F, indexed by code point
	/// minus 0x100.
	/// </summary>
	private const string LatinExtendedA =
		"AaAaAaCcCcCcCcDd" +
		"DdEeEeEeEeEeGgGg" +
		"GgGgHhHhIiIiIiIi" +
		"Ii??JjKk?LlLlLl?" +
		"?LlNnNnNn???OoOo" +
		"OoOoRrRrRrSsSsSs" +
		"SsTtTtTtUuUuUuUu" +
		"UuUuWwYyYZzZzZz?";

	public override string WebName => "ISO-8859-1";

	public override int ReadChar(ByteBuffer buffer)
	{
		if (!buffer.HasRemaining)
		{
			return -1;
		}
		// Masking turns the signed byte into a value from 0 to 255.
		return buffer.ReadByte() & 0xFF;
	}

	public override int ReadCharFromStream(BinaryStream stream)
	{
		int value = stream.ReadByte();
		if (value == -1)
		{
			return -1;
		}
		return value;
	}

	public override char ToChar(int code)
	{
		// Codes outside a single byte become '?'.
		if (code < 0 || code >= 256)
		{
			return '?';
		}
		return (char)code;
	}

	public override int WriteChar(char value, ByteBuffer buffer)
	{
		if (!buffer.HasRemaining)
		{
			// Returns -1 without writing when the buffer is full.
			return -1;
		}
		buffer.PutByte(ToLatin1Byte(value));
		return 1;
	}

	public override int WriteCharToStream(char value, BinaryStream stream)
	{
		stream.WriteByte(ToLatin1Byte(value));
		return 1;
	}

	public override int ToCode(char value)
	{
		// Masking undoes the sign of the sbyte: 'é' (0xE9) becomes -23 and maps back to 233.
		return ToLatin1Byte(value) & 0xFF;
	}

	public override int GetCharByteCount(char value)
	{
		return 1;
	}

	private static sbyte ToLatin1Byte(char value)
	{
		if (value <= '\u00ff')
		{
			// Values 0x80 to 0xFF wrap to negative sbytes here; ToCode masks them back.
			return (sbyte)value;
		}
		if (value >= '\u0100' && value <= '\u017f')
		{
			return (sbyte)LatinExtendedA[value - 0x100];
		}
		if (value >= '\u2000' && value <= '\u2006')
		{
			return (sbyte)' ';
		}
		if (value >= '\uff01' && value <= '\uff5e')
		{
			// Subtracting 0xFEE0 shifts this block onto ASCII 0x21 to 0x7E, e.g. U+FF21 becomes
			// 0x41, 'A'.
			return (sbyte)(value - 0xFEE0);
		}
		// The code points listed below fold to a similar ASCII letter or punctuation mark;
		// anything else becomes '?'.
		switch ((int)value)
		{
			case 461:
			case 478:
				return (sbyte)'A';
			case 462:
			case 479:
				return (sbyte)'a';
			case 384:
				return (sbyte)'b';
			case 393:
				return (sbyte)'D';
			case 401:
				return (sbyte)'F';
			case 402:
				return (sbyte)'f';
			case 484:
			case 486:
				return (sbyte)'G';
			case 485:
			case 487:
			case 609:
				return (sbyte)'g';
			case 407:
			case 463:
				return (sbyte)'I';
			case 464:
				return (sbyte)'i';
			case 496:
				return (sbyte)'j';
			case 488:
				return (sbyte)'K';
			case 489:
				return (sbyte)'k';
			case 410:
				return (sbyte)'l';
			case 415:
			case 416:
			case 465:
			case 490:
			case 492:
				return (sbyte)'O';
			case 417:
			case 466:
			case 491:
			case 493:
				return (sbyte)'o';
			case 430:
			case 8482:
				return (sbyte)'T';
			case 427:
				return (sbyte)'t';
			case 431:
			case 467:
			case 469:
			case 471:
			case 473:
			case 475:
				return (sbyte)'U';
			case 432:
			case 468:
			case 470:
			case 472:
			case 474:
			case 476:
				return (sbyte)'u';
			case 438:
				return (sbyte)'z';
			case 697:
			case 700:
			case 712:
			case 8216:
			case 8217:
			case 8242:
				return (sbyte)'\'';
			case 698:
			case 782:
			case 8220:
			case 8221:
			case 8222:
				return (sbyte)'"';
			case 708:
			case 710:
			case 770:
				return (sbyte)'^';
			case 715:
			case 768:
			case 8245:
				return (sbyte)'`';
			case 717:
			case 817:
			case 818:
				return (sbyte)'_';
			case 732:
			case 771:
				return (sbyte)'~';
			case 8208:
			case 8209:
			case 8211:
			case 8212:
				return (sbyte)'-';
			case 8218:
				return (sbyte)',';
			case 8226:
			case 8230:
				return (sbyte)'.';
			case 8249:
				return (sbyte)'<';
			case 8250:
				return (sbyte)'>';
			default:
				return (sbyte)'?';
		}
	}
}
