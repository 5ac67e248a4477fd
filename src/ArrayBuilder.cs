using System;
using System.Globalization;
using System.Text;

/// <summary>
/// A JSON value that is built in place: Append makes it an array, Add/Set with a name make it an
/// object. Parse reads JSON text; Load(path) loads a file and Save saves one.
/// </summary>
internal sealed class ArrayBuilder : ArrayReader
{
    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Core.Json");

    /// <summary>A new empty value.</summary>
    public static ArrayBuilder Empty => new ArrayBuilder();

    public ArrayBuilder Reserve(int capacity)
    {
        items.Capacity = Math.Max(items.Capacity, capacity);
        return this;
    }

    public ArrayBuilder WithCapacity(int capacity) => Reserve(capacity);

    private static ArrayReader ToValue(object value)
    {
        ArrayReader reader;
        if ((reader = value as ArrayReader) != null)
        {
            return reader;
        }
        var builder = new ArrayBuilder();
        builder.SetValue(value);
        return builder;
    }

    /// <summary>Makes this value a scalar: null, a boolean, a number or a string.</summary>
    public ArrayBuilder SetValue(object value)
    {
        items.Clear();
        names.Clear();
        switch (value)
        {
            case null:
                kind = ValueKind.Null;
                scalar = null;
                break;
            case bool flag:
                kind = ValueKind.Boolean;
                scalar = flag;
                break;
            case string text:
                kind = ValueKind.String;
                scalar = text;
                break;
            case ArrayReader other:
                CopyFrom(other);
                break;
            default:
                kind = ValueKind.Number;
                scalar = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                break;
        }
        return this;
    }

    private void MakeArray()
    {
        if (kind != ValueKind.Array)
        {
            SetValue(null);
            kind = ValueKind.Array;
        }
    }

    private void MakeObject()
    {
        if (kind != ValueKind.Object)
        {
            SetValue(null);
            kind = ValueKind.Object;
        }
    }

    /// <summary>Appends an item to this array.</summary>
    public ArrayBuilder Append(object value)
    {
        MakeArray();
        items.Add(ToValue(value));
        return this;
    }

    /// <summary>Appends a new empty item to this array and returns it.</summary>
    public ArrayBuilder AddItem()
    {
        MakeArray();
        var item = new ArrayBuilder();
        items.Add(item);
        return item;
    }

    /// <summary>Appends a new object to this array and returns it.</summary>
    public ArrayBuilder Add()
    {
        ArrayBuilder item = AddItem();
        item.MakeObject();
        return item;
    }

    /// <summary>Sets the named member of this object (the comment is not stored); returns this.</summary>
    public ArrayBuilder Set(string name, object value, string comment = null)
    {
        MakeObject();
        int index = names.LastIndexOf(name);
        if (index >= 0)
        {
            items[index] = ToValue(value);
        }
        else
        {
            names.Add(name);
            items.Add(ToValue(value));
        }
        return this;
    }

    public ArrayBuilder Add(string name, object value, string comment) => Set(name, value, comment);

    /// <summary>The named member as a builder, added as a new array when missing.</summary>
    public ArrayBuilder Add(string name, string comment)
    {
        ArrayBuilder member = GetMember(name, comment);
        if (member.IsNull)
        {
            member.MakeArray();
        }
        return member;
    }

    /// <summary>The named member as a builder, added (null) when missing.</summary>
    public ArrayBuilder GetMember(string name, string comment)
    {
        MakeObject();
        int index = names.LastIndexOf(name);
        ArrayBuilder member = index >= 0 ? items[index] as ArrayBuilder : null;
        if (member == null)
        {
            member = index >= 0 ? items[index].ToBuilder() : new ArrayBuilder();
            Set(name, member);
        }
        return member;
    }

    #region Files and text

    /// <summary>The JSON in the file, or an empty value when the file does not exist.</summary>
    public static ArrayBuilder Load(FilePath path) =>
        path.IsFile() ? Parse(path.ReadAllText(TextEncoding.Utf8, true)) : new ArrayBuilder();

