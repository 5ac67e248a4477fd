/*
 * Builds strings in two ways: static helpers concatenate pieces, treating a null string as empty
 * and a null object as "null", and format numbers through a fresh CharArrayBuilder; an instance
 * walks a template whose placeholders are marked by '#' or '@'. A subclass calls
 * AdvanceToDelimiter to copy literal text up to the next placeholder into Buffer, appends its own
 * value there, and finally calls TakeResult, which copies the rest of the template, returns the
 * text and clears Buffer. A doubled marker such as "##" is written as one literal character rather
 * than a placeholder.
 */
using System;

internal class TextBuilder
{
	/// <summary>
	/// The three-argument constructor stores the caller's builder itself, so text is appended to
	/// that object.
	/// </summary>
	protected readonly CharArrayBuilder Buffer;

	private readonly string template;

	/// <summary>
	/// Index in template of the first character not yet copied to Buffer; reset to 0 when the rest
	/// is flushed.
	/// </summary>
	private int position;

	internal TextBuilder()
	{
		template = null;
		Buffer = new CharArrayBuilder(32);
	}

	internal TextBuilder(string template)
	{
		this.template = template;
		this.Buffer = new CharArrayBuilder(32);
	}

	internal TextBuilder(string template, CharArrayBuilder buffer)
	{
		this.template = template;
		this.Buffer = buffer;
	}

	[HotPath]
	public static int CountDigits(long value)
	{
		// E.g. 12345 gives floor(4.09) + 1 = 5; Max keeps the count at least 1.
		return MathUtil.Max(1, (int)MathUtil.Floor(Math.Log10(MathUtil.Abs(value))) + 1);
	}

	[HotPath]
	public static NumberStyle FromOneBased(int oneBased)
	{
		if (oneBased == 0)
		{
			return NumberStyle.Default;
		}
		// Shifts a one-based number to zero-based, e.g. 3 becomes (NumberStyle)2, while 0 means
		// Default.
		return (NumberStyle)(oneBased - 1);
	}

	[HotPath]
	public static TextLogBuilderLevel8 CreateSource(string text)
	{
		return new TextLogBuilderLevel8(text);
	}

	[HotPath]
	public static TextLogBuilderLevel5 CreateReader(string text)
	{
		return new TextLogBuilderLevel5(text);
	}

	[HotPath]
	public static TextLogBuilderLevel4 CreateWriter(string text)
	{
		return new TextLogBuilderLevel4(text);
	}

	[HotPath]
	public static LogStringWriter CreateScanner(string text)
	{
		return new LogStringWriter(text);
	}

	[HotPath]
	public static TextLogBuilderLevel9 CreateLexer(string text)
	{
		return new TextLogBuilderLevel9(text);
	}

	[HotPath]
	public static TextLogBuilder CreateParser(string text)
	{
		return new TextLogBuilder(text);
	}

	[HotPath]
	public static string ConcatWithValue(string first, object second)
	{
		return Concat(first, ToText(second));
	}

	[HotPath]
	public static string ConcatValueWithString(object first, string second)
	{
		return Concat(ToText(first), second);
	}

	[HotPath]
	public static string PrependChar(char first, string rest)
	{
		char[] array = new char[(rest == null) ? 1 : (rest.Length + 1)];
		array[0] = first;
		int index = 1;
		if (rest != null)
		{
			foreach (char c in rest)
			{
				array[index++] = c;
			}
		}
		return StringUtil.NewString(array, 0, array.Length);
	}

	[HotPath]
	public static string Concat(string first, string second)
	{
		// Null parts count as zero length, so two nulls produce a zero-length result.
		char[] array = new char[((first == null) ? 0 : first.Length) + ((second == null) ? 0 : second.Length)];
		int index = 0;
		if (first != null)
		{
			foreach (char c in first)
			{
				array[index++] = c;
			}
		}
		if (second != null)
		{
			foreach (char c2 in second)
			{
				array[index++] = c2;
			}
		}
		return StringUtil.NewString(array, 0, array.Length);
	}

	[HotPath]
	public static string ConcatWithValueBetween(string first, object value, string last)
	{
		// ToText turns a null value into "null" before joining.
		return ConcatThree(first, ToText(value), last);
	}

