#pragma warning disable CS0108, CS1591

internal class LabelSession
{
private readonly int[] counts;

private readonly Label label;

private readonly string[] values;

/// <summary>
/// Gets formatted message.
/// </summary>
/// <returns>Formatted message.</returns>
public virtual string Render() => values[values.Length-1] ?? Build();

private string Build()
{
    var result = new CharArrayBuilder(0x20);
    label.Render(result, values, counts);
    return values[values.Length-1] = result.ToString();
}

/// <summary>
/// Sets "long".
/// </summary>
/// <param name="index">Argument index.</param>
/// <param name="value">Value.</param>
/// <param name="format">Optional format.</param>
/// <returns>this</returns>
public LabelSession SetArgument(int index, long value, NumberStyle format=0)
{
    values[index] = TextBuilder.FormatLong(value, format);
    values[values.Length-1] = null;
    // The count is clamped to 0 to int.MaxValue, so negative values behave like 0 in plural and
    // choice selection.
    counts[index] = (int) MathUtil.Clamp(value, 0L, 0x7FFFFFFFL);
    return this;
}

/// <summary>
/// Sets "double".
/// </summary>
/// <param name="index">Argument index.</param>
/// <param name="value">Value.</param>
/// <param name="format">Optional format.</param>
/// <returns>this</returns>
public LabelSession SetArgument(int index, double value, NumberStyle format=0)
{
    values[index] = TextBuilder.FormatDouble(value, format);
    values[values.Length-1] = null;
    counts[index] = (int) MathUtil.Clamp(MathUtil.Round(value, 0), 0d, 2147483647d);
    return this;
}

/// <summary>
/// Sets "string".
/// </summary>
/// <param name="index">Argument index.</param>
/// <param name="value">Value.</param>
/// <param name="culture">Optional escaper.</param>
/// <returns>this</returns>
public LabelSession SetArgument(int index, string value, TextEscaper culture=null)
{
    values[index] = (culture != null) ? culture.Escape(value) : value;
    values[values.Length-1] = null;
    // A string counts as 1 unless the helper reports it as empty or null, in which case it counts
    // as 0.
    counts[index] = StringUtil.IsEmptyText(value) ? 0 : 1;
    return this;
}

public sealed override string ToString() => Render();

internal LabelSession(Label template, int argcnt)
{
    label = template;
    // The extra slot holds the cached result.
    values = new string[argcnt + 1];
    counts = new int[argcnt];
}
}