    /// <summary>Writes this value as indented JSON to the file.</summary>
    public void Save(FilePath path) => path.WriteAllText(ToString(true), TextEncoding.Utf8, false);

    /// <summary>Reads JSON text; a null or blank text gives the null value.</summary>
    public static ArrayBuilder Parse(string text)
    {
        var result = new ArrayBuilder();
        if (string.IsNullOrWhiteSpace(text))
        {
            return result;
        }
        int position = 0;
        result.ParseValue(text, ref position);
        SkipSpace(text, ref position);
        if (position < text.Length)
        {
            throw Error(text, position);
        }
        return result;
    }

    private static ParseException Error(string text, int position) =>
        new ParseException("Invalid JSON at offset " + position.ToString(CultureInfo.InvariantCulture) + ".");

    private static void SkipSpace(string text, ref int position)
    {
        while (position < text.Length && char.IsWhiteSpace(text[position]))
        {
            position++;
        }
    }

    private static void Expect(string text, ref int position, string word)
    {
        if (string.CompareOrdinal(text, position, word, 0, word.Length) != 0)
        {
            throw Error(text, position);
        }
        position += word.Length;
    }

    private void ParseValue(string text, ref int position)
    {
        SkipSpace(text, ref position);
        if (position >= text.Length)
        {
            throw Error(text, position);
        }
        char c = text[position];
        switch (c)
        {
            case '{':
                MakeObject();
                position++;
                SkipSpace(text, ref position);
                if (position < text.Length && text[position] == '}')
                {
                    position++;
                    return;
                }
                while (true)
                {
                    SkipSpace(text, ref position);
                    string name = ParseString(text, ref position);
                    SkipSpace(text, ref position);
                    Expect(text, ref position, ":");
                    var member = new ArrayBuilder();
                    member.ParseValue(text, ref position);
                    names.Add(name);
                    items.Add(member);
                    SkipSpace(text, ref position);
                    if (position < text.Length && text[position] == ',')
                    {
                        position++;
                        continue;
                    }
                    Expect(text, ref position, "}");
                    return;
                }
            case '[':
                MakeArray();
                position++;
                SkipSpace(text, ref position);
                if (position < text.Length && text[position] == ']')
                {
                    position++;
                    return;
                }
                while (true)
                {
                    var item = new ArrayBuilder();
                    item.ParseValue(text, ref position);
                    items.Add(item);
                    SkipSpace(text, ref position);
                    if (position < text.Length && text[position] == ',')
                    {
                        position++;
                        continue;
                    }
                    Expect(text, ref position, "]");
                    return;
                }
            case '"':
                SetValue(ParseString(text, ref position));
                return;
            case 't':
                Expect(text, ref position, "true");
                SetValue(true);
                return;
            case 'f':
                Expect(text, ref position, "false");
                SetValue(false);
                return;
            case 'n':
                Expect(text, ref position, "null");
                SetValue(null);
                return;
        }
        int start = position;
        while (position < text.Length && "+-.eE0123456789".IndexOf(text[position]) >= 0)
        {
            position++;
        }
        double number;
        if (!double.TryParse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
        {
            throw Error(text, start);
        }
        SetValue(number);
    }

    private static string ParseString(string text, ref int position)
    {
        Expect(text, ref position, "\"");
        var value = new StringBuilder();
        while (true)
        {
            if (position >= text.Length)
            {
                throw Error(text, position);
            }
            char c = text[position++];
            if (c == '"')
            {
                return value.ToString();
            }
            if (c != '\\')
            {
                value.Append(c);
                continue;
            }
            if (position >= text.Length)
            {
                throw Error(text, position);
            }
            c = text[position++];
            switch (c)
            {
                case 'n': value.Append('\n'); break;
                case 'r': value.Append('\r'); break;
                case 't': value.Append('\t'); break;
                case 'b': value.Append('\b'); break;
                case 'f': value.Append('\f'); break;
                case 'u':
                    if (position + 4 > text.Length)
                    {
                        throw Error(text, position);
                    }
                    value.Append((char)int.Parse(text.Substring(position, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    position += 4;
                    break;
                default: value.Append(c); break;
            }
        }
    }

    #endregion
}
