/// <summary>A string literal of a Cx expression (regular or verbatim).</summary>
internal sealed partial class StringLiteral : Literal
{
    /// <summary>The escapes of a regular string literal: "a\"b\n" stands for the text a"b and a line break.</summary>
    public static readonly TextEscaper Regular = TextEscaper.Empty.WithReplacement("\\", "\\\\", 0).WithReplacement("\"", "\\\"", 0).WithReplacement("'", "\\'", -1).WithReplacement(TextBuilder.RepeatChar('\0', 1), "\\0", 0).WithReplacement("\b", "\\b", 0).WithReplacement("\f", "\\f", 0).WithReplacement("\n", "\\n", 0).WithReplacement("\r", "\\r", 0).WithReplacement("\t", "\\t", 0).WithRule(FormatRule.ForLiteral("\\u"));

    /// <summary>The one escape of a verbatim string literal: a doubled quote.</summary>
    public static readonly TextEscaper Verbatim = TextEscaper.Empty.WithReplacement("\"", "\"\"", 0);

    private readonly string value;

    public StringLiteral(string value, bool isVerbatim)
    {
        this.value = value;
        IsVerbatim = isVerbatim;
    }

    public override PredefinedType Kind => PredefinedType.String;

    /// <summary>The text the literal stands for, without quotes or escapes.</summary>
    public string Value => value;

    public string Text => value;

    /// <summary>True for the @"..." form.</summary>
    public bool IsVerbatim { get; set; }

    /// <summary>The text as written between the quotes, escaped for the literal's form.</summary>
    public string EscapedText => (IsVerbatim ? Verbatim : Regular).Escape(value);

    public override void Accept(IVisitor visitor, object state = null) => visitor.Visit(this, state);

    /// <summary>Written as one token so the quotes and escaped text stay together.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.BeginToken(true);
        if (IsVerbatim)
            writer.Write("@", false);
        writer.OpenQuote("\"").Write(EscapedText, false).CloseGroup();
        writer.EndToken();
    }
}
