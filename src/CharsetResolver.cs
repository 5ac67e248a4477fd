/*
 * Decodes a byte buffer into text using the charset parameter of a content type, then appends the
 * text's lines to a builder with the default line separator between them. ResolveEncoding falls
 * back to Windows1252 whenever no charset can be read.
 */
using System;

internal sealed class CharsetResolver : TextProcessor
{
	public bool DecodeInto(ByteBuffer buffer, string contentType, CharArrayBuilder output)
	{
		string[] array = CharCategories.GetLines(DataStreamExtensions.DetectEncoding(MemoryDataStream.FromBuffer(buffer.AsByteBuffer()), ResolveEncoding(contentType)).ToBuffer(), false);
		for (int i = 0; i < array.Length; i++)
		{
			if (i > 0)
			{
				output.Append(CharCategories.GetLineSeparator(FormatOptions.Default));
			}
			output.Append(array[i]);
		}
		return true;
	}

	private static TextEncoding ResolveEncoding(string contentType)
	{
		string value = StringUtil.TrimOrDefault(contentType, null, true);
		if (value == null)
		{
			return SingleByteEncoding.Windows1252;
		}
		value = StringUtil.ToLowerCase(value);
		if (!value.StartsWith("text/"))
		{
			return SingleByteEncoding.Windows1252;
		}
		int start = value.IndexOf(";");
		if (start <= 0)
		{
			return SingleByteEncoding.Windows1252;
		}
		int match;
		// For "text/html; charset=utf-8" the search starts at the ';' (9), finds "charset" at 11
		// after a space, passes the '=' at 18 and takes "utf-8" up to the end.
		while ((match = value.IndexOf("charset", start)) >= 0)
		{
			start = match + 7;
			// A match not preceded by ';' or a space is skipped.
			if (value[match - 1] != ';' && value[match - 1] != ' ')
			{
				continue;
			}
			while (start < value.Length && value[start] == ' ')
			{
				start++;
			}
			if (start < value.Length - 1 && value[start] == '=')
			{
				start++;
				int end = value.IndexOf(";", start);
				if (end < 0)
				{
					end = value.Length;
				}
				// An unknown name falls back to Windows1252.
				return TextEncoding.FindEncoding(value.Substring(start, end - start), SingleByteEncoding.Windows1252);
			}
		}
		return SingleByteEncoding.Windows1252;
	}
}
