/// <summary>A rule or token of a PEG grammar; parsing starts at one (see ParserExtensions).</summary>
internal partial class GrammarSymbol
{
}
