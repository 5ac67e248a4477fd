/*
 * Represents literal constants in the expression tree. The abstract base reports its predefined
 * type as the literal's type usage, refuses a parent, and clones by returning itself, so one
 * instance can be shared. The character subclass emits its value quoted and escaped. The
 * real-number subclass emits round-trip text with a guaranteed decimal point and an optional float
 * suffix.
 */
using System;

internal abstract class Literal : SymbolNode, Describable, IConverter<TypeSymbol, TypeUsageFlags>
{
    [Indexed]
    public abstract PredefinedType Kind { get; }
    public sealed override bool AllowsParent
    {
        get { return false; }
    }
    /// <summary>
    /// Returning the same instance works because nothing in the subclasses changes a value after
    /// construction.
    /// </summary>
    public sealed override SymbolNode Clone()
    {
        return this;
    }

    public TypeUsageFlags GetFlags(TypeSymbol symbol)
    {
        if (symbol == Kind)
            return TypeUsageFlags.LiteralType;
        return 0;
    }
}
internal sealed class CharLiteral : Literal
{
    public static readonly TextEscaper EscapeTable = TextEscaper.Empty.WithReplacement("\\", "\\\\", 0).WithReplacement("'", "\\'", 0).WithReplacement("\"", "\\\"", -1).WithReplacement(TextBuilder.RepeatChar('\0', 1), "\\0", 0).WithReplacement("\b", "\\b", 0).WithReplacement("\f", "\\f", 0).WithReplacement("\n", "\\n", 0).WithReplacement("\r", "\\r", 0).WithReplacement("\t", "\\t", 0).WithRule(FormatRule.ForLiteral("\\u"));
    private char value;
    public override PredefinedType Kind
    {
        get { return PredefinedType.Char; }
    }
    [Indexed]
    public string EscapedText
    {
        get
        {
            // The character is wrapped in a one-character string before escaping, so a newline
            // value comes out as the two characters \n between single quotes.
            return EscapeTable.Escape(TextBuilder.RepeatChar(value, 1));
        }
    }

    public CharLiteral(char character)
    {
        value = character;
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.BeginToken(true);
        writer.OpenQuote("'").Write(EscapedText, false).CloseGroup();
        writer.EndToken();
    }
}
internal sealed class RealLiteral : Literal
{
    private bool isFloat;
    private double value;
    public bool IsFloat
    {
        get { return isFloat; }
    }
    public override PredefinedType Kind
    {
        get { return isFloat ? PredefinedType.Float : PredefinedType.Double; }
    }
    public double Value
    {
        get { return value; }
    }

    public RealLiteral(double number, bool single = false)
    {
        value = number;
        isFloat = single;
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.BeginToken(true);
        var text = TextBuilder.FormatDouble(value, isFloat ? NumberStyle.RoundTripSingle : NumberStyle.RoundTrip);
        writer.Write(text, false);
        // If the formatted text were "3", it contains neither "." nor "E", so ".0" is appended to
        // give "3.0", or "3.0f" for a float; text in exponent form is left as it is.
        if (!text.Contains(".") && !text.Contains("E"))
            writer.Write(".0", false);
        if (isFloat)
            writer.Write("f", false);
        writer.EndToken();
    }
}
