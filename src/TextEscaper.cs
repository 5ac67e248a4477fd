using System;

#pragma warning disable CS0108, CS1591

[Singleton]
internal sealed class TextEscaper
{
private readonly IEscapeRule[] rules;

/// <summary>
/// Adds another rule.
/// </summary>
/// <param name="rule">Rule to add.</param>
/// <returns>New table instance.</returns>
public TextEscaper WithRule(IEscapeRule rule)
{
    var oldLength = (rules == null) ? 0 : rules.Length;
    // Rules are stored in pairs: the even slot holds the forward rule and the odd slot its
    // inverse, which is null when the rule is irreversible.
    var newArray = new IEscapeRule[oldLength+2];
    if(rules != null)
    {
        Array.Copy(rules, newArray, oldLength);
    }
    newArray[oldLength] = rule;
    newArray[oldLength+1] = rule.Inverse();
    return new TextEscaper(newArray);
}

/// <summary>
/// Adds another text replace rule.
/// </summary>
/// <param name="source">Find string.</param>
/// <param name="replace">Replace string.</param>
/// <returns>New table instance.</returns>
public TextEscaper WithReplacement(string source, string replace, int startIndex=0)
{
    return WithRule(FormatRule.ForReplacement(source, replace, startIndex));
}

/// <summary>
/// Translates the specified string.
/// </summary>
/// <param name="value">String to translate.</param>
/// <returns>Translated string.</returns>
/// <remarks>
/// Normal rules are used.
/// </remarks>
public string Escape(string value)
{
    return Translate(value, true);
}

/// <summary>
/// Translates the specified string.
/// </summary>
/// <param name="value">String to translate.</param>
/// <returns>Translated string.</returns>
/// <remarks>
/// Reverse rules are used.
/// </remarks>
public string EscapeRaw(string value)
{
    return Translate(value, false);
}

/// <summary>
/// The backslash rule comes last, but because every rule matches at the current position, order
/// matters only where find strings share a prefix.
/// </summary>
public static readonly TextEscaper ControlEscaper = new TextEscaper().WithReplacement("'", "\\'").WithReplacement("\t", "\\t").WithReplacement("\n", "\\n").WithReplacement("\r", "\\r").WithReplacement("\\", "\\\\");

public static readonly TextEscaper Empty = new TextEscaper();

private TextEscaper(IEscapeRule[] rules = null)
{
    this.rules = rules;
}

/// <summary>
/// Translates the specified string.
/// </summary>
/// <param name="value">String to translate.</param>
/// <param name="useNormalRules">True to apply normal rules, false to apply reverse ones.</param>
/// <returns>Translated string.</returns>
private string Translate(string value, bool useNormalRules)
{
    if(value == null)
        return null;
    if(rules == null)
        return value;
    var result = new CharArrayBuilder(0x20);
    if(value.Length == 0)
    {
        // On empty input each rule still gets a chance to emit output, for rules that produce text
        // from nothing.
        for(var r = useNormalRules ? 0 : 1; r < rules.Length; r+=2)
        {
            rules[r]?.Match(value, 0, result);
        }
        return result.ToString();
    }
    var p = 0;
    while(p<value.Length)
    {
        var matched = false;
        // At each position the first rule whose Match moves the position wins. Later rules are not
        // tried there.
        for(var r = useNormalRules ? 0 : 1; r < rules.Length; r+=2)
        {
            var rule = rules[r];
            if(rule == null)
                continue;
            var t = rule.Match(value, p, result);
            // A rule signals no match by returning the position it was given. A rule that writes
            // output without advancing would loop forever.
            if(t != p)
            {
                p = t;
                matched = true;
                break;
            }
        }
        if(!matched)
            result.Append(value[p++]);
    }
    return result.ToString();
}
}
