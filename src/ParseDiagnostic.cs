/// <summary>
/// A parse failure at one point of the input: what the named symbol expected there.
/// </summary>
internal sealed class ParseDiagnostic : ParseDiagnosticBase
{
    public readonly string Symbol;
    public readonly string[] ExpectedItems;

    /// <summary>
    /// A failure that expected the given symbol at the position.
    /// </summary>
    public static ParseDiagnostic Expected(int position, string symbol)
    {
        return new ParseDiagnostic(position, position, symbol, new string[0]);
    }

    private static string Describe(string symbol, string[] expected)
    {
        if (expected.Length == 0)
        {
            return "Expected " + symbol;
        }
        return "Expected " + string.Join(" or ", expected) + " in " + symbol;
    }

    internal ParseDiagnostic(int start, int end, string symbol, string[] expected) : base(Describe(symbol, expected), new Point(start, end), DiagnosticKind.Error)
    {
        Symbol = symbol;
        ExpectedItems = expected;
    }
}
