using System;

internal abstract class FormatRule : IEscapeRule, IEquatable<IEscapeRule>
{
/// <summary>
/// Gets a value indicating whether this object is reversible.
/// </summary>
/// <remarks>
/// Irreversible rules have no inverse; <see cref="TextEscaper.WithRule"/> stores null in its place.
/// </remarks>
[Hook]
public virtual bool IsReversible => false;

/// <summary>
/// Determines whether the current instance equals a vaule.
/// </summary>
/// <param name="other">Object to compare.</param>
/// <returns>True if eqals.</returns>
public abstract bool Equals(IEscapeRule other);

/// <summary>
/// Applies translation rule.
/// </summary>
/// <param name="source">Source string.</param>
/// <param name="startIndex">Start position inside the source string.</param>
/// <param name="output">Output character handler.</param>
/// <returns>Updated position inside the source string.</returns>
public abstract int Match(string source, int startIndex, CharArrayBuilder output);

/// <summary>
/// Creates universal translation rule.
/// </summary>
/// <param name="unicode">Unicode value.</param>
/// <returns>Translation rule.</returns>
[Factory]
public static IEscapeRule ForChar(char unicode)
{
    return new CharRule(Point.OfChar(unicode));
}

/// <summary>
/// Creates text translation rule.
/// </summary>
/// <param name="source">Text to find.</param>
/// <param name="replace">Text to replace it with.</param>
/// <param name="startIndex">Position inside the source string to perform search at.</param>
/// <returns>Translation rule.</returns>
[Factory]
public static IEscapeRule ForReplacement(string source, string replace, int startIndex=0)
{
    return new ReplaceRule(source, replace, startIndex);
}

/// <summary>
/// Creates character escape rule.
/// </summary>
/// <param name="source">Escape prefix.</param>
/// <returns>Translation rule.</returns>
public static IEscapeRule ForLiteral(string source)
{
    return new EscapeCharRule(source);
}

/// <summary>
/// Generates reverse rule.
/// </summary>
/// <returns>New rule that is a reverse version of this one.</returns>
/// <remarks>
/// If this rule can't be reversed this function returns null.
/// </remarks>
public IEscapeRule Inverse()
{
    if(!IsReversible)
        return null;
    return CreateInverse();
}

[Hook]
protected virtual IEscapeRule CreateInverse()
{
    return null;
}
}

/// <summary>
/// Class that describes universal translation rule for Unicode character.
/// </summary>
internal sealed partial class CharRule : FormatRule
{
private readonly Point point;
public override bool IsReversible => true;

public override bool Equals(IEscapeRule other)
{
    if(!(other is CharRule o))
        return false;
    return o.point.Equals(point);
}

protected override IEscapeRule CreateInverse()
{
    return this;
}

internal CharRule(Point request)
{
    point = request;
}
}

/// <summary>
/// Class that describes Unicode text escape rule.
/// </summary>
internal sealed class UnicodeEscapeRule : FormatRule
{
private readonly string prefix;
public override bool IsReversible => true;

public override bool Equals(IEscapeRule other)
{
    if(!(other is UnicodeEscapeRule o))
        return false;
    return o.prefix == prefix;
}

public override int Match(string source, int startIndex, CharArrayBuilder output)
{
    if(!StringUtil.kod(source, startIndex, prefix))
        return startIndex;
    // Exactly four hex digits must follow the prefix. Short or unparsable input is left for the
    // next rule or copied literally.
    if(startIndex + prefix.Length + 4 > source.Length)
        return startIndex;
    char ch;
    try
    {
        ch = (char) NumberParser.ParseInteger(source.Substring(startIndex + prefix.Length, 4), NumberStyle.Hex);
    }
    catch(ParseException)
    {
        return startIndex;
    }
    output.Append(ch);
    return startIndex + prefix.Length + 4;
}

protected override IEscapeRule CreateInverse()
{
    return new EscapeCharRule(prefix);
}

internal UnicodeEscapeRule(string text)
{
    prefix = text;
}
}

/// <summary>
/// Class that describes character escape rule.
/// </summary>
internal sealed class EscapeCharRule : FormatRule
{
private readonly string prefix;
public override bool IsReversible => true;

public override bool Equals(IEscapeRule other)
{
    if(!(other is EscapeCharRule o))
        return false;
    return o.prefix == prefix;
}

public override int Match(string source, int startIndex, CharArrayBuilder output)
{
    if(startIndex == source.Length)
        return startIndex;
    var ch = source[startIndex];
    // Characters above 0xFF, those that do not round-trip through Windows-1252, and mark or
    // other-category characters are escaped.
    if(ch > 0xFF
        || ch != SingleByteEncoding.Windows1252.ToChar(SingleByteEncoding.Windows1252.ToCode(ch))
        || CharCategories.Is(ch, CharClassFlags.Mark)
        || CharCategories.Is(ch, CharClassFlags.Other))
    {
        // The flag value 3 sets a minimum of four hex digits, which matches the four digits
        // UnicodeEscapeRule reads back.
        output.Append(prefix).Append(ch, NumberStyle.Hex | (NumberStyle)3);
        return startIndex+1;
    }
    return startIndex;
}

protected override IEscapeRule CreateInverse()
{
    return new UnicodeEscapeRule(prefix);
}

internal EscapeCharRule(string text)
{
    prefix = text;
}
}

/// <summary>
/// Class that describes text translation rule.
/// </summary>
internal sealed class ReplaceRule : FormatRule
{
private readonly int startAt;

private readonly string find;

private readonly string replace;
/// <summary>
/// An empty replacement cannot be found again, so it has no inverse.
/// </summary>
public override bool IsReversible => replace.Length>0;

public override bool Equals(IEscapeRule other)
{
    if(!(other is ReplaceRule o))
        return false;
    return o.find == find
        && o.replace == replace;
}

public override int Match(string source, int startIndex, CharArrayBuilder output)
{
    // A negative startAt disables matching. An inverse made from a rule with a positive startAt is
    // disabled this way.
    if(startAt<0)
        return startIndex;
    if(!StringUtil.kod(source, startIndex, find))
        return startIndex;
    output.Append(replace);
    return startIndex+find.Length;
}

protected override IEscapeRule CreateInverse()
{
    return new ReplaceRule(replace, find, -startAt);
}

internal ReplaceRule(string source, string replace, int startIndex)
{
    find = source;
    this.replace = replace;
    startAt = startIndex;
}
}