	[HotPath]
	public static string ConcatWithCharBetween(string first, char middle, string last)
	{
		char[] array = new char[((first == null) ? 0 : first.Length) + 1 + ((last == null) ? 0 : last.Length)];
		int index = 0;
		if (first != null)
		{
			foreach (char c in first)
			{
				array[index++] = c;
			}
		}
		array[index++] = middle;
		if (last != null)
		{
			foreach (char c2 in last)
			{
				array[index++] = c2;
			}
		}
		return StringUtil.NewString(array, 0, array.Length);
	}

	[HotPath]
	public static string ConcatThree(string first, string second, string third)
	{
		char[] array = new char[((first == null) ? 0 : first.Length) + ((second == null) ? 0 : second.Length) + ((third == null) ? 0 : third.Length)];
		int index = 0;
		if (first != null)
		{
			foreach (char c in first)
			{
				array[index++] = c;
			}
		}
		if (second != null)
		{
			foreach (char c2 in second)
			{
				array[index++] = c2;
			}
		}
		if (third != null)
		{
			foreach (char c3 in third)
			{
				array[index++] = c3;
			}
		}
		return StringUtil.NewString(array, 0, array.Length);
	}

	[HotPath]
	public static TextLogBuilderLevel6 CreateTokenizer(string text)
	{
		return new TextLogBuilderLevel6(text);
	}

	[HotPath]
	public static string BoolToText(bool value, string trueText = "true", string falseText = "false")
	{
		if (!value)
		{
			return falseText;
		}
		return trueText;
	}

	[HotPath]
	public static string RepeatChar(char value, int count = 1)
	{
		char[] array = new char[count];
		for (int i = 0; i < count; i++)
		{
			array[i] = value;
		}
		return StringUtil.FromChars(array, 0, count);
	}

	[HotPath]
	public static string FormatLong(long value, NumberStyle style = NumberStyle.Default)
	{
		TextBuilder builder = new TextBuilder();
		builder.Buffer.Append(value, style);
		return builder.Buffer.ToString();
	}

	[HotPath]
	public static string FormatDouble(double value, NumberStyle style = NumberStyle.Default)
	{
		TextBuilder builder = new TextBuilder();
		builder.Buffer.Append(value, style);
		return builder.Buffer.ToString();
	}

	[HotPath]
	public static string ToText(object value)
	{
		if (value != null)
		{
			return value.ToString();
		}
		return "null";
	}

	[HotPath]
	public static TextLogBuilderLevel3 CreateFormatter(string text)
	{
		return new TextLogBuilderLevel3(text);
	}

	[HotPath]
	public static TextLogBuilderLevel2 CreateEncoder(string text)
	{
		return new TextLogBuilderLevel2(text);
	}

	protected string TakeResult()
	{
		// Copies the unconsumed template tail first; Buffer is then cleared so the instance can
		// build its next string from the start of the template.
		AppendRemaining();
		string result = this.Buffer.ToString();
		this.Buffer.Clear();
		return result;
	}

	protected void AppendRemaining()
	{
		if (this.template != null)
		{
			for (int i = position; i < this.template.Length; i++)
			{
				this.Buffer.Append(this.template[i], 1);
			}
		}
		position = 0;
	}

	protected bool AdvanceToDelimiter()
	{
		if (this.template == null)
		{
			return false;
		}
		int start = position;
		int delimiter;
		while (true)
		{
			// MinIndex picks the delimiter position to handle; -1 means no '#' or '@' remains, and
			// false is returned with position left where AppendRemaining will copy from.
			delimiter = StringUtil.MinIndex(this.template.IndexOf("#", position), this.template.IndexOf("@", position));
			if (delimiter == -1)
			{
				return false;
			}
			// A marker at the end of the template, or not followed by the same marker, is a
			// placeholder, so "#@" starts a placeholder.
			if (delimiter + 1 >= this.template.Length || this.template[delimiter] != this.template[delimiter + 1])
			{
				break;
			}
			// Doubled marker: copy the literal text plus one marker and resume after the pair.
			for (int i = start; i < delimiter + 1; i++)
			{
				this.Buffer.Append(this.template[i], 1);
			}
			start = (position = delimiter + 2);
		}
		// Trace for "a##b#c" from 0: the pair at 1 writes "a#" and moves position to 3, the '#' at
		// 4 is a placeholder, "b" is written and position becomes 5, so TakeResult later adds "c".
		position = delimiter + 1;
		for (int i = start; i < position - 1; i++)
		{
			this.Buffer.Append(this.template[i], 1);
		}
		return true;
	}
}
