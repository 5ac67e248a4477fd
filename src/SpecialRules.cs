/// <summary>
/// Rules every grammar can use without defining them.
/// </summary>
internal static class SpecialRules
{
    public static readonly GrammarRule EndOfInput = EndOfInputNode.Instance;

    /// <summary>
    /// The implicit "#" rule of a grammar that defines none: one or more blanks or line breaks.
    /// </summary>
    public static readonly GrammarRule Whitespace = PatternNode.CharClassFromString(" \t\r\n").OneOrMore();
}
