using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// A JSON value: null, boolean, number, string, array or object (named items in order). Missing
/// items and members read as the null value, and the As/To readers give their fallback for a
/// value of another kind.
/// </summary>
internal class ArrayReader : IEquatable<ArrayReader>
{
    protected enum ValueKind
    {
        Null,
        Boolean,
        Number,
        String,
        Array,
        Object
    }

    public static readonly ArrayReader Null = new ArrayReader();

    protected ValueKind kind;
    protected object scalar;
    protected readonly List<ArrayReader> items = new List<ArrayReader>();
    protected readonly List<string> names = new List<string>();

    public bool IsNull => kind == ValueKind.Null;

    /// <summary>True for null and for an array or object without items.</summary>
    public bool IsEmpty => kind == ValueKind.Null || ((kind == ValueKind.Array || kind == ValueKind.Object) && items.Count == 0);

    /// <summary>True for an object, whose items have names.</summary>
    public bool IsNamed => kind == ValueKind.Object;

    public int Count => items.Count;

    public int Length => items.Count;

    public IReadOnlyList<ArrayReader> Items => new ArrayList<ArrayReader>(items.ToArray(), -1, null);

    /// <summary>True for an array of count items (any count for a negative count).</summary>
    public bool IsValid(int count) => kind == ValueKind.Array && (count < 0 || items.Count == count);

    public bool GuardCount(int count) => (kind == ValueKind.Array || kind == ValueKind.Object) && items.Count >= count;

    public bool HasCount(int count) => GuardCount(count);

    public ArrayReader Get(int index) => index >= 0 && index < items.Count ? items[index] : Null;
    public ArrayReader GetAt(int index) => Get(index);
    public ArrayReader GetElement(int index) => Get(index);
    public ArrayReader ElementAt(int index) => Get(index);
    public ArrayReader GetItem(int index) => Get(index);
    public ArrayReader ItemAt(int index) => Get(index);

    public string NameAt(int index) => kind == ValueKind.Object && index >= 0 && index < names.Count ? names[index] : null;

    /// <summary>The member of an object with the given name (the last one of that name).</summary>
    public ArrayReader Get(string name)
    {
        if (kind == ValueKind.Object)
        {
            int index = names.LastIndexOf(name);
            if (index >= 0)
            {
                return items[index];
            }
        }
        return Null;
    }

    public ArrayReader GetMember(string name) => Get(name);
    public ArrayReader Member(string name) => Get(name);
    public ArrayReader Child(string name) => Get(name);

    public string AsString(string fallback) =>
        kind == ValueKind.String ? (string)scalar : kind == ValueKind.Number || kind == ValueKind.Boolean ? ScalarText() : fallback;

    public double AsDouble(double fallback) => kind == ValueKind.Number ? (double)scalar : fallback;

    public double OptDouble(double fallback) => AsDouble(fallback);

    public float OptFloat(float fallback) => kind == ValueKind.Number ? (float)(double)scalar : fallback;

    public int OptInt(int fallback) => ToInt32(fallback);

    public long OptLong(long fallback) => kind == ValueKind.Number ? (long)Math.Round((double)scalar) : fallback;

    public bool AsBoolean(bool fallback) => kind == ValueKind.Boolean ? (bool)scalar : fallback;

    public bool AsBool(bool fallback) => AsBoolean(fallback);

    public int ToInt32(int fallback) => kind == ValueKind.Number ? (int)Math.Round((double)scalar) : fallback;

    /// <summary>A builder holding a copy of this value.</summary>
    public ArrayBuilder ToBuilder()
    {
        var builder = new ArrayBuilder();
        builder.CopyFrom(this);
        return builder;
    }

    protected void CopyFrom(ArrayReader other)
    {
        kind = other.kind;
        scalar = other.scalar;
        items.Clear();
        names.Clear();
        foreach (ArrayReader item in other.items)
        {
            items.Add(item.ToBuilder());
        }
        names.AddRange(other.names);
    }

    private string ScalarText() =>
        kind == ValueKind.Boolean ? ((bool)scalar ? "true" : "false") : ((double)scalar).ToString("R", CultureInfo.InvariantCulture);

    #region JSON text

    public override string ToString() => ToString(false);

    /// <summary>The JSON text; indented over several lines when pretty.</summary>
    public string ToString(bool pretty)
    {
        var text = new StringBuilder();
        Write(text, pretty, 0);
        return text.ToString();
    }

    private void Write(StringBuilder text, bool pretty, int depth)
    {
        switch (kind)
        {
            case ValueKind.Null:
                text.Append("null");
                return;
            case ValueKind.Boolean:
            case ValueKind.Number:
                text.Append(ScalarText());
                return;
            case ValueKind.String:
                WriteString(text, (string)scalar);
                return;
        }
        bool named = kind == ValueKind.Object;
        text.Append(named ? '{' : '[');
        for (int i = 0; i < items.Count; i++)
        {
            if (i > 0)
            {
                text.Append(',');
            }
            if (pretty)
            {
                text.Append('\n').Append(' ', (depth + 1) * 2);
            }
            if (named)
            {
                WriteString(text, names[i]);
                text.Append(pretty ? ": " : ":");
            }
            items[i].Write(text, pretty, depth + 1);
        }
        if (pretty && items.Count > 0)
        {
            text.Append('\n').Append(' ', depth * 2);
        }
        text.Append(named ? '}' : ']');
    }

    private static void WriteString(StringBuilder text, string value)
    {
        text.Append('"');
        foreach (char c in value)
        {
            switch (c)
            {
                case '"': text.Append("\\\""); break;
                case '\\': text.Append("\\\\"); break;
                case '\n': text.Append("\\n"); break;
                case '\r': text.Append("\\r"); break;
                case '\t': text.Append("\\t"); break;
                default:
                    if (c < ' ')
                    {
                        text.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        text.Append(c);
                    }
                    break;
            }
        }
        text.Append('"');
    }

    #endregion

    public bool Equals(ArrayReader other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        if (other is null || kind != other.kind || !Equals(scalar, other.scalar) || items.Count != other.items.Count)
        {
            return false;
        }
        for (int i = 0; i < items.Count; i++)
        {
            if (!items[i].Equals(other.items[i]) || (kind == ValueKind.Object && names[i] != other.names[i]))
            {
                return false;
            }
        }
        return true;
    }

    public override bool Equals(object obj) => Equals(obj as ArrayReader);

    public override int GetHashCode() => HashCode.Combine(kind, scalar, items.Count);
}
