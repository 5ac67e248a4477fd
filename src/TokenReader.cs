/// <summary>Source text read by the parsers; the factories wrap a string.</summary>
internal partial class TokenReader : SourceText
{
    public TokenReader(string text) : base(text)
    {
    }

    public static TokenReader Create(string text) => new TokenReader(text);

    public static TokenReader FromString(string text) => new TokenReader(text);

    public static TokenReader Load(string text) => new TokenReader(text);
}
